namespace PRIRONOR.Spectra.Communication.Can
{
    using System;

    /// <summary>
    /// Used by the GetStatus command.
    /// </summary>
    [Flags]
    public enum CanStatusMode : int
    {
        /// <summary>
        /// CanStateResetCounters can be combined with either the long or the short mode.
        /// </summary>
        CanStateLong = 0x0001,
        CanStateShort = 0x0002,
        CanStateResetCounters = 0x0080,
    }
}
