using System;

namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    /// <summary>
    /// Contains event information regarding a device change notification.
    /// </summary>
    public class DeviceChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes an instance of the <see cref="DeviceChangedEventArgs"/> class.
        /// </summary>
        /// <param name="deviceName">The device interface name.</param>
        /// <param name="deviceClass">The device class.</param>
        /// <param name="deviceAttached">A value indicating if the device is attached.</param>
        public DeviceChangedEventArgs(string deviceName, Guid deviceClass, bool deviceAttached)
        {
            this._name = deviceName;
            this._deviceClass = deviceClass;
            this._attached = deviceAttached;
        }

        /// <summary>
        /// Gets the device interface name.
        /// </summary>
        public string Name
        {
            get { return this._name; }
        }

        /// <summary>
        /// Gets the device class.
        /// </summary>
        public Guid DeviceClass
        {
            get { return this._deviceClass; }
        }

        /// <summary>
        /// Gets a value indicating if the device is attached (<c>true</c>) or detached (<c>false</c>).
        /// </summary>
        public bool Attached
        {
            get { return this._attached; }
        }

        /// <summary>
        /// Gets a value indicating if the device belongs to the specified device class.
        /// </summary>
        /// <param name="deviceClass">The device class to compare with.</param>
        public bool IsDeviceClass(Guid deviceClass)
        {
            return this._deviceClass == deviceClass;
        }

        /// <summary>
        /// The device interface name.
        /// </summary>
        private readonly string _name;

        /// <summary>
        /// The device class.
        /// </summary>
        private readonly Guid _deviceClass;

        /// <summary>
        /// A value indicating if the device is attached.
        /// </summary>
        private readonly bool _attached;
    }
}
