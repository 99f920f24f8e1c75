namespace PRIRONOR.Spectra.Communication.Can
{
    /// <summary>
    /// Filter configuration type
    /// </summary>
    public enum CanFilterConfigurationType : int
    {
        /// <summary>
        /// The values 0 to 4 are in native order. The enable and disable commands share one value,
        /// and Enabled chooses between them.
        /// </summary>
        CreateClassFilter,             // CAN_FILTER_CREATE_CLASS
        EnableOrDisableClassFilter,    // CAN_FILTER_ENABLE/DISABLE_CLASS
        DeleteClassFilter,             // CAN_FILTER_DELETE_CLASS
        AddSubclassFilter,             // CAN_FILTER_ADD_SUBCLASS
        RemoveSubclassFilter,          // CAN_FILTER_REMOVE_SUBCLASS
    }
}
