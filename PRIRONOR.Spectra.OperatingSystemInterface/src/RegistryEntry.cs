namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    /// <summary>
    /// What a registry file does with a key or a value.
    /// </summary>
    public enum RegistryOperation
    {
        Add,
        Remove
    }

    /// <summary>
    /// An entry of a registry file: a key or a value, with what to do with it.
    /// </summary>
    public class RegistryEntry
    {
        #region .ctors

        protected RegistryEntry(RegistryOperation operation, string name)
        {
            Operation = operation;
            Name = name;
        }

        #endregion

        #region Properties

        public RegistryOperation Operation { get; set; }

        public string Name { get; set; }

        #endregion
    }
}
