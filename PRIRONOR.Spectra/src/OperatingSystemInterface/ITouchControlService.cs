using System;

namespace PRIRONOR.Spectra.OperatingSystemInterface {

    /// <summary>
    /// Describes the Touch Control Service which allows interaction with the Touch screen.
    /// </summary>
    public interface ITouchControlService {

        #region Properties 

        /// <summary>
        /// Gets the version number of the touch screen driver.
        /// </summary>
        Version DriverVersion { get; }

        /// <summary>
        /// Gets the version number of the touch screen's configuration in the driver.
        /// </summary>
        Version ConfigurationVersion { get; }
        
        /// <summary>
        /// Gets the version number of the touch screen's firmware.
        /// </summary>
        Version FirmwareVersion { get; }

        /// <summary>
        /// Gets the version number of the touch screen's boot loader.
        /// </summary>
        Version BootLoaderVersion { get; }

        /// <summary>
        /// Gets the hardware version number for the touch screen
        /// </summary>
        Version HardwareVersion { get; }

        /// <summary>
        /// Gets the name of the touch screen.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the vendor identification number for the touch screen.
        /// </summary>
        int VendorId { get; }

        /// <summary>
        /// Gets the product identification number for the touch screen.
        /// </summary>
        int ProductId { get; }

        #endregion Properties

        #region Methods 

        /// <summary>
        /// Attempts to enable the current touch screen.
        /// </summary>
        /// <returns>
        /// True - the touch screen was successfully enabled.
        /// False - the touch screen was not successfully enabled.
        /// </returns>
        bool Enable();

        /// <summary>
        /// Attemps to disable the current touch screen. DO NOT USE.
        /// </summary>
        /// <returns>
        /// True - the touch screen is disabled.
        /// False - the touch screen is not disabled.
        /// </returns>
        bool Disable();

        /// <summary>
        /// Launches an application to calibrate the touch screen.
        /// </summary>
        /// <returns>
        /// True - The application was successfully launched.
        /// False - The application was not successfully launched.
        /// </returns>
        bool Calibrate();

        /// <summary>
        /// Attempts to update the firmware of the touch screen.
        /// </summary>
        /// <param name="filePath">The path to the touch screen firmware file.</param>
        /// <returns>
        /// True - The firmware update completed successfully.
        /// False - The firmware update did not complete successfully.
        /// </returns>
        /// <remarks>
        /// WARNING: Do not disconnect the touch panel until the firmware update is complete.
        /// WARNING: Do not turn off the scanner until the firmware update is complete.
        /// </remarks>
        bool UpdateFirmware(string filePath);

        /// <summary>
        /// Attempts to enable the hard keys on the control panel.
        /// </summary>
        /// <returns>
        /// True - The hard keys were successfully enabled.
        /// False - The hard keys were not successfully enabled.
        /// </returns>
        bool EnableHardKeys();

        /// <summary>
        /// Attempts to enable a particular hardkey on the control panel.
        /// </summary>
        /// <param name="id">The hardkey identification number to enable.</param>
        /// <returns>
        /// True - The hard key was successfully enabled.
        /// False - The hard key was not successfully enabled.
        /// </returns>
        bool EnableHardKey(int id);

        /// <summary>
        /// Attempts to disable all hard keys on the control panel.
        /// </summary>
        /// <returns>
        /// True - All hard keys were successfully disabled.
        /// False - At least one of the hardkeys was not successfully disabled.
        /// </returns>
        bool DisableHardKeys();

        /// <summary>
        /// Attempts to disable a particular hardkey on the control panel.
        /// </summary>
        /// <param name="id">The hardkey identification number to disable.</param>
        /// <returns>
        /// True - The hard key was successfully disabled.
        /// False - The hard key was not successfully disabled.
        /// </returns>
        bool DisableHardKey(int id);

        #endregion Methods
    }
}
