namespace PRIRONOR.Spectra.Communication.Can
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Stores the configuration to apply to a CAN channel.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct CanConfiguration
    {
        /// <summary>
        /// This is a union. Offset 4 holds one value chosen by Type, and Size at offset 8 follows
        /// it.
        /// </summary>
        [FieldOffset(0)]
        public CanConfigurationType Type;

        [FieldOffset(4)]
        public uint BaudRate;

        [FieldOffset(4)]
        public CanEvents Notification;

        [FieldOffset(4)]
        public CanReceiveLevelConfiguration ReceiveLevel;

        [FieldOffset(4)]
        public uint TimeOut;

        [FieldOffset(4)]
        public CanPriority DefaultMsgPriority;

        [FieldOffset(4)]
        public UInt32 U32; // only one of the above will be used in a call

        /// <summary>
        /// On 64-bit, the 8-byte pointer at offset 4 overlaps Size at offset 8.
        /// </summary>
        [FieldOffset(4)]
        public IntPtr Addr; // only one of the above will be used in a call

        [FieldOffset(8)]
        public UInt32 Size;
    }
}
