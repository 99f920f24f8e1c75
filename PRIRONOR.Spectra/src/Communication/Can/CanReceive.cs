namespace PRIRONOR.Spectra.Communication.Can
{
    using System;

    /// <summary>
    /// Used by the Receive function.
    /// </summary>
    public struct CanReceive
    {
        /// <summary>
        /// The caller owns the memory that MessagesRead points to. It must hold at least
        /// MaximumMessagesToRead messages.
        /// </summary>
        public uint MaximumMessagesToRead;
        public uint NumberOfMessagesRead;
        public uint Timeout;
        public IntPtr MessagesRead; ////CanMessage*
    }
}
