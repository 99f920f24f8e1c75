namespace PRIRONOR.Spectra.Communication.Can
{
    using System;

    /// <summary>
    /// The controller states, that show in CAN_STATUS->CtrlState, define the current state of the CAN controller
    /// </summary>
    [Flags]
    public enum CanControllerState : int
    {
        /// <summary>
        /// These are flag bits and can be combined. Bit 0x0001 is not defined.
        /// </summary>
        CanControllerStateStopped = 0x0002,     // can_stopped
        CanControllerStateStarted = 0x0004,     // can_started
        CanControllerStateSleeping = 0x0008,    // can_sleeping

        // An additional info if current CAN_RX_QUEUE_OV occurred (if TRUE) or not (if FALSE)
        CanControllerStateOverrunRx = 0x0010,   // can_rx_ov

        // An additional info if current CAN_TX_QUEUE_OV occurred (if TRUE) or not (if FALSE)
        CanControllerStateOverrunTx = 0x0020,   // can_tx_ov

        // A CAN controller is in its reset mode
        CanControllerStateReset = 0x0040,       // can_reset
    }
}
