namespace PRIRONOR.Spectra.Communication.Can
{
    /// <summary>
    /// This enumeration lists all states the CAN bus can go into.
    /// </summary>
    public enum CanBusState : int
    {
        ErrorActive,                  // CAN_BUS_STATE_ERROR_ACTIVE
        ErrorActiveWarned,            // CAN_BUS_STATE_ERROR_ACTIVE_WARNED
        ErrorPassive,                 // CAN_BUS_STATE_ERROR_PASSIVE
        BusOff,                       // CAN_BUS_STATE_ERROR_BUS_OFF
        /// <summary>
        /// ListenOnly and Loopback are high bits, apart from the values 0 to 3.
        /// </summary>
        ListenOnly = 0x4000,          // CAN_BUS_STATE_LISTEN_ONLY
        Loopback = 0x8000,            // CAN_BUS_STATE_LOOPBACK
    }
}
