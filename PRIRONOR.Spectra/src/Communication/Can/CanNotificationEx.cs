namespace PRIRONOR.Spectra.Communication.Can
{
    /// <summary>
    /// This structure is used by the Notification function.
    /// </summary>
    public struct CanNotificationEx
    {
        /// <summary>
        /// The mask selects which events to wait for.
        /// </summary>
        public uint Timeout; // in ms
        public CanEvents Mask;
    }
}
