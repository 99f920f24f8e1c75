using System.Globalization;

namespace PRIRONOR.Spectra.BaseFramework
{
    /// <summary>
    /// String helpers.
    /// </summary>
    public static class StringHelper
    {
        /// <summary>
        /// Formats a string with the invariant culture.
        /// </summary>
        public static string Format(string format, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }
    }
}
