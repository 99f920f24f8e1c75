namespace PRIRONOR.Spectra.OperatingSystemInterface {

    public interface IGpioControlService {

        #region Methods (3) 

        IGpioControl GpioControl(int id);

        /// <summary>
        /// Request to open the GPIO
        /// </summary>
        IGpioControl RequestGpioControl(int id);

        /// <summary>
        /// Request to open the GPIO
        /// </summary>
        IDynamicGpioControl RequestGpioControl(string deviceName, int vendorId, int productId, string serialNumber, int pinId, int size);

        /// <summary>
        /// Only dynamic controls have a release call; controls obtained by id have no matching
        /// release here.
        /// </summary>
        void ReleaseGpioControl(IDynamicGpioControl gpioControl);

        #endregion Methods 

    }
}
