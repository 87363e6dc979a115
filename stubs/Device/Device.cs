// Stand-in for the types of the maker's device assemblies (Com.HP.App.Device, its DeviceSearch
// namespace, and HP.AppData) that the library names. They are handed in by the library's caller or
// only named by it, so they carry no members beyond those the library uses.
namespace Com.HP.App.Device
{
    /// <summary>
    /// A device that the library talks to.
    /// </summary>
    public interface IHpCommunicationDevice
    {
    }

    /// <summary>
    /// The data model a device speaks.
    /// </summary>
    public enum DeviceDataModelType
    {
    }

    /// <summary>
    /// The state of a device.
    /// </summary>
    public enum DeviceState
    {
    }

    /// <summary>
    /// Holds the settings interface of a device.
    /// </summary>
    public static class DeviceSettings
    {
        /// <summary>
        /// A set of device settings.
        /// </summary>
        public interface IDeviceSettings
        {
        }
    }
}

namespace Com.HP.App.Device.DeviceSearch
{
    /// <summary>
    /// The caller's list of devices found.
    /// </summary>
    public interface IDeviceList
    {
    }
}

namespace HP.AppData
{
    /// <summary>
    /// The caller's application state.
    /// </summary>
    public interface IAppInstanceData
    {
        /// <summary>
        /// Set when the device could not be reached.
        /// </summary>
        bool IsCommunicationLost { get; set; }
    }
}
