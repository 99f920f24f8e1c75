namespace PRIRONOR.Spectra.Communication.Can
{
    /// <summary>
    /// A subclass filter: one identifier added to or removed from the class filter ClassCode.
    /// Fits the 8 bytes that FilterConfiguration gives it at offset 4.
    /// </summary>
    public struct CanSubclassFilter
    {
        public uint ClassCode;
        public uint Identifier;
    }
}
