namespace PRIRONOR.Spectra.Communication.Can
{
    /// <summary>
    /// Configures the CAN_NOTIFY_RECEIVE_LEVEL notification.
    /// </summary>
    public struct CanReceiveLevelConfiguration
    {
        /// <summary>
        /// Two ushorts make 4 bytes, so this fits the slot at offset 4 of CanConfiguration.
        /// </summary>
        public ushort MinMessages;
        public ushort MaxTimeMs;
    }
}
