using System.IO;

namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    /// <summary>
    /// Imports and exports registry script (.reg) files.
    /// </summary>
    public interface IRegistryManipulationService
    {
        /// <summary>
        /// Applies the keys and values of a registry file to the registry.
        /// </summary>
        void ImportFile(string filePath);

        void ImportFile(TextReader stream);

        /// <summary>
        /// Writes the current values of the template's keys to a registry file.
        /// </summary>
        void ExportFile(string exportTemplatePath, string filePath);

        void ExportFile(TextReader exportTemplateStream, TextWriter fileStream);

        /// <summary>
        /// Writes the registry to storage.
        /// </summary>
        void Flush();
    }
}
