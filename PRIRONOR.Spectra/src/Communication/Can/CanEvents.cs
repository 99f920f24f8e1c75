/*
 * Notification events that a CAN channel can report. Each member is a single distinct bit, so
 * several can be OR-ed into one mask such as CanNotificationEx.Mask or
 * CanConfiguration.Notification.
 */
namespace PRIRONOR.Spectra.Communication.Can
{
    using System;

    [Flags]
    public enum CanEvents : int
    {
        BusStateChanged = 0x0002,           // CAN_NOTIFY_BUS_STATE_CHANGED
        CtrlStateChanged = 0x0004,          // CAN_NOTIFY_CTRL_STATE_CHANGED

        ReceiveBufferOverlow = 0x0008,      // CAN_NOTIFY_RECEIVE_BUFF_OVERFLOW
        MessageReceived = 0x0010,           // CAN_NOTIFY_MESSAGE_RECEIVED
        MessageSent = 0x0020,               // CAN_NOTIFY_MESSAGE_SENT
        TransmitBufferEmpty = 0x0040,       // CAN_NOTIFY_TRANSMIT_BUFF_EMPTY
        ErrorCounterChanged = 0x0080,       // CAN_NOTIFY_ERROR_CNT_CHANGED
        TimeOut = 0x0100,                   // CAN_NOTIFY_TIMEOUT
    }
}
