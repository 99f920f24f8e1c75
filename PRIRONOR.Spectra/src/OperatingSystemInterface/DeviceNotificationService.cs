using System;
using System.Diagnostics.CodeAnalysis;

namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    /// <summary>
    /// Concrete implementation of the <see cref="IDeviceNotificationService"/> interface.
    /// </summary>
    /// <remarks>
    /// Since there are multiple platform stacks that register their own notification
    /// relay interfaces, we will need to provide our own notification relay interface for
    /// functional parity.  OnDeviceNotification will be called to process notifications
    /// from the OS and inform the registered client.
    /// </remarks>
    internal class DeviceNotificationService : IDeviceNotificationService, IDisposable
    {
        /// <summary>
        /// Initializes an instance of the <see cref="DeviceNotificationService"/> class.
        /// </summary>
        public DeviceNotificationService()
        {
        }
        
        /// <summary>
        /// Finalizes an instance of the <see cref="DeviceNotificationService"/>.
        /// </summary>
        ~DeviceNotificationService()
        {
            // Since no unmanaged resources are held here, just call Dispose(false).
            this.Dispose(false);
        }

        /// <summary>
        /// Starts listening for device notifications on the specified system device class.
        /// </summary>
        /// <param name="reportExistingDevices"><c>true</c> if you want to receive notifications about devices in the system prior to when this object was initialized; otherwise <c>false</c>.</param>
        public void StartListener(bool reportExistingDevices)
        {
            // A second call while a monitor exists does nothing, so handlers are never attached
            // twice.
            if (this._deviceMonitor != null)
                return;
            
            // Start listener for these device interface class guids.
            this._deviceMonitor = new DeviceMonitor();
            // Handlers are attached before any Start call, so notifications raised while starting,
            // such as existing devices being reported, already have a receiver.
            this._deviceMonitor.DeviceChanged += this.OnDeviceNotification;
            this._deviceMonitor.NetworkAdapterChanged += this.OnNetworkAdapterChanged;
            this._deviceMonitor.Start(DeviceClass.UsbPnpDevice, reportExistingDevices);
            this._deviceMonitor.Start(DeviceClass.Ftdi, reportExistingDevices);
            // The serial cable is debounced by 400 ms on attach and on detach.
            this._deviceMonitor.Start(DeviceClass.UsbFunctionSerialCable, reportExistingDevices, 400, 400);
            // Network status is monitored through the same monitor, so StopListener ends it along
            // with the device classes.
            this._deviceMonitor.StartNetworkStatus(reportExistingDevices);
        }
        
        /// <summary>
        /// Stops generation of device notifications by this object.
        /// </summary>
        public void StopListener()
        {
            if (this._deviceMonitor != null)
            {
                // Monitoring stops before handlers are detached and the monitor is disposed, so no
                // notification arrives at a half-torn-down service.
                this._deviceMonitor.StopAll();
                this._deviceMonitor.DeviceChanged -= this.OnDeviceNotification;
                this._deviceMonitor.NetworkAdapterChanged -= this.OnNetworkAdapterChanged;
                this._deviceMonitor.Dispose();
                // Clearing the field lets a later StartListener build a fresh monitor.
                this._deviceMonitor = null;
            }
        }
        
        /// <summary>
        /// Releases all resources held by the object.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly", MessageId = "System.GC.SuppressFinalize(System.Object)", Justification = "This method is the target of the CA1816 message.")]
        public void Dispose()
        {
            // Dispose managed and unmanaged resources, suppress the finalization from being called,
            // as all resources will be disposed.
            this.Dispose(true);
            // The finalizer is not needed after an explicit Dispose because Dispose(false)
            // releases nothing.
            GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Occurs when a device connected/disconnected event occurs.
        /// </summary>
        public event EventHandler<UsbDeviceChangedEventArgs> UsbDeviceChanged;

        /// <summary>
        /// Occurs when a USB function device connected/disconnected event occurs.
        /// </summary>
        public event EventHandler<DeviceChangedEventArgs> UsbFunctionDeviceChanged;

        /// <summary>
        /// Occurs when a network adapter status change occurs.
        /// </summary>
        public event EventHandler<NetworkAdapterChangedEventArgs> NetworkAdapterChanged;

        /// <summary>
        /// Processes device notifications from the OS and informs the system notification manager.
        /// </summary>
        /// <param name="sender">The object raising the event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnDeviceNotification(object sender, DeviceChangedEventArgs e)
        {
            // Both the plain USB class and the Ftdi class are reported through UsbDeviceChanged.
            if (e.IsDeviceClass(DeviceClass.UsbPnpDevice) || e.IsDeviceClass(DeviceClass.Ftdi))
            {
                // If we're notifying on USB device activity, query for device information.
                UsbDeviceChangedEventArgs args;
                if (e.Attached)
                {
                    // The device is queried only while attached. ReadInfo is called without
                    // throwing, so a failed read gives null instead of an exception in the
                    // notification path.
                    UsbDeviceInfo info = UsbDeviceInfo.ReadInfo(e.Name);

                    if (info != null)
                    {
                        args = new UsbDeviceChangedEventArgs(e.Name, info.FriendlyName, e.DeviceClass, e.Attached, info.VendorId, info.ProductId, info.SerialNumber);
                    }
                    else
                    {
                        // When the details cannot be read, the event is still raised, but without
                        // friendly name, ids or serial.
                        args = new UsbDeviceChangedEventArgs(e.Name, e.DeviceClass, e.Attached);
                    }
                }
                else
                {
                    // If the device is detached, we don't need info... device name required.
                    args = new UsbDeviceChangedEventArgs(e.Name, e.DeviceClass, e.Attached);
                }

                this.RaiseUsbDeviceChanged(args);
            }
            else if (e.IsDeviceClass(DeviceClass.UsbFunctionSerialCable))
            {
                // The serial cable class is re-raised as a plain DeviceChangedEventArgs under
                // UsbFunctionDeviceChanged. Device classes not matched above raise nothing.
                this.RaiseUsbFunctionSerialCableChanged(new DeviceChangedEventArgs(e.Name, e.DeviceClass, e.Attached));
            }
        }
        
        /// <summary>
        /// Processes network adapter notifications from the OS and informs the system notification manager.
        /// </summary>
        /// <param name="sender">The object raising the event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnNetworkAdapterChanged(object sender, NetworkAdapterChangedEventArgs e)
        {
            // The monitor's event arguments are forwarded as the same object, and this service
            // becomes the sender.
            this.RaiseNetworkAdapterChanged(e);
        }

        /// <summary>
        /// Raises the <see cref="UsbDeviceChanged"/> event.
        /// </summary>
        /// <param name="args">Event arguments.</param>
        private void RaiseUsbDeviceChanged(UsbDeviceChangedEventArgs args)
        {
            if (this.UsbDeviceChanged != null)
            {
                this.UsbDeviceChanged(this, args);
            }
        }

        /// <summary>
        /// Raises the <see cref="UsbFunctionDeviceChanged"/> event.
        /// </summary>
        /// <param name="args">Event arguments.</param>
        private void RaiseUsbFunctionSerialCableChanged(DeviceChangedEventArgs args)
        {
            if (this.UsbFunctionDeviceChanged != null)
            {
                this.UsbFunctionDeviceChanged(this, args);
            }
        }

        /// <summary>
        /// Raises the <see cref="NetworkAdapterChanged"/> event.
        /// </summary>
        /// <param name="args">Event arguments.</param>
        private void RaiseNetworkAdapterChanged(NetworkAdapterChangedEventArgs args)
        {
            if (this.NetworkAdapterChanged != null)
            {
                this.NetworkAdapterChanged(this, args);
            }
        }
        
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        private void Dispose(bool disposing)
        {
            // The monitor is touched only when disposing. During finalization other managed
            // objects may already be finalized.
            if (disposing && this._deviceMonitor != null)
            {
                // Unlike StopListener, this path disposes the monitor without calling StopAll or
                // detaching the handlers first.
                this._deviceMonitor.Dispose();    
                this._deviceMonitor = null; 
            }
        }    
        
        /// <summary>
        /// The underlying device monitor.
        /// </summary>
        private DeviceMonitor _deviceMonitor;
    }
}
