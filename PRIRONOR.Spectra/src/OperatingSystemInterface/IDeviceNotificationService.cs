/*
 * Device-change notification source with three events, one each for USB devices, USB function
 * devices and network adapters; StartListener and StopListener begin and end listening, and
 * subscribers attach to the events.
 */
using System;

namespace PRIRONOR.Spectra.OperatingSystemInterface {

    public interface IDeviceNotificationService {

        #region Methods (2) 

        void StartListener(bool reportExistingDevices);

        void StopListener();

        #endregion Methods 

        #region Events (3) 

        event EventHandler<UsbDeviceChangedEventArgs> UsbDeviceChanged;

        event EventHandler<DeviceChangedEventArgs> UsbFunctionDeviceChanged;

        event EventHandler<NetworkAdapterChangedEventArgs> NetworkAdapterChanged;

        #endregion Events 

    }
}
