namespace PRIRONOR.Spectra.Communication.Can
{
    using System;

    /// <summary>
    /// Used by the Send function.
    /// </summary>
    public struct CanSend
    {
        /// <summary>
        /// ArrayOfMessagesToSend must point to NumberOfMessagesToSend messages.
        /// NumberOfMessagesSent is filled in on return.
        /// </summary>
        public uint NumberOfMessagesToSend;
        public uint NumberOfMessagesSent;
        public uint Timeout;
        public CanPriority Priority; ////OEMCAN_PRIOIRITY 
        public IntPtr ArrayOfMessagesToSend; ////CanMessage* 
    }
}
