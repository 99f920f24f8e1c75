namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    /// <summary>
    /// Thrown when there is a syntax error in a file's contents.
    /// </summary>
    public class RegistryFileSyntaxException : RegistryFileFatalException
    {
        /// <summary>
        /// Handlers that catch RegistryFileFatalException also catch this type.
        /// </summary>
        public RegistryFileSyntaxException()
        {
        }

        public RegistryFileSyntaxException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Carries the underlying cause along with the syntax error message.
        /// </summary>
        public RegistryFileSyntaxException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
