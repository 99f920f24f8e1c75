using System;

namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    /// <summary>
    /// Thrown when a registry file cannot be read at all.
    /// </summary>
    public class RegistryFileFatalException : Exception
    {
        public RegistryFileFatalException()
        {
        }

        public RegistryFileFatalException(string message)
            : base(message)
        {
        }

        public RegistryFileFatalException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
