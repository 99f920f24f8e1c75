using System;

namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    /// <summary>
    /// Contains event information regarding a USB device change notification.
    /// </summary>
    public class UsbDeviceChangedEventArgs : DeviceChangedEventArgs
    {
        /// <summary>
        /// Initializes an instance of the <see cref="UsbDeviceChangedEventArgs"/> class.
        /// </summary>
        /// <param name="deviceName">The device interface name.</param>
        /// <param name="deviceClass">The USB device class.</param>
        /// <param name="deviceAttached">A value indicating if the device is attached.</param>
        public UsbDeviceChangedEventArgs(string deviceName, Guid deviceClass, bool deviceAttached)
            : base(deviceName, deviceClass, deviceAttached)
        {
        }
        
        /// <summary>
        /// Initializes an instance of the <see cref="UsbDeviceChangedEventArgs"/> class.
        /// </summary>
        /// <param name="deviceName">The name of the device queried by the system notification.</param>
        /// <param name="friendlyName">The friendly name of the device.</param>
        /// <param name="deviceClass">The device class object identifier.</param>
        /// <param name="deviceAttached">A value indicating if the device is attached.</param>
        /// <param name="vendorId">The vendor id of the device.</param>
        /// <param name="productId">The product id of the device.</param>
        /// <param name="serialNumber">The serial number of the device.</param>
        public UsbDeviceChangedEventArgs(string deviceName, string friendlyName,
            Guid deviceClass, bool deviceAttached, int vendorId, int productId, string serialNumber)
            : base(deviceName, deviceClass, deviceAttached)
        {
            // The shorter constructor leaves these as null and 0. That constructor is used when
            // details were not read, so consumers must allow for null strings and zero ids.
            this._friendlyName = friendlyName;
            this._vendorId = vendorId;
            this._productId = productId;
            this._serialNumber = serialNumber;
        }
        
        /// <summary>
        /// Gets the friendly name for the device.
        /// </summary>
        public string FriendlyName
        {
            // Returns null when the event came from the constructor without device details, e.g.
            // on detach or a failed info read.
            get { return this._friendlyName; }
        }
        
        /// <summary>
        /// Gets the vendor id for the device.
        /// </summary>
        public int VendorId
        {
            // Zero here can mean the id was not read, not only that the device reported zero.
            get { return this._vendorId; }
        }
        
        /// <summary>
        /// Gets the product id for the device.
        /// </summary>
        public int ProductId
        {
            get { return this._productId; }
        }
        
        /// <summary>
        /// Gets the serial number for the device.
        /// </summary>
        public string SerialNumber
        {
            // Like the other detail properties, this is null unless the detailed constructor was
            // used.
            get { return this._serialNumber; }
        }
        
        /// <summary>
        /// The friendly name of the device.
        /// </summary>
        private readonly string _friendlyName;
        
        /// <summary>
        /// The vendor id of the device.
        /// </summary>
        private readonly int _vendorId;
        
        /// <summary>
        /// The product id of the device.
        /// </summary>
        private readonly int _productId;
        
        /// <summary>
        /// The serial number of the device.
        /// </summary>
        private readonly string _serialNumber;
    }
}
