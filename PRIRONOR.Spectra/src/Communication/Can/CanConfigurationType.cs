namespace PRIRONOR.Spectra.Communication.Can
{
    /// <summary>
    /// The CAN configuration type.
    /// </summary>
    public enum CanConfigurationType : int
    {
        /// <summary>
        /// The values 0 to 4 follow each other in order, so a reordering would change what is sent.
        /// </summary>
        CanConfigureBaudRate,                   // CAN_CONFIG_BAUD_RATE
        CanConfigureNotification,               // CAN_CONFIG_NOTIFY
        CanConfigureReceiveLevel,               // CAN_CONFIG_RX_LEVEL
        CanConfigureQueueTimeout,               // CAN_CONFIG_QUEUE_TIMEOUT
        CanConfigureDefaultMsgPriority,         // CAN_CONFIG_DEFAULT_MSG_PRIORITY
    }
}
