using System;
using System.Text;
using PRIRONOR.Spectra.DdkWrapper;

namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    /// <summary>
    /// Contains information regarding a USB device.
    /// </summary>
    public class UsbDeviceInfo
    {
        /// <summary>
        /// Private constructor. 
        /// </summary>
        private UsbDeviceInfo()
        {
        }
        
        /// <summary>
        /// Initializes an instance of the <see cref="UsbDeviceInfo"/> class.
        /// </summary>
        /// <param name="friendlyName">The friendly name of the device.</param>
        /// <param name="vendorId">The vendor id of the device.</param>
        /// <param name="productId">The product id of the device.</param>
        /// <param name="serialNumber">The serial number of the device.</param>
        private UsbDeviceInfo(string friendlyName, int vendorId, int productId, string serialNumber)
        {
            // The device name passed to ReadInfo is stored as the friendly name.
            this._friendlyName = friendlyName;
            this._vendorId = vendorId;
            this._productId = productId;
            // In ReadInfo this receives the text the native call wrote into the name buffer.
            this._serialNumber = serialNumber;
        }
        
        /// <summary>
        /// Gets the friendly name for the device.
        /// </summary>
        public string FriendlyName
        {
            get { return this._friendlyName; }
        }
        
        /// <summary>
        /// Gets the vendor id for the device.
        /// </summary>
        public int VendorId
        {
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
            get { return this._serialNumber; }
        }
        
        /// <summary>
        /// Attempts to read information for the specified device.
        /// </summary>
        /// <returns>The device information, or <c>null</c> if it could not be read.</returns>
        public static UsbDeviceInfo ReadInfo(string deviceName)
        {
            return ReadInfo(deviceName, false);
        }

        /// <summary>
        /// Attempts to read information for the specified device.
        /// </summary>
        public static UsbDeviceInfo ReadInfo(string deviceName, bool throwOnError)
        {
            // A null name throws even when throwOnError is false. Only a failed native read is
            // turned into a null result.
            if (deviceName == null)
                throw new ArgumentNullException("deviceName");

            StringBuilder name = new StringBuilder();
            
            // Capacity can end up larger than 256, so nameLength below is read back from Capacity
            // rather than assumed.
            name.EnsureCapacity(256);

            int vid, pid;
            // This passes the buffer size to the native call as a ref value, so the call can see
            // how much room the buffer has.
            int nameLength = name.Capacity;

            bool result = NativeMethods.OssUsbGetDeviceInfo(deviceName, out vid, out pid, name, ref nameLength);

            if (!result)
            {
                // With throwOnError false a failed read returns null, and callers must handle that
                // instead of an exception.
                if (throwOnError)
                    ExceptionTranslator.ThrowFromLastWin32Error();
                else
                    return null;
            }

            // vid and pid hold whatever the native call wrote, and the name buffer's text becomes
            // SerialNumber.
            return new UsbDeviceInfo(deviceName, vid, pid, name.ToString());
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
