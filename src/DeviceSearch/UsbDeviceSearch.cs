/*
 * Finds a CDM-type device reachable over USB and gives it an HTTP channel carried on a composite
 * USB stream. GetCDMDeviceByProductId reads the supported-device list through
 * RetrieveDeviceListResource. It creates a CydeNor only when that list has a CDM group, wiring it
 * to a stream from GetCompStreamsInterface. The stream passes to the device on success and is
 * disposed otherwise, and any failure is logged and returned as null.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using Com.HP.App.Device;
using Com.HP.App.Device.Communication;
using Com.HP.App.Device.DeviceSearch;
using Com.HP.App.Device.HPHTTPProxy;
using Com.HP.App.Device.HPHTTPProxy.HPStreams;
using Com.HP.App.HPTools.LogTools;
using System.Xml.Serialization;

namespace SoldeTra.DeviceSearch
{
    public class UsbDeviceSearch
    {
        private readonly ILogger m_logger;
        private readonly IDeviceList m_deviceList;
        public UsbDeviceSearch(ILogger logger, IDeviceList deviceList)
        {
            m_logger = logger;
            m_deviceList = deviceList;
            // The callback is static and process-wide, so it applies to every
            // ServicePointManager-based TLS connection, not only this class's, and each new
            // instance adds the handler again.
            ServicePointManager.ServerCertificateValidationCallback += ValidCertificatePolicy;
        }

        public IHpCommunicationDevice GetCDMDeviceByProductId(string productId)
        {
            CompositeStream compositeStream = null;
            try
            {
                // The list is read and deserialized anew on every call; a load or parse failure
                // throws here and ends in the catch block.
                SupportedDeviceList supportedDeviceList = RetrieveDeviceListResource;

                DeviceObject deviceObjLEDM = null;
                DeviceObject deviceObjPlsXML = null;
                DeviceObject deviceObjWsTrust = null;
                DeviceObject deviceObjCDM = null;

                // If several groups share a type, the last one wins; a group whose DeviceObject is
                // null makes the @class access throw, which the catch turns into null.
                foreach (DeviceGroup deviceGroup in supportedDeviceList.DeviceGroup)
                {
                    if (deviceGroup.type == DeviceType.LEDM)
                    {
                        deviceObjLEDM = deviceGroup.DeviceObject;
                        m_logger.LogInfo(String.Format(CultureInfo.InvariantCulture, "LEDM Device class name: {0}", deviceObjLEDM.@class));
                    }

                    if (deviceGroup.type == DeviceType.CUSTOMXML)
                    {
                        deviceObjPlsXML = deviceGroup.DeviceObject;
                        m_logger.LogInfo(String.Format(CultureInfo.InvariantCulture, "PLS-XML Device class name: {0}", deviceObjPlsXML.@class));
                    }
                    if (deviceGroup.type == DeviceType.WSTRUST)
                    {
                        deviceObjWsTrust = deviceGroup.DeviceObject;
                        m_logger.LogInfo(String.Format(CultureInfo.InvariantCulture, "WS* Device class name: {0}", deviceObjWsTrust.@class));
                    }
                    if (deviceGroup.type == DeviceType.CDM)
                    {
                        deviceObjCDM = deviceGroup.DeviceObject;
                        m_logger.LogInfo(String.Format(CultureInfo.InvariantCulture, "CDM Device class name: {0}", deviceObjCDM.@class));
                    }
                }
                IHpCommunicationDevice device = null;

                // The proxy and stream are built before the CDM check, so they exist even when no
                // device is returned; the finally block disposes the stream in that case.
                HttpProxy httpProxy = new HttpProxy(m_logger);
                ICompStreamsInterface compStreamsInterface = GetCompStreamsInterface();
                compositeStream = new CompositeStream(m_logger, compStreamsInterface);

                IHttpCommunication communication = new HttpCompUSBCommunication(m_logger, compositeStream, httpProxy)
                {
                    ConnectionType = DeviceConnectionType.CDM,
                    ProductId = productId
                };

                if (deviceObjCDM != null)
                {
                    m_logger.LogInfo("CydeNor object created.");
                    device = new CydeNor(m_logger, null)
                    {
                        HttpCommunication = communication
                    };
                    // Clearing the local makes the device the stream's owner, so finally skips
                    // Dispose; without it the device would hold a disposed stream.
                    compositeStream = null; // the device's communication goes on using it
                }

                // Null here means the list named no CDM group.
                return device;

            }
            catch (Exception ex)
            {
                m_logger.LogError($"Search for a CDM device failed: {ex.Message}");
                return null; //Has to return a value so that the same criteria is used to filter for proxy scenarios
            }
            finally
            {
                // Reached with a live stream when no CDM group was found or when something after
                // the stream's creation threw.
                if (compositeStream != null)
                {
                    compositeStream.Dispose();
                }
            }
        }

        /// <summary>
        /// Prefers the UIO interface whenever isPresent reports it and falls back to composite I/O,
        /// logging which path was taken.
        /// </summary>
        private ICompStreamsInterface GetCompStreamsInterface()
        {
            ICompStreamsInterface retObj = null;
            if (UIOUSBCompStreamInterface.isPresent())
            {
                m_logger.LogInfo("CompositeStreams(): using UIO");
                retObj = new UIOUSBCompStreamInterface(m_logger);
            }
            else
            {
                m_logger.LogInfo("CompositeStreams(): using Composite I/O");
                retObj = new USBCompStreamsInterface(m_logger);
            }
            return retObj;
        }

        /// <summary>
        /// Returning false fails the TLS handshake; sender, certificate and chain are not examined
        /// beyond what sslPolicyErrors summarizes.
        /// </summary>
        private static bool ValidCertificatePolicy(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;  // Only certificates that pass the platform's own checks.
        }

        private SupportedDeviceList RetrieveDeviceListResource
        {
            get
            {
                SupportedDeviceList retVal = new SupportedDeviceList();
                Stream inputStream = null;
                // A SupportedDeviceList.xml in the current working directory takes precedence over
                // the copy embedded in the assembly.
                if (File.Exists("SupportedDeviceList.xml"))
                {
                    inputStream = File.OpenRead("SupportedDeviceList.xml");
                }
                else
                {
                    inputStream = Assembly.GetAssembly(typeof(SupportedDeviceList)).GetManifestResourceStream("HPDevice.DeviceSearch.SupportedDeviceList.xml");
                }

                

                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(SupportedDeviceList));
                    retVal = (SupportedDeviceList)serializer.Deserialize(inputStream);
                }
                catch (Exception ex)
                {
                    m_logger.LogError(string.Format("Deserialization of supported printer list failed: {0}", ex.Message));
                    // The rethrow keeps the original stack; GetCDMDeviceByProductId catches it and
                    // returns null.
                    throw;
                }
                finally
                {
                    // The stream is closed whether deserialization succeeded or not.
                    if (inputStream != null)
                    {
                        inputStream.Close();
                    }
                }
                return retVal;
            }
        }
    }
}
