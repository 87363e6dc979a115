using CDMBaseObjects;
using Com.HP.App.Device;
using Com.HP.App.Device.Communication;
using Com.HP.App.Device.HPHTTPProxy;
using Com.HP.App.HPTools.LogTools;
using HP.AppData;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Threading;

namespace SoldeTra
{
    /// <summary>
    /// All locking and cached device state live on the instance, so requests are serialized only
    /// among callers that share one instance; two instances talking to the same device do not wait
    /// for each other.
    /// </summary>
    public class CydeNor : IHpCommunicationDevice
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Only the writer side of this lock is ever taken, so it acts as a plain exclusive lock:
        /// it orders transport replacement, password changes and each wrapped HTTP exchange,
        /// including its reconnect retry, against one another.
        /// </summary>
        private ReaderWriterLock _deviceReaderWriterLock;
        /// <summary>
        /// Milliseconds passed to every AcquireWriterLock call; the constructor sets 180000, so a
        /// caller waits up to 180 seconds (3 minutes) for a request in progress before the wait
        /// gives up with an ApplicationException.
        /// </summary>
        private readonly int _deviceReaderWriterLockTimeout;

        /// <summary>
        /// The transport behind every wrapped request; it stays null until the HttpCommunication
        /// setter receives a non-null value, the USB lock calls throw NotSupportedException while
        /// it is unset, and TryConnect returns false.
        /// </summary>
        private IHttpCommunication _httpCommunication;
        /// <summary>
        /// Credential copied onto each outgoing request that has none of its own;
        /// SetCDMRemoteAuthenticationConfig and DeleteCDMToken overwrite it with their pin, and on
        /// oauth2 devices IsDeviceSupportsCDM sends it as a Bearer token instead.
        /// </summary>
        private string _devicePassword;
        private string m_deviceUserName;
        private string m_deviceAuthResponseCode;
        /// <summary>
        /// Set by GetCapabilitiesWithoutRetry after a 200 from the capabilities probe; TryConnect
        /// clears it before each reconnect so the probe really goes out to the newly chosen address
        /// instead of returning a cached true.
        /// </summary>
        private bool _capabilityRetrieved;
        private readonly IAppInstanceData _appInstanceData;
        /// <summary>
        /// Becomes true on the first ValidateCertificate call and nothing in this class sets it
        /// back, so from then on SetCDMWirelessConfiguration builds its payload from
        /// _publicKeyForWirelessPayload and no longer from its own signedPublicKey argument.
        /// </summary>
        private bool _certificateValidationAttempted;

        /// <summary>
        /// These resource objects are overwritten by GetCDMResources only when the matching
        /// endpoint returns 200 and its body deserializes without throwing; on any failure they
        /// keep whatever they held before, which is null on a fresh instance.
        /// </summary>
        public CDMAWCCapabilities AwcCapabilities { get; set; }
        public CDMAWCSignedPublicKey AwcSignedPublicKey { get; set; }
        public CDMAWCWirelessConfiguration AwcWirelessConfig { get; set; }
        public CDMAWCPrinterDiscovery AwcPrinterDiscovery { get; set; }
        public CDMAWCState AwcState { get; set; }
        /// <summary>
        /// Fetched on demand by IsDeviceSupportsCDM and GetCDMData while it is still null; its
        /// oauth2Supported flag picks the Bearer-token discovery request, the client_id query on
        /// push-button status polls and which status type that poll is parsed into.
        /// </summary>
        public CDMRemoteAuthenticationCapabilities RemoteCapabilities { get; set; }
        public CDMRemoteAuthenticationConfig RemoteConfig { get; set; }
        public CDMRemoteAuthenticationPushButton RemotePushButton { get; set; }
        public CDMRemoteAuthenticationToken RemoteToken { get; set; }
        public CDMRemoteAuthenticationPushbuttonStatus RemotePushbuttonStatus { get; set; }
        public CDMRemoteAuthenticationPushbuttonStatusdune RemotePushbuttonStatusdune { get; set; }
        /// <summary>
        /// Status code of the most recent call made by the resource, configuration and token
        /// methods; they write it after the wrapper has released the lock, so with several threads
        /// on one instance it holds whichever call assigned it last.
        /// </summary>
        public string CdmApiStatus { get; set; }
        public HttpResponse CdmApiResponse { get; set; }
        public CDMGetDeviceAdminConfig DeviceAdminConfig { get; set; }

        /// <summary>
        /// Public key claim taken from the signed JWT by ValidateCertificate; it starts empty and
        /// is read by SetCDMWirelessConfiguration after any validation attempt, even one that
        /// failed or left it null.
        /// </summary>
        private string _publicKeyForWirelessPayload = string.Empty;

        /// <summary>
        /// The app instance data is optional: every use is written with ?., so with null the
        /// communication-lost flag is simply not raised. The logger is used without a null check,
        /// so it must be supplied.
        /// </summary>
        public CydeNor(ILogger logger, IAppInstanceData appInstanceData = null)
        {
            _logger = logger;
            _deviceReaderWriterLock = new ReaderWriterLock();
            _deviceReaderWriterLockTimeout = 180000;
            _appInstanceData = appInstanceData;
        }

        /// <summary>
        /// Sets the communication object to communicate with the device
        /// </summary>
        /// <value>The HTTP communication.</value>
        public IHttpCommunication HttpCommunication
        {
            // The getter is private, so outside code can hand in a transport but never read it
            // back; the wrappers below are the public route to it.
            private get { return _httpCommunication; }
            set
            {
                try
                {
                    // Taking the writer lock here waits for any wrapped exchange in progress, so
                    // the transport is not swapped while such an exchange holds the lock.
                    _deviceReaderWriterLock.AcquireWriterLock(_deviceReaderWriterLockTimeout);

                    // A null value is ignored and the previous transport stays in place, so this
                    // setter cannot be used to clear the transport.
                    if (value != null)
                    {
                        _httpCommunication = value;
                        // Every transport assigned here has its TcpPort overwritten with 8080,
                        // replacing any port the caller set beforehand.
                        _httpCommunication.TcpPort = 8080;
                    }
                }
                catch (ApplicationException)
                {
                    // On a lock timeout the new transport is not stored; the only trace is this
                    // log line, and the caller sees no exception.
                    _logger.LogError("HttpCommunication, Device ReaderWriterLock timed out", LogMessageType.Error);
                }
                finally
                {
                    // Ensure that the lock is released.
                    if (_deviceReaderWriterLock.IsWriterLockHeld)
                    {
                        _deviceReaderWriterLock.ReleaseWriterLock();
                    }
                }
            }
        }

        /// <summary>
        /// Whether or not to use a secure connection (https)
        /// </summary>
        public bool UseSecureConnection { get; set; }

        /// <summary>
        /// Locks the network connection exclusively over USB if no network connection is available
        /// Specifies the amount of time a device should be locked if the application does not send a heartbeat
        /// </summary>
        /// <param name="usbDuration">The number of seconds from when the last http call is made before the device times out the usb connection</param>
        /// <returns>true if the usb connection was locked, false otherwise</returns>
        public bool SetExclusiveUsbLock(ulong usbDuration)
        {
            // Precondition: HttpCommunication must be set; unlike the HTTP wrappers, this call and
            // ReleaseExclusiveUsbLock throw instead of returning a failure value.
            if (_httpCommunication == null)
            {
                throw new NotSupportedException("You must set the HttpCommunication Property before calling this method!");
            }

            // Goes straight to the transport without taking the device lock, so it can run at the
            // same time as a wrapped HTTP exchange.
            return _httpCommunication.SetExclusiveUSBLock(usbDuration);
        }


        /// <summary>
        /// Release this exclusive usb lock
        /// </summary>
        /// <returns>true if the lock was successfully released, false otherwise</returns>
        public bool ReleaseExclusiveUsbLock()
        {

            if (_httpCommunication == null)
            {
                throw new NotSupportedException("You must set the HttpCommunication Property before calling this method!");
            }

            return _httpCommunication.ReleaseExclusiveUSBLock();
        }

        /// <summary>
        /// The type of data model in the printer
        /// </summary>
        public DeviceDataModelType DataModelType
        {
            get { throw new System.NotImplementedException(); }
        }

        /// <summary>
        /// whether the port is a network connection or not
        /// </summary>
        public bool IsNetworkConnected
        {
            get
            {
                // Starts true and turns false only for DeviceConnectionType.Unknown, so every
                // other ConnectionType value reports connected; it reads the transport, which must
                // be set first.
                bool returnVal = true;

                // ConnectionType enumeration starts at 1
                if (HttpCommunication.ConnectionType == DeviceConnectionType.Unknown)
                    returnVal = false;

                return returnVal;
            }
        }

        /// <summary>
        /// Gets the friendly name from the device (Note: not guaranteed unique)
        /// </summary>
        public string PrinterFriendlyName { get { return HttpCommunication.PrintQueueFriendlyName; } }

        /// <summary>
        /// Gets the driver name from the device
        /// </summary>
        public string PrinterDriverName { get { return HttpCommunication.PrintQueueDriverName; } }

        /// <summary>
        /// Gets the port name from the device it it is a local connection
        /// </summary>
        public string PortName { get { return HttpCommunication.PortName; } }

        /// <summary>
        /// Gets the TCP/IP address from the device
        /// </summary>
        public string Address
        {
            get
            {
                string address = null;
                // Returns the first entry of the transport's address list, or null when that list
                // is null or empty; it reads the transport without the lock.
                if (HttpCommunication.AddressList != null && HttpCommunication.AddressList.Count > 0)
                {
                    address = HttpCommunication.AddressList[0];
                }
                return address;
            }
        }

        /// <summary>
        /// Gets the MAC address from the device
        /// </summary>
        public string MacAddress
        {
            get { throw new System.NotImplementedException(); }
        }

        /// <summary>
        /// Stores the MAC address from the device
        /// Used to get the MAC when the device is on USB
        /// </summary>
        public bool StoreMacAddress()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets the model from the device without the checkin suffix
        /// </summary>
        public string MakeAndModelBase
        {
            get { throw new System.NotImplementedException(); }
        }

        /// <summary>
        /// Gets the make and model
        /// </summary>
        public string MakeAndModel
        {
            get { throw new System.NotImplementedException(); }
        }

        /// <summary>
        /// Gets the make and model for firmware download
        /// </summary>
        public string MakeAndModelFirmwareDownload
        {
            get { throw new System.NotImplementedException(); }
        }

        /// <summary>
        /// Gets the serial number
        /// </summary>
        public string SerialNumber
        {
            get { throw new System.NotImplementedException(); }
        }

        /// <summary>
        /// Firmware Revision specified as yyyymmdd.
        /// </summary>
        public DateTime? FwRevision
        {
            get { throw new System.NotImplementedException(); }
        }

        /// <summary>
        /// Gets the Product Number
        /// </summary>
        public string ProductNumber
        {
            get { throw new System.NotImplementedException(); }
        }

        public string ServiceId
        {
            get { throw new System.NotImplementedException(); }
        }

        /// <summary>
        /// Get the state of the device
        /// </summary>
        public DeviceState DeviceState
        {
            get { throw new System.NotImplementedException(); }
        }

        /// <summary>
        /// Gets whether the device is ready or in good condition during firmware update.
        /// </summary>
        public bool IsDeviceFwUpdateReady
        {
            get { throw new System.NotImplementedException(); }
        }

        /// <summary>
        /// Gets bool Value that provides information if a device/printer is EPrint Cpable
        /// </summary>
        public bool IsEPrintCapable
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Gets Value that is OptinUrl When Setting Up EPrint
        /// </summary>
        public string EPrintOptInUrl
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Gets the 'Device Auth ResponseCode'
        /// </summary>
        public string DeviceAuthResponseCode
        {
            get { return m_deviceAuthResponseCode; }
            set { m_deviceAuthResponseCode = value; }
        }

        /// <summary>
        /// Gets and sets the device's username
        /// </summary>
        public string DeviceUserName
        {
            get { return m_deviceUserName; }
            set { m_deviceUserName = value; }
        }

        /// <summary>
        /// Sets the device's password
        /// </summary>
        public string DevicePassword
        {
            // Private getter: the password can be set from outside but is read back only by
            // SetPassword and by IsDeviceSupportsCDM for its Bearer header.
            private get { return _devicePassword; }
            set
            {
                try
                {
                    // Setting under the writer lock makes a change wait for any in-flight request;
                    // because SetPassword reads the value inside the same lock, each wrapped
                    // request uses the password that was current when it took the lock.
                    _deviceReaderWriterLock.AcquireWriterLock(_deviceReaderWriterLockTimeout);
                    _devicePassword = value;
                }
                catch (ApplicationException)
                {
                    // As in the transport setter, a timeout leaves the old password in place and
                    // is only logged.
                    _logger.LogError("DevicePassword, Device ReaderWriterLock timed out", LogMessageType.Error);
                }
                finally
                {
                    // Ensure that the lock is released.
                    if (_deviceReaderWriterLock.IsWriterLockHeld)
                    {
                        _deviceReaderWriterLock.ReleaseWriterLock();
                    }
                }
            }
        }

        /// <summary>
        /// Gets whether the device's password is set
        /// </summary>
        public bool IsDevicePasswordSet
        {
            get { throw new System.NotImplementedException(); }
        }

        /// <summary>
        /// Tries the device password, returning whether it was correct or not
        /// </summary>
        /// <param name="passwd">The password</param>
        /// <returns>returns true if correct, false if not</returns>
        public bool TryDevicePassword(string passwd)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Gets the Printer ID (or PJL ID) which is unique on the device
        /// Only set if it is a CDP connection
        /// </summary>
        public string PrinterId
        {
            get { throw new System.NotImplementedException(); }
        }

        /// <summary>
        /// Sends raw data to the device
        /// </summary>
        /// <param name="data">The byte[] that makes up the raw data</param>
        /// <param name="tcpPort">The port to send the data on</param>
        public void SendRawDataToDevice(byte[] data, int tcpPort)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Enables WS-Discovery information to be broadcasted
        /// </summary>
        public void EnableWsOptIn()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Disables WS-Discovery information to be broadcasted
        /// </summary>
        public void DisableWsOptIn()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Gets a value indicating whether direct print is supported or not.
        /// </summary>
        public bool IsDirectPrintSupported
        {
            get { throw new System.NotImplementedException(); }
        }

        /// <summary>
        /// Gets whether direct print is enabled or not
        /// </summary>
        public bool IsDirectPrintEnabled
        {
            get { throw new System.NotImplementedException(); }
            set { throw new System.NotImplementedException(); }
        }

        /// <summary>
        /// Sends an HttpRequest using a GET method to the device in a concurrency safe way
        /// **NOTE** - For proper thread concurrency, use this call instead of calling HttpCommunication.HttpGetRequest directly!
        /// </summary>
        /// <param name="request">The HttpRequest object</param>
        /// <returns>An HttpResponse object</returns>
        public HttpResponse HttpGetRequest(HttpRequest request)
        {
            try
            {
                // The lock is held across the send, the reconnect probe and the resend, so one
                // logical GET from this instance is never interleaved with another wrapped request
                // on the same instance.
                _deviceReaderWriterLock.AcquireWriterLock(_deviceReaderWriterLockTimeout);
                // Fills in the stored password only when the request has none; it runs before both
                // sends, so the retry reuses the same credential.
                SetPassword(request);

                var response = HttpCommunication.HttpGetRequest(request, UseSecureConnection);
                
                // A "904" reply triggers TryConnect, which may point the transport at another
                // known address; only when that succeeds is the identical request sent once more,
                // and the second response is returned whatever its code. Any other code is
                // returned as it came.
                if (response.ResponseCode.Equals("904") && TryConnect())
                {
                    response = HttpCommunication.HttpGetRequest(request, UseSecureConnection);
                }
                return response;
            }
            catch (ApplicationException)
            {
                _logger.LogError("HttpGetRequest(), Device ReaderWriterLock timed out", LogMessageType.Error);

                // A lock timeout is reported as a synthetic "904" response rather than an
                // exception, which GetCDMResources then treats like a lost connection. Any other
                // ApplicationException raised inside the try also lands here and gets the same log
                // text and result.
                return new HttpResponse("904");
            }
            finally
            {
                // Ensure that the lock is released.
                if (_deviceReaderWriterLock.IsWriterLockHeld)
                {
                    _deviceReaderWriterLock.ReleaseWriterLock();
                }
            }
        }

        /// <summary>
        /// Sends multiple HttpRequests using a GET method to the device in a concurrency safe way
        /// **NOTE** - For proper thread concurrency, use this call instead of calling HttpCommunication.MultipleHttpGetRequests directly!
        /// </summary>
        /// <param name="requests">The HttpRequest objects in a list</param>
        /// <returns>A list of HttpResponses</returns>
        public List<HttpResponse> MultipleHttpGetRequests(List<HttpRequest> requests)
        {
            try
            {
                _deviceReaderWriterLock.AcquireWriterLock(_deviceReaderWriterLockTimeout);
                if (requests != null)
                {
                    // Each request in the batch gets the stored password unless it already has
                    // one; a null list skips this step and is passed to the transport unchanged.
                    requests.ForEach(request => SetPassword(request));
                }

                var response = HttpCommunication.MultipleHttpGetRequests(requests, UseSecureConnection);

                // The reconnect and resend happen only when the batch came back as exactly one
                // response whose code is "904": with three requests and one "904" among three
                // responses nothing is retried, and a null response list is returned as is. When
                // the retry does run, the whole batch is resent.
                if (response != null && response.Count == 1 && response[0].ResponseCode.Equals("904") &&
                    TryConnect())
                {
                    response = HttpCommunication.MultipleHttpGetRequests(requests, UseSecureConnection);
                }
                return response;
            }
            catch (ApplicationException)
            {
                _logger.LogError("MultipleHttpGetRequests(), Device ReaderWriterLock timed out", LogMessageType.Error);

                // The timeout result is a one-element list, the same shape the retry check above
                // looks for.
                return new List<HttpResponse>() { new HttpResponse("904") };
            }
            finally
            {
                // Ensure that the lock is released.
                if (_deviceReaderWriterLock.IsWriterLockHeld)
                {
                    _deviceReaderWriterLock.ReleaseWriterLock();
                }
            }
        }

        /// <summary>
        /// Sends an HttpRequest using a POST method to the device in a concurrency safe way
        /// **NOTE** - For proper thread concurrency, use this call instead of calling HttpCommunication.HttpPostRequest directly!
        /// </summary>
        /// <param name="request">The HttpRequest object</param>
        /// <returns>An HttpResponse object</returns>
        public HttpResponse HttpPostRequest(HttpRequest request)
        {
            try
            {
                _deviceReaderWriterLock.AcquireWriterLock(_deviceReaderWriterLockTimeout);
                // Same order as the GET wrapper: password first, then the send, then on "904" a
                // reconnect and a second send of the same body to whichever address TryConnect
                // selected.
                SetPassword(request);
                var response = HttpCommunication.HttpPostRequest(request, UseSecureConnection);

                if (response.ResponseCode.Equals("904") && TryConnect())
                {
                    response = HttpCommunication.HttpPostRequest(request, UseSecureConnection);
                }
                return response;
            }
            catch (ApplicationException)
            {
                _logger.LogError("HttpPostRequest(), Device ReaderWriterLock timed out", LogMessageType.Error);

                return new HttpResponse("904");
            }
            finally
            {
                // Ensure that the lock is released.
                if (_deviceReaderWriterLock.IsWriterLockHeld)
                {
                    _deviceReaderWriterLock.ReleaseWriterLock();
                }
            }
        }


        /// <summary>
        /// Sends an HttpRequest using a PUT method to the device in a concurrency safe way
        /// **NOTE** - For proper thread concurrency, use this call instead of calling HttpCommunication.HttpPutRequest directly!
        /// </summary>
        /// <param name="request">The HttpRequest object</param>
        /// <returns>An HttpResponse object</returns>
        public HttpResponse HttpPutRequest(HttpRequest request)
        {
            try
            {
                _deviceReaderWriterLock.AcquireWriterLock(_deviceReaderWriterLockTimeout);
                SetPassword(request);
                var response = HttpCommunication.HttpPutRequest(request, UseSecureConnection);

                if (response.ResponseCode.Equals("904") && TryConnect())
                {
                    response = HttpCommunication.HttpPutRequest(request, UseSecureConnection);
                }
                return response;
            }
            catch (ApplicationException)
            {
                _logger.LogError("HttpPutRequest(), Device ReaderWriterLock timed out", LogMessageType.Error);

                return new HttpResponse("904");
            }
            finally
            {
                // Ensure that the lock is released.
                if (_deviceReaderWriterLock.IsWriterLockHeld)
                {
                    _deviceReaderWriterLock.ReleaseWriterLock();
                }
            }
        }


        /// <summary>
        /// Sends an HttpRequest using a PATCH method to the device in a concurrency safe way
        /// </summary>
        /// <param name="request">The HttpRequest object</param>
        /// <returns>An HttpResponse object</returns>
        public HttpResponse HttpPatchRequest(HttpRequest request)
        {
            try
            {
                _deviceReaderWriterLock.AcquireWriterLock(_deviceReaderWriterLockTimeout);
                SetPassword(request);
                var response = HttpCommunication.HttpPatchRequest(request, UseSecureConnection);

                if (response.ResponseCode.Equals("904") && TryConnect())
                {
                    response = HttpCommunication.HttpPatchRequest(request, UseSecureConnection);
                }
                return response;
            }
            catch (ApplicationException)
            {
                _logger.LogError("HttpPatchRequest(), Device ReaderWriterLock timed out", LogMessageType.Error);

                return new HttpResponse("904");
            }
            finally
            {
                // Ensure that the lock is released.
                if (_deviceReaderWriterLock.IsWriterLockHeld)
                {
                    _deviceReaderWriterLock.ReleaseWriterLock();
                }
            }
        }


        /// <summary>
        /// Sends an HttpRequest using a DELETE method to the device in a concurrency safe way
        /// **NOTE** - For proper thread concurrency, use this call instead of calling HttpCommunication.HttpDeleteRequest directly!
        /// </summary>
        /// <param name="request">The HttpRequest object</param>
        /// <returns>An HttpResponse object</returns>
        public HttpResponse HttpDeleteRequest(HttpRequest request)
        {
            try
            {
                _deviceReaderWriterLock.AcquireWriterLock(_deviceReaderWriterLockTimeout);
                SetPassword(request);
                var response = HttpCommunication.HttpDeleteRequest(request, UseSecureConnection);

                if (response.ResponseCode.Equals("904") && TryConnect())
                {
                    response = HttpCommunication.HttpDeleteRequest(request, UseSecureConnection);
                }
                return response;
            }
            catch (ApplicationException)
            {
                _logger.LogError("HttpDeleteRequest(), Device ReaderWriterLock timed out", LogMessageType.Error);

                return new HttpResponse("904");
            }
            finally
            {
                // Ensure that the lock is released.
                if (_deviceReaderWriterLock.IsWriterLockHeld)
                {
                    _deviceReaderWriterLock.ReleaseWriterLock();
                }
            }
        }

        /// <summary>
        /// (Not supported for CDM devices)
        /// Gets device setting data given an IDeviceSetting object which contains
        /// the settings to retrieve.
        /// 
        /// Must specify all the settings you want the get back.
        /// Any settings not included in your object will not be set.
        /// </summary>
        /// <typeparam name="T">Input/Output settings object type</typeparam>
        /// <returns>A populated settings object</returns>
        public T GetDeviceData<T>() where T : DeviceSettings.IDeviceSettings
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// (Not supported for CDM devices)
        /// Sets device settings data given an IDeviceSetting object which contains
        /// the settings and values with which the device will be configured.
        /// 
        /// Only set the settings that you want to change because any settings not 
        /// included in your object will not change.
        /// </summary>
        /// <param name="settings">The device settings object populated with settings to send</param>
        public void SetDeviceData(DeviceSettings.IDeviceSettings settings)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// (Not supported for CDM devices)
        /// Calls the RESENDALL action on the device which, for example, will
        /// tell the device to read all information promoted to internal settings
        /// from MDS (settings that are implemented internally in the device
        /// firmware such as email contact info and the device LOCATION setting)
        /// 
        /// See device documentation for more information on what it does.
        /// </summary>
        public void ApplySettings()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Default user name used when requesting a token with the device pin
        /// </summary>
        private string GetDefaultUserName()
        {
            // Fixed user name sent next to the device pin in the password-grant branch of
            // SetCDMTokensdune.
            return "admin";
        }

        /// <summary>
        /// Sets the device password on the request unless the request already carries one
        /// </summary>
        private void SetPassword(HttpRequest request)
        {
            // PasswordSet lets a credential already on the request win: the stored DevicePassword
            // is copied only onto requests that have none, and every caller here runs this while
            // holding the device lock.
            if (!request.PasswordSet)
            {
                request.Password = DevicePassword;
            }
        }

        /// <summary>
        /// For CDM Device TryConnect, HttpCommunication should be set before calling this method.
        /// </summary>
        private bool TryConnect()
        {
            // The result stays false unless one alternative address answers the capabilities probe
            // with 200, or fails with a response code other than "904".
            var retVal = false;
            if (HttpCommunication == null)
            {
                return false;
            }

            // Clearing the cache flag forces GetCapabilitiesWithoutRetry to send a real probe;
            // without it, a capability success remembered from an earlier address would make every
            // reconnect report success.
            _capabilityRetrieved = false; //reset
            // Address switching only works on an HttpWebCommunication transport; with any other
            // transport type retVal stays false and the wrapper returns its first response.
            if (HttpCommunication is HttpWebCommunication httpWebCommunication)
            {
                //Try all the addresses till CDM device response is retrieved
                if (HttpCommunication.AddressList != null && HttpCommunication.AddressList.Count > 0)
                {

                    // Example: with AddressList [A, B, C] and the transport on A, A is skipped and
                    // B is set and probed; a non-200 there throws a "904" exception, so the loop
                    // moves on, sets C and probes it, and a 200 ends the loop with true and the
                    // transport left on C.
                    foreach (var address in HttpCommunication.AddressList)
                    {
                        // The current address is skipped because it just produced the "904" that
                        // led here; the comparison is exact, ordinal string equality.
                        if (!address.Equals(httpWebCommunication.Address))
                        {
                            _logger.LogInfo($"Attempting to use address: {address}", LogMessageType.Error);
                            // The transport's Address is changed before probing and is not
                            // restored on failure, so after an unsuccessful pass it is left on the
                            // last address tried.
                            httpWebCommunication.Address = address;
                            try
                            {
                                // Because the flag was cleared above, the probe either returns
                                // true or throws, so the first address whose probe does not throw
                                // settles the result.
                                if (GetCapabilitiesWithoutRetry())
                                {
                                    _logger.LogInfo($"Retrieved Capability: {address}", LogMessageType.Error);
                                    retVal = true;
                                }
                                else
                                {
                                    _logger.LogError($"Could not retrieve capability with address: {address}", LogMessageType.Error);
                                }
                                // The loop stops after the first probe that returns, so later
                                // addresses are not tried once one has answered.
                                break;
                            }
                            catch (HttpCommunicationException httpCommunicationException)
                            {
                                var response = httpCommunicationException.Response;
                                if (response != null)
                                {
                                    // An exception carrying a code other than "904" still means
                                    // something answered at this address, so the reconnect counts
                                    // as successful; a "904", or an exception with no response,
                                    // moves on to the next address.
                                    if (!response.ResponseCode.Equals("904"))
                                    {
                                        retVal = true;
                                        break;
                                    }

                                    _logger.LogError($"HttpCommunicationException using address: {address}", LogMessageType.Error);
                                    _logger.LogError($"Response code: {response.ResponseCode}", LogMessageType.Error);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // With no addresses to try, the reconnect fails and the wrapper returns its
                    // original "904" response.
                    _logger.LogError("No address(es) to use to attempt connection", LogMessageType.Error);
                }
            }

            return retVal;
        }
        /// <summary>
        /// True if able to get capbilities, false if not
        /// </summary>
        /// <returns></returns>
        private bool GetCapabilitiesWithoutRetry()
        {
            // The probe is sent only while no success is cached; once _capabilityRetrieved is
            // true, later calls return true without touching the network.
            if (!_capabilityRetrieved)
            {
                // This probe calls the transport directly: it skips the lock (the calling wrapper
                // already holds it), does not run SetPassword and has no "904" retry, so it cannot
                // recurse back into TryConnect.
                var request = new HttpRequest("/cdm/awc/v1/capabilities", HttpRequest.MethodFilter.GET);
                request.AddHeader("HOST", "10.0.0.10");
                request.AddHeader("ACCEPT", "application/json");
                request.ConnectionTimeout = -1;

                var response = HttpCommunication.HttpGetRequest(request, UseSecureConnection);
                if (response.ResponseCode.Equals("200"))
                {
                    _capabilityRetrieved = true;
                }
                else
                {
                    _logger.LogInfo($"Received response code: {response.ResponseCode}", LogMessageType.Error);
                    // Every non-200 code is turned into an HttpCommunicationException carrying a
                    // synthetic "904", which TryConnect's catch reads as "try the next address";
                    // the real code survives only in the log line above.
                    throw new HttpCommunicationException(new HttpResponse("904"));
                }
            }

            return _capabilityRetrieved;
        }

        /// <summary>
        /// Returns back whether the URL is available in the device service discovery outputs
        /// </summary>
        /// <param name="url"></param>
        /// <returns>true if url is valid, otherwise false</returns>
        public bool IsDeviceSupportsCDM(string url)
        {
            // Answers whether the device's service-discovery list contains an entry whose
            // serviceGun equals url; only an exact, case-sensitive match returns true, and every
            // other outcome (non-200, bad JSON, exception) returns false.
            _log.Debug("Entered IsDeviceSupportsCDM()");
            bool isSuccess = false;
            try
            {
                // No retry for Cdm discovery: for offline, we need a quick response because
                // we are just checking if the device supports cdm. Any errors would mean no cdm support.
                const int retryCount = 1;
                // With retryCount fixed at 1 the loop body runs once; the wrapper's own single
                // reconnect retry on "904" still applies inside HttpGetRequest.
                for (int i = 0; i < retryCount; i++)
                {
                    var request = new HttpRequest("/cdm/servicesDiscovery", string.Empty, HttpRequest.MethodFilter.GET);

                    // Skip fetching cdm endpoints from device, if RemoteCapabilities is null.
                    if (RemoteCapabilities == null)
                        GetCDMResources(ResourceName.RemoteAuthCapabilities, -1, null);

                    // On oauth2 devices the stored password is treated as an access token: it is
                    // sent in a Bearer Authorization header when it is not empty, and the
                    // request's Password is set to null before the wrapper runs SetPassword.
                    if (RemoteCapabilities != null && RemoteCapabilities.oauth2Supported)
                    {
                        _log.Debug("Remote capabilities - oauth2 supported device");

                        if (!string.IsNullOrEmpty(DevicePassword)) //Set Token only when available
                        {
                            // AuthenticationHeaderValue.ToString gives the scheme, a space and the
                            // parameter, i.e. "Bearer <token>".
                            request.AddHeader("Authorization", new AuthenticationHeaderValue("Bearer", DevicePassword).ToString());
                        }
                        request.Password = null; // Password should not include in request.
                    }

                    // This goes through the locked wrapper, so a "904" here can move the transport
                    // to another address before the answer comes back.
                    var response = HttpGetRequest(request);
                    _log.Debug("Response code: " + response.ResponseCode);
                    if (response.ResponseCode == "200")
                    {
                        _logger.LogInfo("/cdm/servicesDiscovery API call is success and returns 200OK response. ResponseString = " + response.ResponseStringData);
                        try
                        {
                            var jsonSerializerSettings = new JsonSerializerSettings
                            {
                                StringEscapeHandling = StringEscapeHandling.EscapeNonAscii // this will escape all non-ASCII characters
                            };

                            // A body that deserializes to null, or one without a services list,
                            // throws inside this try and is logged as a conversion failure, giving
                            // false.
                            CDMServiceDiscovery serviceDiscovery = JsonConvert.DeserializeObject<CDMServiceDiscovery>(response.ResponseStringData, jsonSerializerSettings);
                            List<CDMServices> serviceList = serviceDiscovery.services;
                            foreach (var item in serviceList)
                            {
                                // string.Equals is ordinal and case-sensitive here; an item with a
                                // null serviceGun throws, ends the search through the catch below
                                // and gives false even if a later item would match.
                                if (item.serviceGun.Equals(url))
                                {
                                    _logger.LogInfo($"url - {url} is present in this ServiceDiscovery");
                                    _log.Debug("url present in ServiceDiscovery - true");
                                    return true;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            _logger.LogError($"Failed to convert response. Exception - {ex.Message}");
                            _log.Debug("Exception - 1");
                        }
                    }
                    else
                    {
                        _logger.LogInfo("/cdm/servicesDiscovery API call is failed and response. ResponseCode - " + response.ResponseCode);
                        _log.Debug("/cdm/servicesDiscovery API call is failed and response.");
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Debug("Failed to check iscdmdevice. Exception - ", ex.Message);
                _logger.LogError($"Failed to check iscdmdevice. Exception - {ex.Message}");
            }

            // isSuccess is never changed, so reaching this return means false; a match returns
            // from inside the loop.
            return isSuccess;
        }

        /// <summary>
        /// Returns the whole service-discovery document instead of a yes or no, trying up to twice;
        /// null means no attempt produced a 200 whose body could be deserialized.
        /// </summary>
        public CDMServiceDiscovery IsDeviceSupportsCDMs(string url)
        {
            CDMServiceDiscovery serviceDiscovery = null;
            try
            {
                const int retryCount = 2;
                // Two attempts, each of which can reconnect and resend once on "904" inside the
                // wrapper, so an unreachable device costs up to four discovery sends plus the
                // reconnect probes.
                for (int i = 0; i < retryCount; i++)
                {
                    var request = new HttpRequest("/cdm/servicesDiscovery", string.Empty, HttpRequest.MethodFilter.GET);
                    var response = HttpGetRequest(request);
                    if (response.ResponseCode == "200")
                    {
                        _logger.LogInfo($"/cdm/servicesDiscovery API call is success and returns 200OK response. ResponseString = {response.ResponseStringData}");
                        try
                        {
                            var jsonSerializerSettings = new JsonSerializerSettings
                            {
                                StringEscapeHandling = StringEscapeHandling.EscapeNonAscii // this will escape all non-ASCII characters
                            };

                            serviceDiscovery = JsonConvert.DeserializeObject<CDMServiceDiscovery>(response.ResponseStringData, jsonSerializerSettings);
                            // Returns on the first 200 whose body deserializes without throwing,
                            // even if the result is null; a parse exception lets the loop make its
                            // second attempt.
                            return serviceDiscovery;
                        }
                        catch (Exception ex)
                        {
                            _logger.LogError($"Failed to convert response. Exception - {ex.Message}");
                        }
                    }
                    else
                    {
                        _logger.LogInfo("/cdm/servicesDiscovery API call is failed and response. ResponseCode - " + response.ResponseCode);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError($"Failed to check iscdmdevice. Exception - {ex.Message}");
            }

            // Reached when both attempts fail or the outer catch fires; the value is still null
            // then.
            return serviceDiscovery;
        }

        /// <summary>
        /// Returns back whether the device supports CDM interface or not
        /// </summary>
        /// <returns>true if device is cdm device, otherwise false</returns>
        public bool IsDeviceSupportsCDMInterfaces()
        {
            // A looser check than IsDeviceSupportsCDM: any 200 from service discovery counts as
            // CDM support, without parsing the body or adding a Bearer header, and every other
            // code or exception gives false.
            bool isSuccess = false;
            try
            {
                //Api is not implemented exception is getting thrown in SAFE. So, fail with other errors too.
                var request = new HttpRequest("/cdm/servicesDiscovery", string.Empty, HttpRequest.MethodFilter.GET);
                var response = HttpGetRequest(request);
                if (response.ResponseCode == "200")
                {
                    _logger.LogInfo($"/cdm/servicesDiscovery API call is success and returns 200OK response. ResponseString = {response.ResponseStringData}");
                    isSuccess = true;
                }
                else
                {
                    _logger.LogInfo("/cdm/servicesDiscovery API call is failed and response. ResponseCode - " + response.ResponseCode);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError($"Failed to check iscdmdevice. Exception - {ex.Message}");
            }

            return isSuccess;
        }

        /// <summary>
        /// Populate CDM device resource out.
        /// </summary>
        /// <param name="resourceName">which cdm capability to get</param>
        /// <param name="timeOut">timeout value, -1 means a default timeout determined by the lower device layer</param>
        /// <param name="input">additional input, such as the pushbutton session id</param>
        /// <returns>true on successs, else false</returns>
        public bool GetCDMResources(ResourceName resourceName, int timeOut, string input)
        {
            // Each case sends one GET, records the status in CdmApiStatus and CdmApiResponse, and
            // on 200 stores the parsed body in the matching property; the bool result says whether
            // the device answered 200, not whether parsing worked.
            _logger.LogInfo("Calling GetCDMResources methods with resourcename - " + resourceName.ToString());
            HttpResponse responseData = new HttpResponse("904");
            HttpRequest request = null;
            bool isValidAPIResponse = false;
            try
            {
                // The switch has no default branch, so a ResourceName with no case here sends
                // nothing, records nothing and returns false.
                switch (resourceName)
                {
                    case ResourceName.Capabilities:
                        request = new HttpRequest("/cdm/awc/v1/capabilities", HttpRequest.MethodFilter.GET);
                        request.ConnectionTimeout = timeOut;
                        // timeOut is copied onto the request unchanged; the calls inside this
                        // class pass -1.
                        responseData = HttpGetRequest(request);

                        _log.Debug("Response code for /cdm/awc/v1/capabilities: " + responseData.ResponseCode);
                        if (responseData == null || responseData.ResponseCode == "904")
                        {
                            // A "904" marks the shared app instance data as having lost
                            // communication; nothing in this class sets the flag back to false,
                            // and the step is skipped when no app instance data was supplied.
                            _appInstanceData?.IsCommunicationLost = true;
                            _log.Debug("Get request to /cdm/awc/v1/capabilities is failed. Status code - " + responseData.ResponseCode);
                            _logger.LogInfo("/cdm/awc/v1/capabilities API call is failed and response. ResponseCode - " + responseData.ResponseCode);
                        }

                        if (responseData.ResponseCode == "200")
                        {
                            _logger.LogInfo("CDM AWC Capabilities API call is success and returns 200OK response. ResponseString = " + responseData.ResponseStringData);
                            // isValidAPIResponse is set before parsing, so a 200 with an
                            // unparseable body still returns true while AwcCapabilities keeps its
                            // old value; a caller that needs the data must check the property as
                            // well.
                            isValidAPIResponse = true;
                            try
                            {
                                var jsonSerializerSettings = new JsonSerializerSettings
                                {
                                    StringEscapeHandling = StringEscapeHandling.EscapeNonAscii // this will escape all non-ASCII characters
                                };
                                AwcCapabilities = JsonConvert.DeserializeObject<CDMAWCCapabilities>(responseData.ResponseStringData, jsonSerializerSettings);
                            }
                            catch (Exception ex)
                            {
                                _logger.LogError($"Failed to convert response. Exception - {ex.Message}");
                            }
                        }
                        else
                        {
                            _logger.LogInfo("CDM AWC Capabilities API call is failed and response. ResponseCode - " + responseData.ResponseCode);
                        }

                        // These two are assigned for every response, success or failure, so after
                        // the call they describe this request.
                        CdmApiStatus = responseData.ResponseCode;
                        CdmApiResponse = responseData;
                        break;

                    case ResourceName.SignedPublicKey:
                        // Construct and Send HTTP command
                        request = new HttpRequest("/cdm/awc/v1/signedPublicKey", HttpRequest.MethodFilter.GET);
                        request.ConnectionTimeout = timeOut;
                        responseData = HttpGetRequest(request);
                        if (responseData == null || responseData.ResponseCode == "904")
                        {
                            _appInstanceData?.IsCommunicationLost = true;
                            _log.Debug("Get request to /cdm/awc/v1/signedPublicKey is failed. Status code - " + responseData.ResponseCode);
                            _logger.LogInfo("/cdm/awc/v1/signedPublicKey API call is failed and response. ResponseCode - " + responseData.ResponseCode);
                        }

                        if (responseData.ResponseCode == "200")
                        {
                            _logger.LogInfo($"CDM AWC SignedPublicKey API call is success and returns 200OK response. ResponseString = " + responseData.ResponseStringData);
                            isValidAPIResponse = true;
                            try
                            {
                                // Unlike the capabilities case, this parse uses default serializer
                                // settings; a failure is only logged and the true result stands.
                                AwcSignedPublicKey = JsonConvert.DeserializeObject<CDMAWCSignedPublicKey>(responseData.ResponseStringData);
                            }
                            catch (Exception ex)
                            {
                                _logger.LogError($"Failed to convert response. Exception - {ex.Message}");
                            }
                        }
                        else
                        {
                            _logger.LogInfo("CDM AWC SignedPublicKey API call is failed and response. ResponseCode - " + responseData.ResponseCode);
                        }

                        CdmApiStatus = responseData.ResponseCode;
                        CdmApiResponse = responseData;
                        break;

                    case ResourceName.PrinterDiscovery:
                        // Construct and Send HTTP command
                        request = new HttpRequest("/cdm/awc/v1/printerDiscovery", HttpRequest.MethodFilter.GET);
                        request.ConnectionTimeout = timeOut;
                        responseData = HttpGetRequest(request);
                        if (responseData == null || responseData.ResponseCode == "904")
                        {
                            _appInstanceData?.IsCommunicationLost = true;
                            _log.Debug("Get request to /cdm/awc/v1/printerDiscovery. Status code - " + responseData.ResponseCode);
                            _logger.LogInfo("/cdm/awc/v1/printerDiscovery API call is failed and response. ResponseCode - " + responseData.ResponseCode);
                        }

                        if (responseData.ResponseCode == "200")
                        {
                            _logger.LogInfo($"CDM AWC PrinterDiscovery API call is success and returns 200OK response. ResponseString = " + responseData.ResponseStringData);
                            isValidAPIResponse = true;
                            try
                            {
                                AwcPrinterDiscovery = JsonConvert.DeserializeObject<CDMAWCPrinterDiscovery>(responseData.ResponseStringData);
                            }
                            catch (Exception ex)
                            {
                                _logger.LogError($"Failed to convert response. Exception - {ex.Message}");
                            }
                        }
                        else
                        {
                            _logger.LogInfo("CDM AWC PrinterDiscovery API call is failed and response. ResponseCode - " + responseData.ResponseCode);

                        }

                        CdmApiStatus = responseData.ResponseCode;
                        CdmApiResponse = responseData;
                        break;

                    case ResourceName.State:
                        request = new HttpRequest("/cdm/awc/v1/state", HttpRequest.MethodFilter.GET);
                        request.ConnectionTimeout = timeOut;
                        responseData = HttpGetRequest(request);
                        if (responseData == null || responseData.ResponseCode == "904")
                        {
                            _appInstanceData?.IsCommunicationLost = true;
                            _log.Debug("Get request to /cdm/awc/v1/state. Status code - " + responseData.ResponseCode);
                            _logger.LogInfo("/cdm/awc/v1/state API call is failed and response. ResponseCode - " + responseData.ResponseCode);
                        }

                        if (responseData.ResponseCode == "200")
                        {
                            _logger.LogInfo($"CDM AWC State API call is success and returns 200OK response. ResponseString = " + responseData.ResponseStringData);
                            isValidAPIResponse = true;
                            try
                            {
                                AwcState = JsonConvert.DeserializeObject<CDMAWCState>(responseData.ResponseStringData);
                            }
                            catch (Exception ex)
                            {
                                _logger.LogError($"Failed to convert response. Exception - {ex.Message}");
                            }
                        }
                        else
                        {
                            _logger.LogInfo("CDM AWC State API call is failed and response. ResponseCode - " + responseData.ResponseCode);
                        }

                        CdmApiStatus = responseData.ResponseCode;
                        CdmApiResponse = responseData;
                        break;

                    #region RemoteAuthCapabilities
                    // IsDeviceSupportsCDM and GetCDMData call this case with timeout -1 and null
                    // input whenever RemoteCapabilities is still null.
                    case ResourceName.RemoteAuthCapabilities:
                        request = new HttpRequest("/cdm/remoteAuthentication/v1/capabilities", HttpRequest.MethodFilter.GET);
                        request.ConnectionTimeout = timeOut;
                        request.Password = null; // Qurey remote authentication capabilities without authentication

                        responseData = HttpGetRequest(request);
                        if (responseData == null || responseData.ResponseCode == "904")
                        {
                            _appInstanceData?.IsCommunicationLost = true;
                            _log.Debug("Get request to /cdm/remoteAuthentication/v1/capabilities is failed. Status code - " + responseData.ResponseCode);
                            _logger.LogInfo("/cdm/remoteAuthentication/v1/capabilities API call is failed and response. ResponseCode - " + responseData.ResponseCode);
                        }

                        if (responseData.ResponseCode == "200")
                        {
                            _log.Debug("Get request to /cdm/remoteAuthentication/v1/capabilities is success. Status code - " + responseData.ResponseCode);
                            _logger.LogInfo("CDM RemoteAuth Capabilities API call is success and returns 200OK response. ResponseString = " + responseData.ResponseStringData);
                            isValidAPIResponse = true;
                            try
                            {
                                // Once RemoteCapabilities is stored, the lazy fetch in
                                // IsDeviceSupportsCDM and GetCDMData stops running, and its oauth2
                                // flag decides which branches later calls take.
                                RemoteCapabilities = JsonConvert.DeserializeObject<CDMRemoteAuthenticationCapabilities>(responseData.ResponseStringData);
                            }
                            catch (Exception ex)
                            {
                                _logger.LogError($"Failed to convert response. Exception - {ex.Message}");
                            }
                        }
                        else
                        {
                            _log.Debug("Get request to /cdm/remoteAuthentication/v1/capabilities is failed.");
                            _logger.LogInfo("CDM RemoteAuth Capabilities API call is failed and response. ResponseCode - " + responseData.ResponseCode);
                        }

                        CdmApiStatus = responseData.ResponseCode;
                        CdmApiResponse = responseData;
                        break;
                    #endregion

                    #region RemoteAuthCapabilitiesConfig
                    case ResourceName.RemoteAuthConfig:
                        request = new HttpRequest("/cdm/remoteAuthentication/v1/config", HttpRequest.MethodFilter.GET);
                        request.ConnectionTimeout = timeOut;
                        responseData = HttpGetRequest(request);
                        if (responseData == null || responseData.ResponseCode == "904")
                        {
                            _appInstanceData?.IsCommunicationLost = true;
                            _log.Debug("Get request to /cdm/remoteAuthentication/v1/config is failed. Status code - " + responseData.ResponseCode);
                            _logger.LogInfo("/cdm/remoteAuthentication/v1/config API call is failed and response. ResponseCode - " + responseData.ResponseCode);
                        }

                        if (responseData.ResponseCode == "200")
                        {
                            _logger.LogInfo("CDM RemoteAuth Config API call is success and returns 200OK response. ResponseString = " + responseData.ResponseStringData);
                            isValidAPIResponse = true;
                            try
                            {
                                RemoteConfig = JsonConvert.DeserializeObject<CDMRemoteAuthenticationConfig>(responseData.ResponseStringData);
                            }
                            catch (Exception ex)
                            {
                                _logger.LogError($"Failed to convert response. Exception - {ex.Message}");
                            }
                        }
                        else
                        {
                            _logger.LogInfo("CDM RemoteAuth Config API call is failed and response. ResponseCode - " + responseData.ResponseCode);
                        }

                        CdmApiStatus = responseData.ResponseCode;
                        CdmApiResponse = responseData;
                        break;
                    #endregion

                    #region RemoteAuthPushbuttonStatus
                    case ResourceName.RemoteAuthPushbuttonStatus:
                        // input is appended, unencoded, as the session-id path segment: input
                        // "abc" gives /cdm/remoteAuthentication/v1/pushbuttons/abc, and a null
                        // input gives the path ending in a slash.
                        string pushbuttonStatusUrl = "/cdm/remoteAuthentication/v1/pushbuttons/" + input;
                        // RemoteCapabilities must already be loaded: if it is null this
                        // dereference throws, the outer catch logs it and the method returns false
                        // without sending anything.
                        if (RemoteCapabilities.oauth2Supported)
                        {
                            string clientId = "YOUR_CDM_CLIENT_ID";
                            // oauth2 devices get the client id and response_type=code as query
                            // parameters, e.g.
                            // .../pushbuttons/abc?client_id=<clientId>&response_type=code.
                            pushbuttonStatusUrl = pushbuttonStatusUrl + "?client_id=" + clientId + "&response_type=code";
                        }
                        request = new HttpRequest(pushbuttonStatusUrl, HttpRequest.MethodFilter.GET);
                        request.ConnectionTimeout = timeOut;
                        responseData = HttpGetRequest(request);
                        if (responseData == null || responseData.ResponseCode == "904")
                        {
                            _appInstanceData?.IsCommunicationLost = true;
                            _log.Debug("Get request to /cdm/remoteAuthentication/v1/pushbuttons is failed. Status code - " + responseData.ResponseCode);
                            _logger.LogInfo("/cdm/remoteAuthentication/v1/pushbuttons API call is failed and response. ResponseCode - " + responseData.ResponseCode);
                        }

                        if (responseData.ResponseCode == "200")
                        {
                            _log.Debug("CDM RemoteAuth Pushbutton API call is success and returns 200OK response");
                            _logger.LogInfo("CDM RemoteAuth Pushbutton API call is success and returns 200OK response. ResponseString = " + responseData.ResponseStringData);
                            isValidAPIResponse = true;
                            try
                            {
                                // The oauth2 flag is read again at parse time, so the body goes
                                // into RemotePushbuttonStatusdune on oauth2 devices and into
                                // RemotePushbuttonStatus otherwise; the other property is left
                                // untouched.
                                if (RemoteCapabilities.oauth2Supported)
                                {
                                    _log.Debug("GetCDMResourcses - RemoteCapabilities.ouath2Supported");
                                    RemotePushbuttonStatusdune = JsonConvert.DeserializeObject<CDMRemoteAuthenticationPushbuttonStatusdune>(responseData.ResponseStringData);
                                }
                                else
                                {
                                    _log.Debug("GetCDMResourcses - Is not RemoteCapabilities.ouath2Supported");
                                    RemotePushbuttonStatus = JsonConvert.DeserializeObject<CDMRemoteAuthenticationPushbuttonStatus>(responseData.ResponseStringData);
                                }
                            }
                            catch (Exception ex)
                            {
                                _logger.LogError($"Failed to convert response. Exception - {ex.Message}");
                            }
                        }
                        else
                        {
                            _logger.LogInfo("CDM RemoteAuth Pushbutton API call is failed and response. ResponseCode - " + responseData.ResponseCode);
                        }

                        CdmApiStatus = responseData.ResponseCode;
                        CdmApiResponse = responseData;
                        break;
                    #endregion

                    #region DeviceAdminConfig
                    case ResourceName.DeviceAdminConfig:
                        _log.Debug("Executing deviceAdminConfig");
                        try
                        {
                            // This case has its own try, so any exception here, including a
                            // failure to parse the admin config after a 200, returns false instead
                            // of the true the other cases keep after a 200.
                            request = new HttpRequest("/cdm/security/v1/deviceAdminConfig", string.Empty, HttpRequest.MethodFilter.GET);
                            request.ConnectionTimeout = timeOut;
                            responseData = HttpGetRequest(request);

                            _log.Debug("[GetCDMResources] Response code for GET request to /cdm/security/v1/deviceAdminConfig is - " + responseData.ResponseCode);
                            CdmApiStatus = responseData.ResponseCode;
                            CdmApiResponse = responseData;

                            if (responseData == null)
                            {
                                _log.Debug("[GetCDMResources] Response is NULL!! Communication might have lost");
                                _appInstanceData?.IsCommunicationLost = true;
                                isValidAPIResponse = false;
                            }
                            else if (responseData.ResponseCode == "200")
                            {
                                _log.Debug("[deviceAdminConfig] Got Response code 200");
                                isValidAPIResponse = true;
                                var jsonSerializerSettings = new JsonSerializerSettings
                                {
                                    StringEscapeHandling = StringEscapeHandling.EscapeNonAscii // this will escape all non-ASCII characters
                                };
                                DeviceAdminConfig = JsonConvert.DeserializeObject<CDMGetDeviceAdminConfig>(responseData.ResponseStringData, jsonSerializerSettings);

                                // passwordSet and configuredByUser are only logged; a caller that
                                // needs them reads DeviceAdminConfig itself.
                                if (DeviceAdminConfig.passwordSet == true)
                                {
                                    _log.Debug("[GetCDMResources] Admin Password is already set on the device");
                                }
                                if (DeviceAdminConfig.configuredByUser == true)
                                {
                                    _log.Debug("[GetCDMResources] Admin Password is configured by the User");
                                }
                            }
                            else if (responseData.ResponseCode == "904")
                            {
                                _log.Debug("[GetCDMResources] Communication lost during deviceAdminConfig check");
                                _appInstanceData?.IsCommunicationLost = true;
                                isValidAPIResponse = false;
                            }
                            else
                            {
                                _log.Debug("[GetCDMResources] ELSE!!!");
                                isValidAPIResponse = false;
                            }
                        }
                        catch (Exception ex)
                        {
                            _log.Error("[GetCDMResources] Exception occurred during Device Admin Config check - " + ex.Message);
                            isValidAPIResponse = false;
                        }
                        break; 
                    #endregion
                }
            }
            catch (HttpCommunicationException hexe)
            {
                // Exceptions outside a case's own try, such as a missing RemoteCapabilities in the
                // push-button case, are logged here and give false; CdmApiStatus then still holds
                // the status of the previous call.
                _logger.LogError($"Caught communication exception. Message - {hexe.Message}");
            }
            catch (Exception ex)
            {
                _logger.LogError($"Caught exception. Message - {ex.Message}");
            }
            return isValidAPIResponse;
        }

        /// <summary>
        /// This api provides Wi–Fi ssid and password to printer for getting connected with provided network
        /// </summary>
        /// <param name="signedPublicKey">Signed public key, validated by ValidateCertificate</param>
        /// <param name="ssid">Ssid of wireless network</param>
        /// <param name="password">Password of wireless network</param>
        /// <returns>true on success, else false</returns>
        public bool SetCDMWirelessConfiguration(string signedPublicKey, string ssid, string password, Guid uuid, string pin, int pbTimeOut, int configTimeOut, string language)
        {
            try
            {
                _logger.LogInfo("Calling CDM AWC SetCDMWirelessConfiguration");
                var configSettingsJsonContent = string.Empty;
                var wirelessSettings = string.Empty;
                // The key source depends on whether ValidateCertificate has been called on this
                // instance: if it has, the extracted public key is used and signedPublicKey is
                // ignored; if not, the signed key itself is passed with spaces stripped and an
                // extra true argument.
                if (_certificateValidationAttempted)
                {
                    _log.Debug("If certificate validation attempt");
                    _log.Debug("_publicKeyForWirelessPayload " + _publicKeyForWirelessPayload);
                    _log.Debug("ssid " + ssid);
                    _log.Debug("uuid " + uuid.ToString());
                    _log.Debug("pin set " + !string.IsNullOrEmpty(pin));
                    _log.Debug("pbTimeOut " + pbTimeOut.ToString());
                    _log.Debug("configTimeOut " + configTimeOut.ToString());
                    _log.Debug("_publicKeyForWirelessPayload" + _publicKeyForWirelessPayload);
                    _log.Debug("language " + language);
                    wirelessSettings = Utils.PrepareWirelessSettings(_publicKeyForWirelessPayload, ssid, password, uuid, pin, pbTimeOut, configTimeOut, language);
                }
                else
                {
                    // Spaces are removed from the signed key, as ValidateCertificate also does; a
                    // null signedPublicKey throws here and the method returns false through the
                    // outer catch.
                    signedPublicKey = signedPublicKey.Replace(" ", "");
                    _log.Debug("If certificate validation not attempt");
                    _log.Debug("signedPublicKey  " + signedPublicKey);
                    _log.Debug("ssid " + ssid);
                    _log.Debug("uuid " + uuid.ToString());
                    _log.Debug("pin set " + !string.IsNullOrEmpty(pin));
                    _log.Debug("pbTimeOut " + pbTimeOut.ToString());
                    _log.Debug("configTimeOut " + configTimeOut.ToString());
                    _log.Debug("_publicKeyForWirelessPayload" + _publicKeyForWirelessPayload);
                    _log.Debug("language " + language);

                    wirelessSettings = Utils.PrepareWirelessSettings(signedPublicKey, ssid, password, uuid, pin, pbTimeOut, configTimeOut, language, true);
                }

                // AwcWirelessConfig is overwritten with the outgoing payload, not with anything
                // the device returns, so after this call it holds the configuration last sent.
                AwcWirelessConfig = new CDMAWCWirelessConfiguration
                {
                    version = "1.0.0",
                    wirelessConfiguration = wirelessSettings,
                };
                // NullValueHandling.Ignore drops null members from the JSON, so a null
                // wirelessSettings would leave that field out instead of sending null.
                configSettingsJsonContent = JsonConvert.SerializeObject(AwcWirelessConfig,
                    new JsonSerializerSettings()
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    });
                _logger.LogInfo($"WirelessConfiguration final payload - {configSettingsJsonContent}");
                var request = new HttpRequest("/cdm/awc/v1/wirelessConfiguration", configSettingsJsonContent, HttpRequest.MethodFilter.PUT);

                //Initially block till you get the response from print device.
                request.ConnectionTimeout = -1;

                // Sent through the PUT wrapper, so the stored device password is attached and a
                // "904" can lead to a reconnect and a resend of the same configuration.
                var response = HttpPutRequest(request);
                CdmApiStatus = response.ResponseCode;
                CdmApiResponse = response;

                // Both 200 and 204 count as success; every other code, including the synthetic
                // "904", returns false with the status left in CdmApiStatus.
                if (response.ResponseCode.Equals("200") || response.ResponseCode.Equals("204"))
                {
                    _logger.LogInfo("CDM AWC WirelessConfiguration API call is success and got 200OK response.");
                    return true;
                }

                _logger.LogInfo("Failed to get the success response from CDM AWC WirelessConfiguartion API call. ResponseCode - " + response.ResponseCode);
                return false;
            }
            catch (Exception ex)
            {
                _logger.LogError($"Exception while calling SetWirelessConfig Api. Message- {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// This api will be used to enable push button flow on printer for remote authentication
        /// </summary>
        /// <param name="pushbuttonTimeOut">Push button timeout value in seconds</param>
        /// <param name="timeOut">http timeout</param>
        /// <returns>returns pushbutton object, else returns null</returns>
        public CDMRemoteAuthenticationPushButton SetCDMPushButton(int pushbuttonTimeOut, int timeOut)
        {
            try
            {
                _logger.LogInfo("Calling CDM RemoteAuth SetCDMPushButton API call By TimeOUt parameter");
                // The body holds the version and the push-button timeout: pushbuttonTimeOut 120,
                // for example, gives version "1.0.0" and pushbuttonTimeout 120.
                var pushButton = new CDMRemoteAuthenticationPushButtonRequestByTimeOut
                {
                    version = "1.0.0",
                    pushbuttonTimeout = pushbuttonTimeOut
                };
                var pushButtonJsonContent = JsonConvert.SerializeObject(pushButton,
                    new JsonSerializerSettings()
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    });
                _logger.LogInfo($"CDM RemoteAuth SetCDMPushButton API call final payload - {pushButtonJsonContent}");
                var request = new HttpRequest("/cdm/remoteAuthentication/v1/pushbuttons", pushButtonJsonContent, HttpRequest.MethodFilter.POST);

                //Initially block till you get the response from print device.
                request.ConnectionTimeout = -1;

                // POST through the wrapper: the stored password is attached, and a "904" can lead
                // to a reconnect and a second send of the session request.
                var response = HttpPostRequest(request);
                CdmApiStatus = response.ResponseCode;
                CdmApiResponse = response;

                // Only 201 Created counts as success here, unlike the PUT calls that accept 200 or
                // 204; any other code returns null with the status in CdmApiStatus.
                if (response.ResponseCode == "201")
                {
                    _logger.LogInfo("CDM RemoteAuth SetCDMPushButton API call is sucess and responsecode is 201 Created. ResponseStringData -  " + response.ResponseStringData);
                    try
                    {
                        // A body that fails to parse also returns null, so null alone does not
                        // tell a device refusal from a bad body; CdmApiStatus does.
                        return JsonConvert.DeserializeObject<CDMRemoteAuthenticationPushButton>(response.ResponseStringData);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError($"Exception - {ex.Message}");
                        return null;
                    }
                }

                _logger.LogInfo("CDM RemoteAuth SetCDMPushButton API call failed. ResponseCode - " + response.ResponseCode);
                return null;
            }
            catch (Exception ex)
            {
                _logger.LogError($"Exception while calling SetCDMPushButton by timeout Api. Message- {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// This api will be used to enable push button flow on printer for remote authentication
        /// </summary>
        /// <param name="pushbuttonSessionId"></param>
        /// <param name="timeOut">http timeout</param>
        /// <returns>returns pushbutton object, else returns null</returns>
        public CDMRemoteAuthenticationPushButton SetCDMPushButton(string pushbuttonSessionId, int timeOut)
        {
            try
            {
                _logger.LogInfo("Calling CDM RemoteAuth SetCDMPushButton API call By pushbuttonSessionId parameter");
                // Same POST as the timeout overload, but the body names an existing push-button
                // session by its id instead of giving a timeout.
                var pushButton = new CDMRemoteAuthenticationPushButtonRequestBySessionId
                {
                    version = "1.0.0",
                    pushbuttonSessionId = pushbuttonSessionId
                };
                var pushButtonJsonContent = JsonConvert.SerializeObject(pushButton,
                    new JsonSerializerSettings()
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    });
                _logger.LogInfo($"CDM RemoteAuth SetCDMPushButton API call final payload - {pushButtonJsonContent}");
                var request = new HttpRequest("/cdm/remoteAuthentication/v1/pushbuttons", pushButtonJsonContent, HttpRequest.MethodFilter.POST);

                //Initially block till you get the response from print device.
                request.ConnectionTimeout = -1;

                var response = HttpPostRequest(request);
                CdmApiStatus = response.ResponseCode;
                CdmApiResponse = response;

                if (response.ResponseCode == "201")
                {
                    _logger.LogInfo("CDM RemoteAuth SetCDMPushButton API call is sucess and responsecode is 201 Created. ResponseStringData -  " + response.ResponseStringData);
                    try
                    {
                        return JsonConvert.DeserializeObject<CDMRemoteAuthenticationPushButton>(response.ResponseStringData);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError($"Exception - {ex.Message}");
                        return null;
                    }
                }

                _logger.LogInfo("CDM RemoteAuth SetCDMPushButton API call failed. ResponseCode - " + response.ResponseCode);
                return null;
            }
            catch (Exception ex)
            {
                _logger.LogError($"Exception while calling SetCDMPushButton by session id Api. Message- {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// This api used to get token either using remote pin or device pin
        /// </summary>
        /// <param name="grantType">grant type</param>
        /// <param name="code">Authorization code when request with remote pin, device pin when requested with device pin</param>
        /// <param name="timeOut">http timeout</param>
        /// <returns>returns token object, else null</returns>
        public CDMTokenResponse SetCDMToken(CDMGrantType grantType, string code, int timeOut)
        {
            try
            {
                _logger.LogInfo("Calling CDM RemoteAuth SetCDMToken API call");
                // The grant type goes into the body as the enum member's name through ToString, so
                // renaming a CDMGrantType member changes what the device receives.
                var tokenRequest = new CDMTokenRequest
                {
                    version = "1.0.0",
                    grantType = grantType.ToString(),
                    code = code
                };

                var tokenJsonContent = JsonConvert.SerializeObject(tokenRequest,
                    new JsonSerializerSettings()
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    });
                _logger.LogInfo($"CDM RemoteAuth SetCDMToken API call final payload prepared for grant type - {grantType}");
                var request = new HttpRequest("/cdm/remoteAuthentication/v1/tokens", tokenJsonContent, HttpRequest.MethodFilter.POST);

                //Initially block till you get the response from print device.
                request.ConnectionTimeout = -1;

                var response = HttpPostRequest(request);
                CdmApiStatus = response.ResponseCode;
                CdmApiResponse = response;

                // Success is 201 Created; a 201 with an unparseable body returns null after
                // logging, the same result as a failed call.
                if (response.ResponseCode == "201")
                {
                    _logger.LogInfo("CDM RemoteAuth SetCDMToken API call is sucess and responsecode is 201 Created.");
                    CDMTokenResponse token = null;
                    try
                    {
                        token = JsonConvert.DeserializeObject<CDMTokenResponse>(response.ResponseStringData);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError($"Exception - {ex.Message}");
                    }
                    return token;
                }

                _logger.LogInfo("CDM RemoteAuth SetCDMToken API call failed. ResponseCode - " + response.ResponseCode);
                return null;
            }
            catch (Exception ex)
            {
                _logger.LogError($"Exception while calling SetCDMToken. Message- {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Token request to /cdm/oauth2/v1/token: an authorization-code grant sends the code with a
        /// client id, any other grant sends the default user name with code as the password, and
        /// both expect 200 OK rather than the 201 that SetCDMToken expects.
        /// </summary>
        public CDMTokenResponsedune SetCDMTokensdune(CDMGrantType grantType, string code, int timeOut)
        {
            CDMTokenResponsedune tokenResponse = null;
            try
            {
                var tokenJsonContent = string.Empty;
                // The branch compares the enum member's name with "authorization_code", so it
                // depends on a CDMGrantType member spelled exactly that way; every other member
                // falls through to the pin grant.
                if (grantType.ToString() == "authorization_code")
                {
                    var tokenRequest = new CDMTokenRequestsDune
                    {
                        grant_type = grantType.ToString(),
                        client_id = "YOUR_CDM_CLIENT_ID",
                        code = code
                    };

                    tokenJsonContent = JsonConvert.SerializeObject(tokenRequest,
                        new JsonSerializerSettings()
                        {
                            NullValueHandling = NullValueHandling.Ignore
                        });

                    var request = new HttpRequest("/cdm/oauth2/v1/token", tokenJsonContent, HttpRequest.MethodFilter.POST);
                    request.AddHeader("HOST", "10.0.0.10");
                    request.AddHeader("CONTENT-TYPE", "application/json");
                    request.AddHeader("CONTENT-LENGTH", tokenJsonContent.Length.ToString());
                    request.ConnectionTimeout = -1;
                    var response = HttpPostRequest(request);
                    CdmApiStatus = response.ResponseCode;
                    CdmApiResponse = response;

                    // A 200 whose body fails to parse still returns null, because tokenResponse
                    // keeps its initial value.
                    if (response.ResponseCode == "200")
                    {
                        _logger.LogInfo("CDM RemoteAuth SetCDMToken API call is sucess and responsecode is 200OK.");
                        try
                        {
                            tokenResponse = JsonConvert.DeserializeObject<CDMTokenResponsedune>(response.ResponseStringData);
                        }
                        catch (Exception ex)
                        {
                            _logger.LogError($"Exception - {ex.Message}");
                        }
                        return tokenResponse;
                    }
                    else
                    {
                        _logger.LogInfo("CDM RemoteAuth SetCDMToken API call failed. ResponseCode - " + response.ResponseCode);
                        return null;
                    }
                }
                else //request using devicepin
                {
                    // Pin branch: the device pin is sent as the password, next to the fixed
                    // default user name.
                    var tokenRequest = new CDMTokenRequestsDunePin
                    {
                        grant_type = grantType.ToString(),
                        username = GetDefaultUserName(),
                        password = code,  //Device pin requested
                    };

                    tokenJsonContent = JsonConvert.SerializeObject(tokenRequest,
                        new JsonSerializerSettings()
                        {
                            NullValueHandling = NullValueHandling.Ignore
                        });

                    var request = new HttpRequest("/cdm/oauth2/v1/token", tokenJsonContent, HttpRequest.MethodFilter.POST);
                    request.AddHeader("HOST", "10.0.0.10");
                    request.AddHeader("CONTENT-TYPE", "application/json");
                    request.AddHeader("CONTENT-LENGTH", tokenJsonContent.Length.ToString());
                    request.ConnectionTimeout = -1;
                    var response = HttpPostRequest(request);
                    CdmApiStatus = response.ResponseCode;
                    CdmApiResponse = response;

                    if (response.ResponseCode == "200")
                    {
                        _logger.LogInfo("CDM RemoteAuth SetCDMToken API call is sucess and responsecode is 200OK.");
                        try
                        {
                            tokenResponse = JsonConvert.DeserializeObject<CDMTokenResponsedune>(response.ResponseStringData);
                        }
                        catch (Exception ex)
                        {
                            _logger.LogError($"Exception - {ex.Message}");
                        }
                        return tokenResponse;
                    }
                    else
                    {
                        _logger.LogInfo("CDM RemoteAuth SetCDMToken API call failed. ResponseCode - " + response.ResponseCode);
                        return null;
                    }
                }

            }
            catch (Exception ex)
            {
                _logger.LogError($"Exception while calling SetCDMToken. Message- {ex.Message}");
                return null;
            }
        }


        /// <summary>
        /// This api will update remote authentication configuration like enable/disable push button flow.
        /// </summary>
        /// <param name="pushbuttonEnabled"></param>
        /// <param name="pin"></param>
        /// <param name="timeOut">http timeout</param>
        /// <returns>returns true/false</returns>
        public bool SetCDMRemoteAuthenticationConfig(bool pushbuttonEnabled, string pin, int timeOut)
        {
            try
            {
                _logger.LogInfo("Calling CDM RemoteAuth SetCDMRemoteAuthenticationConfig API call");
                // The pin becomes the stored DevicePassword before the request, so the PUT wrapper
                // attaches it; it stays stored afterwards and goes with later requests that carry
                // no credential of their own.
                DevicePassword = pin;
                var remoteAuthConfigSettings = new CDMremoteAuthenticationConfigRequest
                {
                    pushbuttonEnabled = pushbuttonEnabled == true ? "true" : "false",
                    version = "1.0.0"
                };
                var remoteauthConfigSettingsJsonContent = JsonConvert.SerializeObject(remoteAuthConfigSettings,
                    new JsonSerializerSettings()
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    });
                _logger.LogInfo($"CDM RemoteAuth SetCDMRemoteAuthenticationConfig API call final payload - {remoteauthConfigSettingsJsonContent}");
                var request = new HttpRequest("/cdm/remoteAuthentication/v1/config", remoteauthConfigSettingsJsonContent, HttpRequest.MethodFilter.PUT);

                //Initially block till you get the response from print device.
                request.ConnectionTimeout = -1;

                var response = HttpPutRequest(request);
                CdmApiStatus = response.ResponseCode;
                CdmApiResponse = response;

                // 200 or 204 means the configuration was accepted; anything else, including a
                // reconnect failure reported as "904", returns false.
                if (response.ResponseCode.Equals("200") || response.ResponseCode.Equals("204"))
                {
                    _logger.LogInfo("CDM RemoteAuth SetCDMRemoteAuthenticationConfig API call is sucess and responsecode is 200OK. ResponseStringData -  " + response.ResponseStringData);
                    return true;
                }

                _logger.LogInfo("CDM RemoteAuth SetCDMRemoteAuthenticationConfig API call failed. ResponseCode - " + response.ResponseCode);
                return false;
            }
            catch (Exception ex)
            {
                _logger.LogError($"Exception while calling SetCDMRemoteAuthenticationConfig Api. Message- {ex.Message}");
                return false;
            }
        }

        public bool DeleteCDMToken(bool singleToken, string pin, int timeOut)
        {
            try
            {
                _logger.LogInfo("Calling CDM RemoteAuth DeleteCDMToken API call");
                // As in SetCDMRemoteAuthenticationConfig, the pin is stored as DevicePassword
                // first and stays stored after the call.
                DevicePassword = pin;
                // singleToken selects the path ending in /tokens/0; otherwise the request targets
                // the whole tokens collection.
                var request = new HttpRequest(singleToken ? "/cdm/remoteAuthentication/v1/tokens/0" : "/cdm/remoteAuthentication/v1/tokens", HttpRequest.MethodFilter.DELETE);

                //Initially block till you get the response from print device.
                request.ConnectionTimeout = -1;

                var response = HttpDeleteRequest(request);
                CdmApiStatus = response.ResponseCode;
                CdmApiResponse = response;

                // Only 200 counts as success here; a 204 reply returns false.
                if (response.ResponseCode.Equals("200"))
                {
                    _logger.LogInfo("CDM RemoteAuth DeleteCDMToken API call is sucess and responsecode is 200OK. ResponseStringData -  " + response.ResponseStringData);
                    return true;
                }

                _logger.LogInfo("CDM RemoteAuth DeleteCDMToken API call failed. ResponseCode - " + response.ResponseCode);
                return false;
            }
            catch (Exception ex)
            {
                _logger.LogError($"Exception while calling DeleteCDMToken Api. Message- {ex.Message}");
                return false;
            }
        }


        /// <summary>
        /// Validates the certificates and extracts the public key for the wireless payload
        /// </summary>
        /// <param name="signedPublicKey">Base64 encoded string signed by certificate to verify the authenticity of the printer</param>
        /// <returns>true if the certificate is valid, false if any validations fail</returns>
        public bool ValidateCertificate(string signedPublicKey)
        {
            try
            {
                var isValid = true;
                // The flag is raised before anything can fail, so even a call that throws below
                // switches SetCDMWirelessConfiguration to _publicKeyForWirelessPayload, which may
                // then still hold its previous value.
                _certificateValidationAttempted = true;
                _logger.LogInfo("Calling CDM AWC Validate certificate");

                // Spaces are stripped from the token before parsing; a null argument throws here
                // and the method returns false.
                signedPublicKey = signedPublicKey.Replace(" ", "");

                // The root-certificate register is a singleton: clearing it and adding the two
                // printer root certificates replaces whatever roots were registered in it before.
                HpDeviceRootCertRegister.Singleton.ClearCerts();
                var newCDMRootCerts = new string[]
                {
                    CommonConventions.PRINTER_ROOT_CERT,
                    CommonConventions.PRINTER_ROOT_CERT2
                };
                HpDeviceRootCertRegister.Singleton.AddCerts(newCDMRootCerts);

                #region JWT token parsing

                CryptoGraphicUtils cryptoGraphicUtils = new CryptoGraphicUtils();
                // The first extraction asks for the public_key claim with the third argument true;
                // its result is stored at once, so a successful extraction is ready for the
                // wireless payload.
                var publicKeyStringForPayload = cryptoGraphicUtils.GetClaimFromJwt(signedPublicKey, "public_key", true, false);
                _publicKeyForWirelessPayload = publicKeyStringForPayload;

                // Only the ValidationFailed status triggers the fallback: the claim is extracted
                // again with that argument false, the key is still stored for the payload, and the
                // method reports false. A null claim with any other status leaves the result true
                // and the stored key null.
                if (publicKeyStringForPayload == null && cryptoGraphicUtils.CryptoError == CryptoStatus.ValidationFailed)
                {
                    isValid = false;
                    publicKeyStringForPayload = cryptoGraphicUtils.GetClaimFromJwt(signedPublicKey, "public_key", false, false);
                    _publicKeyForWirelessPayload = publicKeyStringForPayload;
                }
                #endregion
                return isValid;
            }
            catch (Exception ex)
            {
                _logger.LogError($"Exception while calling Validate certificate Api. Message- {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Returns the response data for the given url/resource name
        /// </summary>
        /// <param name="url"></param>
        /// <returns>the response data, or an empty string if the call failed</returns>
        public string GetCDMData(string url)
        {
            string responseCdmData = string.Empty;
            try
            {
                var request = new HttpRequest(url, string.Empty, HttpRequest.MethodFilter.GET);
                // Loads RemoteCapabilities first when it is missing, like IsDeviceSupportsCDM;
                // that fetch records its own status, which the request below then overwrites.
                if (RemoteCapabilities == null)
                    GetCDMResources(ResourceName.RemoteAuthCapabilities, -1, null);

                var response = HttpGetRequest(request);
                CdmApiStatus = response.ResponseCode;
                CdmApiResponse = response;
                // Returns the raw body only on 200; any other code, or an exception, yields an
                // empty string, so a 200 with an empty body looks the same as a failure except
                // through CdmApiStatus.
                if (response.ResponseCode == "200")
                {
                    string responseSuccessMessage = string.Format("{0} API call is success and returns 200OK response. ResponseString = {1}", url, response.ResponseStringData);
                    _logger.LogInfo(responseSuccessMessage);
                    responseCdmData = response.ResponseStringData;
                }
                else
                {
                    string responseFailureMessage = string.Format("{0} API call is failed and returns response code as {1}", url, response.ResponseCode);
                    _logger.LogInfo(responseFailureMessage);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("Exception while calling GetCDMData Api. Message- " + ex.Message);
            }

            return responseCdmData;
        }

        public bool CDMSetAdminPasswordOnPrinter(string adminPassword)
        {
            try
            {
                var adminConfigUrl = "/cdm/security/v1/deviceAdminConfig";

                // The proposed admin password goes in a credentials object under version "1.0.0";
                // it is separate from DevicePassword, which the PUT wrapper still attaches to the
                // request if it has no password.
                var deviceAdminConfigJsonContent = JsonConvert.SerializeObject(new CDMDeviceAdminConfigSet()
                {
                    version = "1.0.0",
                    credentials = new CDMDeviceAdminConfigSet.Credentials()
                    {
                        proposedPassword = adminPassword
                    }
                },
                new JsonSerializerSettings()
                {
                    NullValueHandling = NullValueHandling.Ignore,
                });
                _log.Debug("Payload for SetAdminConfig is prepared");
                var request = new HttpRequest(adminConfigUrl, deviceAdminConfigJsonContent, HttpRequest.MethodFilter.PUT);
                request.ConnectionTimeout = -1;

                HttpResponse response = HttpPutRequest(request);

                _log.Debug("[SetAdminPasswordOnPrinter] ResponseCode is - " + response.ResponseCode);
                CdmApiStatus = response.ResponseCode;
                CdmApiResponse = response;

                // 200 or 204 means success; outcomes here go only to the NLog logger, not to the
                // injected logger.
                if (response.ResponseCode.Equals("200") || response.ResponseCode.Equals("204"))
                {
                    _log.Debug("[SetAdminPasswordOnPrinter] SUCCESS!!");
                    return true;
                }

                _log.Debug("[SetAdminPasswordOnPrinter] FAILED!!");
                return false;
            }
            catch (Exception ex)
            {
                _log.Debug("Exception occurred during CDMSetAdminPasswordOnPrinter - " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// NLog logger for this device
        /// </summary>
        private static readonly NLog.Logger _log = NLog.LogManager.GetLogger("SoldeTra.CydeNor");
    }
}
