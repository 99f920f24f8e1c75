/*
 * Holds the CAN channel's status fields in the order the marshaller lays them out, with the bus
 * and controller state given by CanBusState and CanControllerState.
 */
namespace PRIRONOR.Spectra.Communication.Can
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Stores the status information, that can be received by the SendCanCommand method
    /// </summary>
    public struct CanStatus
    {
        public readonly int CurrentRxMsg;

        public readonly uint MaxRxMsg;

        /// <summary>
        /// Both arrays are marshalled as inline blocks of exactly three elements. In
        /// default(CanStatus) they are null until a native call fills the struct.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public readonly int[] CurrentTxMsg;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public readonly uint[] MaxTxMsg;

        public readonly CanBusState BusState;
        public readonly CanControllerState CtrlState;
        public readonly int RxDiscarded;
        public readonly int RxLost;
        public readonly int FilteredOut;
        public readonly int TotalReceived;
        public readonly int TotalSent;
        public readonly uint TransmitErrorCounter;
        public readonly uint ReceiveErrorCounter;
    }
}
