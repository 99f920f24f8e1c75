/*
 * Switches audio power, reports whether it is on, and reboots the device through native calls.
 * Only Reboot checks the native result and turns a failure into an exception.
 */
namespace PRIRONOR.Spectra.OperatingSystemInterface
{
#pragma warning disable 1591
    internal class PowerControlService : IPowerControlService
    {
        public bool AudioEnabled
        {
            get
            {
                bool enabled;

                DdkWrapper.NativeMethods.OssPowerAudioEnabled(out enabled);

                return enabled;
            }

            set
            {
                // true selects the enable call and false the disable call; there is no single
                // set-state call.
                if (value)
                {
                    DdkWrapper.NativeMethods.OssPowerAudioEnable();
                }
                else
                {
                    DdkWrapper.NativeMethods.OssPowerAudioDisable();
                }
            }
        }

        public void Reboot()
        {
            this.Reboot(rebootDelay: 0);
        }

        public void Reboot(int rebootDelay)
        {
            bool success = DdkWrapper.NativeMethods.OssControlReboot(rebootDelay);
            if (!success)
            {
                ExceptionTranslator.ThrowFromLastWin32Error();
            }
        }
    }
}
