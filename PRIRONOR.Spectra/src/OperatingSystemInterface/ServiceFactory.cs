namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    /// <summary>
    /// Provides factory methods for creating instances of services.
    /// </summary>
    public static class ServiceFactory
    {
        /// <summary>
        /// Creates an instance of an object implementing the <see cref="IBacklightControlService"/> interface.
        /// </summary>
        public static IBacklightControlService CreateBacklightControlService()
        {
            // Every Create method builds a new object on each call. Nothing is cached or shared,
            // so callers own the lifetime of what they receive.
            return new BacklightControlService();
        }
        
        /// <summary>
        /// Creates an instance of an object implementing the <see cref="ICryptographyService"/> interface.
        /// </summary>
        public static ICryptographyService CreateCryptographyService()
        {
            // Returned as the interface, so callers cannot reach the internal concrete class.
            return new CryptographyService();
        }
        
        /// <summary>
        /// Creates an instance of an object implementing the <see cref="IDeviceInfoService"/> interface.
        /// </summary>
        public static IDeviceInfoService CreateDeviceInfoService()
        {
            return new DeviceInfoService();
        }
        
        /// <summary>
        /// Creates an instance of an object implementing the <see cref="IDeviceNotificationService"/> interface.
        /// </summary>
        public static IDeviceNotificationService CreateDeviceNotificationService()
        {
            // The concrete object also implements IDisposable. Whoever creates it should dispose
            // it so its device monitor is released.
            return new DeviceNotificationService();
        }
        
        /// <summary>
        /// Creates an instance of an object implementing the <see cref="IGpioControlService"/> interface.
        /// </summary>
        public static IGpioControlService CreateGpioControlService()
        {
            return new GpioControlService();
        }

        /// <summary>
        /// Creates an instance of an object implementing the <see cref="IOperatingSystemImageInstallerService"/> interface.
        /// </summary>
        public static IOperatingSystemImageInstallerService CreateOperatingSystemImageInstallerService()
        {
            return new OperatingSystemImageInstallerService();
        }

        /// <summary>
        /// Creates an instance of an object implementing the <see cref="ISplashScreenService"/> interface.
        /// </summary>
        public static ISplashScreenService CreateSplashScreenService()
        {
            return new SplashScreenService();
        }
        
        /// <summary>
        /// Creates an instance of an object implementing the <see cref="IStatusLightService"/> interface.
        /// </summary>
        public static IStatusLightService CreatesStatusLightService()
        {
            // Callers must use this method name exactly as written.
            return new StatusLightService();
        }
        
        /// <summary>
        /// Creates an instance of an object implementing the <see cref="ITouchControlService"/> interface.
        /// </summary>
        public static ITouchControlService CreateTouchControlService()
        {
            return new TouchControlService();
        }

        /// <summary>
        /// Creates an instance of an object implementing the <see cref="IPowerControlService"/> interface.
        /// </summary>
        public static IPowerControlService CreatePowerControlService()
        {
            return new PowerControlService();
        }
 
        /// <summary>
        /// Creates an instance of an object implementing the <see cref="IUsbFunctionService"/> interface.
        /// </summary>
        public static IUsbFunctionService CreateUsbFunctionService()
        {
            return new UsbFunctionService();
        }
     }
}
