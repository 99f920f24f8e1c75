namespace PRIRONOR.Spectra.OperatingSystemInterface {

    /// <summary>
    /// imagediskpartitionoffset in the boot loader configuration counts 512-byte units, so 2048
    /// means 2048 × 512 = 1,048,576 bytes.
    /// </summary>
    public interface IOperatingSystemImageInstallerService {

        #region Methods (12) 

        void InstallOperatingSystem(string imagePath);

        void InstallBootLoader(string imagePath);

        /// <summary>
        /// Allows you to read in a Customized BootLoader Configuration setting.
        /// </summary>
        /// <param name="configFilePath">Read Configuration settings from a filepath.</param>
        /// <remarks>
        /// Configuration file can contain following settings:
        ///  - Important:
        ///     - imagediskpartitionoffset=xxxxx
        ///        - Override boot sector max boot image/file size, unit in 512 bytes
        /// </remarks>
        void ReadBootLoaderConfiguration(string configFilePath);

        /// <summary>
        /// Allows you to save the current Customized BootLoader Configuration Settings to a file.
        /// </summary>
        /// <param name="configFilePath">Save the current Configuration settings to a filepath provided.</param>
        /// <remarks>
        /// Configuration file can contain following settings:
        ///  - Important:
        ///     - imagediskpartitionoffset=xxxxx
        ///        - Override boot sector max boot image/file size, unit in 512 bytes
        /// </remarks>
        void WriteBootLoaderConfiguration(string configFilePath);

        void InstallSplashScreen(string imagePath);

        void Reboot();

        /// <summary>
        /// The unit of rebootDelay is not stated here; IPowerControlService.Reboot documents its
        /// delay in milliseconds.
        /// </summary>
        void Reboot(int rebootDelay);

        /// <summary>
        /// The enum has None (0), Registry (1) and RestoreWithOptionalComponents (2); this overload
        /// takes no delay, and the next one takes rebootDelay.
        /// </summary>
        void FactoryReset(FactoryReset type);

        void FactoryReset(FactoryReset type, int rebootDelay);

        /// <summary>
        /// The obsolete int overloads stay so older callers still compile. New code passes the
        /// enum, so only the defined values can be chosen.
        /// </summary>
        [System.Obsolete("FactoryReset with parameter type as int is deprecated, please use FactoryReset with parameter type as FactoryReset instead.")]
        void FactoryReset(int type);

        [System.Obsolete("FactoryReset with parameter type as int is deprecated, please use FactoryReset with parameter type as FactoryReset instead.")]
        void FactoryReset(int type, int rebootDelay);

        #endregion Methods 

    }
}
