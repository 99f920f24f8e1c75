namespace PRIRONOR.Spectra.Communication.Can
{
    /// <summary>
    /// The eight commands that can be sent to the CAN controller are to be selected from this enumeration.
    /// </summary>
    public enum CanCommand : int
    {
        /// <summary>
        /// The values 0 to 7 run in order. They must match the native command codes.
        /// </summary>
        Stop,           // CAN_CMD_STOP
        Start,          // CAN_CMD_START
        Reset,          // CAN_CMD_RESET
        Listen,         // CAN_CMD_LISTEN
        Sleep,          // CAN_CMD_SLEEP
        Testmode,       // CAN_CMD_TESTMODE
        Abort,          // CAN_CMD_ABORT
        Abortall,       // CAN_CMD_ABORTALL
    }
}
