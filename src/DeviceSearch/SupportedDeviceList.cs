using System.Xml.Serialization;

namespace SoldeTra.DeviceSearch
{
    /// <summary>
    /// The kinds of device interface that a supported device list names.
    /// </summary>
    public enum DeviceType
    {
        LEDM,
        CUSTOMXML,
        WSTRUST,
        CDM
    }

    /// <summary>
    /// The supported device list that UsbDeviceSearch reads from SupportedDeviceList.xml.
    /// </summary>
    public class SupportedDeviceList
    {
        /// <summary>
        /// One group for each kind of device interface.
        /// </summary>
        [XmlElement("DeviceGroup")]
        public DeviceGroup[] DeviceGroup { get; set; } = new DeviceGroup[0];
    }

    /// <summary>
    /// The device class that serves one kind of device interface.
    /// </summary>
    public class DeviceGroup
    {
        /// <summary>
        /// The kind of device interface.
        /// </summary>
        [XmlAttribute]
        public DeviceType type { get; set; }

        /// <summary>
        /// The device class for it.
        /// </summary>
        public DeviceObject DeviceObject { get; set; }
    }

    /// <summary>
    /// Names a device class.
    /// </summary>
    public class DeviceObject
    {
        /// <summary>
        /// The device class's full name.
        /// </summary>
        [XmlAttribute]
        public string @class { get; set; }
    }
}
