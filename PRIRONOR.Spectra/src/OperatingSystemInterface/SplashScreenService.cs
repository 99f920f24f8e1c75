/*
 * Shows, hides, clears and writes text on the boot splash screen through native shell calls. Show,
 * WriteText and Clear turn a false result into an exception from the fixed code SplashScreenError
 * rather than from the last Win32 error.
 */
namespace PRIRONOR.Spectra.OperatingSystemInterface
{
#pragma warning disable 1591
    internal class SplashScreenService : ISplashScreenService
    {
        /// <summary>
        /// The fixed code passed to ExceptionTranslator.ThrowFrom on each checked splash screen
        /// failure.
        /// </summary>
        private const int SplashScreenError = 6;

        public bool Visible
        {
            get
            {
                return DdkWrapper.NativeMethods.ShellIsSplashScreenVisible();
            }
        }

        public void Show()
        {
            bool success = DdkWrapper.NativeMethods.ShellShowSplashScreen();
            if (!success)
            {
                ExceptionTranslator.ThrowFrom(SplashScreenError);
            }
        }

        public void Hide()
        {
            // Hide's native result is not examined, so no exception comes from ExceptionTranslator
            // here.
            DdkWrapper.NativeMethods.ShellHideSplashScreen();
        }

        public void WriteText(int locationId, string text, bool bold)
        {
            bool success = DdkWrapper.NativeMethods.ShellWriteSplashScreenText(locationId, text, bold);
            if (!success)
            {
                ExceptionTranslator.ThrowFrom(SplashScreenError);
            }
        }

        public void Clear()
        {
            bool success = DdkWrapper.NativeMethods.ShellClearSplashScreen();
            if (!success)
            {
                ExceptionTranslator.ThrowFrom(SplashScreenError);
            }
        }
    }
}
