/*
 * Installs operating system, boot loader and splash screen images, moves the boot loader
 * configuration between a file and the device, and starts reboots and factory resets. Each install
 * or write method first checks that its file exists and throws FileNotFoundException with the path
 * in the message. It then makes one native call and hands a false result to ExceptionTranslator
 * from the last Win32 error. Reboots go through a new PowerControlService.
 */
namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    using System.Globalization;
    using System.IO;

#pragma warning disable 1591
    internal class OperatingSystemImageInstallerService : IOperatingSystemImageInstallerService
    {
        public void InstallOperatingSystem(string imagePath)
        {
            // File.Exists returns false for a null, empty or unreachable path, so those inputs end
            // here and never reach the native call.
            if (!File.Exists(imagePath))
            {
                throw new FileNotFoundException(string.Format(CultureInfo.InvariantCulture, "Operating System Image file '{0}' not found.", imagePath));
            }

            bool success = DdkWrapper.NativeMethods.OssUpdateOperatingSystem(imagePath);
            if (!success)
            {
                ExceptionTranslator.ThrowFromLastWin32Error();
            }
        }

        public void InstallBootLoader(string imagePath)
        {
            if (!File.Exists(imagePath))
            {
                throw new FileNotFoundException(string.Format(CultureInfo.InvariantCulture, "Bootloader Image file '{0}' not found.", imagePath));
            }

            bool success = DdkWrapper.NativeMethods.OssUpdateBootLoader(imagePath);
            if (!success)
            {
                ExceptionTranslator.ThrowFromLastWin32Error();
            }
        }

        public void ReadBootLoaderConfiguration(string configFilePath)
        {
            // No existence check is made here, so the path goes to the native call as given.
            bool success = DdkWrapper.NativeMethods.OssReadBootLoaderConfig(configFilePath);
            if (!success)
            {
                ExceptionTranslator.ThrowFromLastWin32Error();
            }
        }

        public void WriteBootLoaderConfiguration(string configFilePath)
        {
            if (!File.Exists(configFilePath))
            {
                throw new FileNotFoundException(string.Format(CultureInfo.InvariantCulture, "Bootloader Configuration file '{0}' not found.", configFilePath));
            }

            bool success = DdkWrapper.NativeMethods.OssWriteBootLoaderConfig(configFilePath);
            if (!success)
            {
                ExceptionTranslator.ThrowFromLastWin32Error();
            }
        }

        public void InstallSplashScreen(string imagePath)
        {
            if (!File.Exists(imagePath))
            {
                throw new FileNotFoundException(string.Format(CultureInfo.InvariantCulture, "Splashscreen Bitmap file '{0}' not found.", imagePath));
            }

            bool success = DdkWrapper.NativeMethods.OssUpdateBootSplashScreen(imagePath);
            if (!success)
            {
                ExceptionTranslator.ThrowFromLastWin32Error();
            }
        }

        public void Reboot()
        {
            // Passes a delay of 0, the same value the FactoryReset overloads without a delay use.
            this.Reboot(rebootDelay: 0);
        }

        public void Reboot(int rebootDelay)
        {
            // A new PowerControlService is created for each reboot. It carries no state, so this
            // is the same as calling its Reboot directly.
            PowerControlService powerControl = new PowerControlService();

            powerControl.Reboot(rebootDelay);
        }

        public void FactoryReset(PRIRONOR.Spectra.OperatingSystemInterface.FactoryReset type)
        {
            this.FactoryReset(type, rebootDelay: 0);
        }

        public void FactoryReset(PRIRONOR.Spectra.OperatingSystemInterface.FactoryReset type, int rebootDelay)
        {
            // The enum is cast to its integer value and goes to the same native call as the int
            // overload.
            bool success = DdkWrapper.NativeMethods.OssControlFactoryReset((int)type, rebootDelay);
            if (!success)
            {
                ExceptionTranslator.ThrowFromLastWin32Error();
            }
        }

        public void FactoryReset(int type)
        {
            this.FactoryReset(type, rebootDelay: 0);
        }

        /// <summary>
        /// Takes any integer type code, so values outside the FactoryReset enum reach the native
        /// call unchecked.
        /// </summary>
        public void FactoryReset(int type, int rebootDelay)
        {
            bool success = DdkWrapper.NativeMethods.OssControlFactoryReset(type, rebootDelay);
            if (!success)
            {
                ExceptionTranslator.ThrowFromLastWin32Error();
            }
        }
    }
}
