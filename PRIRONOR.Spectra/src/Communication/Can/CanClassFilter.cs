namespace PRIRONOR.Spectra.Communication.Can
{
    /// <summary>
    /// A class filter: a message passes when its identifier, masked with Mask, equals Code.
    /// Fits the 8 bytes that FilterConfiguration gives it at offset 4.
    /// </summary>
    public struct CanClassFilter
    {
        public uint Code;
        public uint Mask;
    }
}
