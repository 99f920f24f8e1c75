namespace PRIRONOR.Spectra.DeviceTools.OptionalComponentsInstaller
{
    using System.IO;

    using PRIRONOR.Spectra.OperatingSystemInterface;

    /// <summary>
    /// Optional Component descriptor.
    /// </summary>
    internal class OptionalComponent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OptionalComponent"/> class.
        /// </summary>
        /// <param name="rootDirectory">Path given by user to the Optional Components Directory.</param>
        public OptionalComponent(string rootDirectory)
        {
            this.RootDirectory = rootDirectory;
            // Name is the last path segment, so a path ending in a separator would yield an empty
            // name; SearchOptionalComponents only passes paths from Directory.GetDirectories,
            // which have no trailing separator.
            this.Name = new DirectoryInfo(rootDirectory).Name;
        }

        /// <summary>Gets root directory of the component </summary>
        public string RootDirectory { get; private set; }

        /// <summary>Gets name of the component </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Installs the component
        /// </summary>
        public void Install()
        {
            // The installer service is fetched on each call rather than held, and the component
            // passes only its directory, so the service decides what inside it is installed.
            IOptionalComponentsInstallerService optionalComponentsInstaller = OperatingSystemServicesLocator.Current.GetInstance<IOptionalComponentsInstallerService>();
            optionalComponentsInstaller.InstallOptionalComponent(this.RootDirectory);
        }
    }
}
