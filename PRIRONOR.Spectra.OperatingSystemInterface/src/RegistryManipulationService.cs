/*
 * Imports and exports registry files. Each method parses a file or reader into a RegistryFile and
 * hands its keys to RegistryImportExport, and does nothing when no keys were parsed.
 */
using System.IO;
using Microsoft.Win32;

namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    internal class RegistryManipulationService : IRegistryManipulationService
    {
        public void ImportFile(string filePath)
        {
            RegistryFile importFile = new RegistryFile(filePath);
            if (importFile.KeysCount > 0)
            {
                RegistryImportExport.ImportProcessKeys(importFile.Keys);
            }
        }

        public void ImportFile(TextReader stream)
        {
            RegistryFile importFile = new RegistryFile(stream);
            if (importFile.KeysCount > 0)
            {
                RegistryImportExport.ImportProcessKeys(importFile.Keys);
            }
        }

        public void ExportFile(string exportTemplatePath, string filePath)
        {
            RegistryFile exportTemplate = new RegistryFile(exportTemplatePath);
            if (exportTemplate.KeysCount > 0)
            {
                // The output file is created only when the template has keys, so an empty template
                // leaves no file behind.
                using (StreamWriter outputFile = new StreamWriter(filePath))
                {
                    RegistryImportExport.ExportProcessKeys(exportTemplate.Keys, new RegistryFileFormatter(outputFile));
                }
            }
        }

        public void ExportFile(TextReader exportTemplateStream, TextWriter fileStream)
        {
            RegistryFile exportTemplate = new RegistryFile(exportTemplateStream);
            if (exportTemplate.KeysCount > 0)
            {
                // The writer belongs to the caller and is not disposed here.
                RegistryImportExport.ExportProcessKeys(exportTemplate.Keys, new RegistryFileFormatter(fileStream));
            }
        }

        public void Flush()
        {
            // Only HKEY_LOCAL_MACHINE is flushed.
            Registry.LocalMachine.Flush();
        }
    }
}
