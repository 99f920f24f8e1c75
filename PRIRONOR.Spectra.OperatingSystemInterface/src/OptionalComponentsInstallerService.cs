/*
 * Installs an optional component from a directory in three steps. It copies each file under the
 * component's Files subfolder to the matching path outside it, imports the component's install.reg
 * through the located registry service, and records the component's directory name with this
 * assembly's version under a LocalMachine registry key. InstalledOptionalComponents reads those
 * names back. Registration comes last, so an exception while copying or importing leaves the
 * component unlisted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using PRIRONOR.Spectra.BaseFramework;
using Microsoft.Win32;

namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    #region OptionalComponentsInstallerService

    internal class OptionalComponentsInstallerService : IOptionalComponentsInstallerService
    {
        #region Fields

        /// <summary>
        /// Key under HKEY_LOCAL_MACHINE whose value names are the installed components and whose
        /// data are version strings.
        /// </summary>
        private const string RegistryPath = @"SOFTWARE\PRIRONOR\OptionalComponents";

        #endregion

        #region Implementation of IOptionalComponentsInstallerService

        public void InstallOptionalComponent(string componentRootDirectory)
        {
            string installReg = Path.Combine(componentRootDirectory, "install.reg");
            // The trailing separator makes the prefix removal below leave a path relative to the
            // device root, for example "X\Files\Windows\a.dll" becomes "Windows\a.dll".
            string filesDirectory = Path.Combine(componentRootDirectory, "Files") + Path.DirectorySeparatorChar; // Must end with a directory separator

            // A component without a Files folder still gets its registry import and its
            // registration.
            IEnumerable<string> installableFiles = Directory.Exists(filesDirectory) ? GetAllFiles(filesDirectory) : new List<string>();
            foreach (string installableFile in installableFiles)
            {
                string sourceFileName = installableFile.Replace(filesDirectory, string.Empty);
                if (File.Exists(sourceFileName)) // If there is no file then nothing needs to be removed
                {
                    FileInfo sourceFileInfo = new FileInfo(sourceFileName);
                    try
                    {
                        sourceFileInfo.Attributes &= ~(FileAttributes.ReadOnly | FileAttributes.Hidden); // This is necessary to overwrite a file with the same name
                        File.Delete(sourceFileName);
                    }
                    catch (IOException)
                    {
                        // When the delete throws, the file is renamed instead, for example a.dll
                        // to a.dll.tmp, which frees the original path for the copy.
                        string movedFileName = sourceFileName + ".tmp";
                        if (File.Exists(movedFileName)) // If we don't delete the file then the Move operation will fail (we can not supply an overwrite parameter)
                        {
                            File.Delete(movedFileName);
                        }
                        File.Move(sourceFileName, movedFileName);
                    }
                }

                // Creates the whole target folder chain first, because File.Copy does not create
                // directories.
                DirectoryHelper.CreateDirectory(new FileInfo(sourceFileName).DirectoryName);
                // Copying without overwrite throws if the target still exists. The delete or
                // rename above is what clears it.
                File.Copy(installableFile, sourceFileName);
            }

            if (File.Exists(installReg))
            {
                // Resolved through the current locator, so a replaced locator's registry service
                // is used here.
                IRegistryManipulationService registryManipulationService = OperatingSystemServicesLocator.Current.GetInstance<IRegistryManipulationService>();
                registryManipulationService.ImportFile(installReg);
            }
            // The last path segment becomes the value name; for X\Comp1 it is Comp1.
            RegisterComponent(new DirectoryInfo(componentRootDirectory).Name);
        }

        public IEnumerable<string> InstalledOptionalComponents
        {
            get
            {
                using (RegistryKey rootKey = RegistryUtility.GetRootKey(RegistryHive.LocalMachine))
                {
                    using (RegistryKey key = rootKey.OpenSubKey(RegistryPath))
                    {
                        // With no component registered yet the key does not exist, and an empty
                        // array is returned.
                        if (key != null)
                            return key.GetValueNames();

                        return new string[0];
                    }
                }
            }
        }

        #endregion

        #region Functionality

        /// <summary>
        /// Returns all files. This functions works recursively.
        /// </summary>
        /// <param name="directory">The top-level directory path.</param>
        private static IEnumerable<string> GetAllFiles(string directory)
        {
            // Lists this folder's files first and then recurses into each subfolder depth-first,
            // so every path keeps its full prefix. A missing folder yields an empty list.
            if (Directory.Exists(directory))
            {
                List<string> result = new List<string>(Directory.GetFiles(directory));
                foreach (string childDirectory in Directory.GetDirectories(directory))
                {
                    result.AddRange(GetAllFiles(childDirectory));
                }

                return result;
            }
            return new List<string>();
        }

        private static void RegisterComponent(string name)
        {
            using (RegistryKey rootKey = RegistryUtility.GetRootKey(RegistryHive.LocalMachine))
            {
                // CreateSubKey opens the key or creates it. SetValue replaces an existing entry of
                // the same name, so reinstalling a component updates its version instead of adding
                // a second entry. Flushing both keys writes the change to storage straight away.
                using (RegistryKey key = rootKey.CreateSubKey(RegistryPath))
                {
                    key.SetValue(name, CurrentVersion.ToString());
                    key.Flush();
                }
                rootKey.Flush();
            }
        }

        private static Version CurrentVersion
        {
            get
            {
                try
                {
                    return Assembly.GetExecutingAssembly().GetName().Version;
                }
                catch
                {
                    return new Version(00, 00, 00, 00);
                }
            }
        }

        #endregion
    }

    #endregion
}
