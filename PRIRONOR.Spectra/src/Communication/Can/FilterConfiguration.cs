namespace PRIRONOR.Spectra.Communication.Can
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Used to configure the filters. Directly maps to structure that is used by the Connector. 
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct FilterConfiguration
    {
        [FieldOffset(0)]
        public CanFilterConfigurationType ConfigurationType;

        /// <summary>
        /// Filter and SubclassFilter overlap at offset 4. Priority is fixed at offset 12, so each
        /// one must fit in 8 bytes.
        /// </summary>
        [FieldOffset(4)]
        public CanClassFilter Filter;

        [FieldOffset(4)]
        public CanSubclassFilter SubclassFilter;

        [FieldOffset(12)]
        public CanPriority Priority;

        /// <summary>
        /// As a field a bool marshals as a 4-byte value.
        /// </summary>
        [FieldOffset(16)]
        public bool Enabled;
    }
}
