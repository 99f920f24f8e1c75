using System.Collections.Generic;

namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    /// <summary>
    /// Installs optional component folders and lists the installed ones.
    /// </summary>
    public interface IOptionalComponentsInstallerService
    {
        /// <summary>
        /// Copies the component's Files tree over the device root, imports its install.reg and
        /// records it as installed.
        /// </summary>
        void InstallOptionalComponent(string componentRootDirectory);

        /// <summary>
        /// Gets the names of the installed components.
        /// </summary>
        IEnumerable<string> InstalledOptionalComponents { get; }
    }
}
