using System.Collections.ObjectModel;

namespace PRIRONOR.Spectra.OperatingSystemInterface {
    /// <summary>
    /// Provides the functionality needed to control the direct link with the USB Host PC and the platform.
    /// </summary>
    public interface IUsbFunctionService {

        #region Properties (2) 

        /// <summary>
        /// Gets the collection of keyboard layouts available.
        /// </summary>
        Collection<int> AvailableKeyboardLayouts { get; }

        /// <summary>
        /// Gets the status of whether or not a keyboard is connected to the device.
        /// True - a keyboard is connected.
        /// False - a keyboard is not connected.
        /// </summary>
        bool IsKeyboardConnected { get; }

        #endregion Properties 

        #region Methods (2) 

        /// <summary>
        /// Sends the alphanumeric string to the locale input provided.
        /// </summary>
        /// <returns>True if SendString was called successfully, otherwise false.</returns>
        bool SendAlphanumericString(string alphanumericValue, int localeId);

        /// <summary>
        /// Sends the numeric string to the locale input provided.
        /// </summary>
        /// <returns>True if SendString was called successfully, otherwise false.</returns>
        bool SendNumericString(string numericValue, int localeId);

        #endregion Methods 

    }
}
