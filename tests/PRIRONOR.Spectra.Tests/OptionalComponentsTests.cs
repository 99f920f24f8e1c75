/*
 * Installs temporary optional components through IOptionalComponentsInstallerService. Files under
 * a component's Files folder are copied over the device root, install.reg is imported into the
 * registry, and the component name is recorded with a version. The last test swaps the service
 * locator to show that the registry import is resolved at install time. The assembly attribute
 * turns off parallel runs, since tests share process-wide standard error, current directory,
 * locator and registry.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using PRIRONOR.Spectra.BaseFramework;
using PRIRONOR.Spectra.OperatingSystemInterface;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PRIRONOR.Spectra.Tests
{
    public class OptionalComponentsTests
    {
        private readonly IOptionalComponentsInstallerService _installer;
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own component name and
        /// registry key.
        /// </summary>
        private readonly string _name = "comp" + Guid.NewGuid().ToString("N");
        private readonly string _component;

        public OptionalComponentsTests()
        {
            TestRegistry.Use();
            _installer = OperatingSystemServicesLocator.Current.GetInstance<IOptionalComponentsInstallerService>();
            _component = Path.Combine(TestRegistry.NewFolder(), _name);
            Directory.CreateDirectory(_component);
        }

        [Fact]
        public void InstallCopiesFilesOverTheDeviceRootImportsTheRegistryAndRecordsTheComponent()
        {
            Directory.CreateDirectory(Path.Combine(_component, "Files", "Windows", "Fonts"));
            File.WriteAllText(Path.Combine(_component, "Files", "Windows", "Fonts", "a.ttf"), "new");
            File.WriteAllText(Path.Combine(_component, "Files", "top.txt"), "top");
            // A REGEDIT4 file that creates a key named after the component, with a DWORD named
            // Installed set to 1.
            File.WriteAllText(Path.Combine(_component, "install.reg"), "REGEDIT4\n[HKEY_LOCAL_MACHINE\\SOFTWARE\\" + _name + "]\n\"Installed\"=dword:00000001\n");
            string deviceRoot = TestRegistry.NewFolder();
            Directory.CreateDirectory(Path.Combine(deviceRoot, "Windows", "Fonts"));
            // An existing file at the target path, showing that copying overwrites it;
            // Files\top.txt, by contrast, lands at the root.
            File.WriteAllText(Path.Combine(deviceRoot, "Windows", "Fonts", "a.ttf"), "old");

            // Copies land relative to the current directory, so it points at deviceRoot during the
            // install and is restored afterwards.
            string previous = Environment.CurrentDirectory;
            Environment.CurrentDirectory = deviceRoot;
            try
            {
                _installer.InstallOptionalComponent(_component);
            }
            finally
            {
                Environment.CurrentDirectory = previous;
            }

            Assert.Equal("new", File.ReadAllText(Path.Combine(deviceRoot, "Windows", "Fonts", "a.ttf")));
            Assert.Equal("top", File.ReadAllText(Path.Combine(deviceRoot, "top.txt")));
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\" + _name))
            {
                Assert.Equal(1, key.GetValue("Installed"));
            }
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\PRIRONOR\OptionalComponents"))
            {
                // The recorded value is the version of the assembly that holds the installer
                // interface, stored as a string.
                Assert.Equal(typeof(IOptionalComponentsInstallerService).Assembly.GetName().Version.ToString(), key.GetValue(_name));
            }
            Assert.Contains(_name, _installer.InstalledOptionalComponents);
        }

        [Fact]
        public void ComponentWithNeitherFilesNorRegistryFileIsStillRecorded()
        {
            // The component folder exists but is empty: it has no Files folder and no install.reg.
            _installer.InstallOptionalComponent(_component);

            Assert.Contains(_name, _installer.InstalledOptionalComponents);
        }

        private class RecordingRegistryService : IRegistryManipulationService
        {
            public string Imported;
            public void ImportFile(string filePath) { Imported = filePath; }
            public void ImportFile(TextReader stream) { }
            public void ExportFile(string exportTemplatePath, string filePath) { }
            public void ExportFile(TextReader exportTemplateStream, TextWriter fileStream) { }
            public void Flush() { }
        }

        private class SingleServiceLocator : IServiceLocator
        {
            private readonly object _service;
            public SingleServiceLocator(object service) { _service = service; }
            /// <summary>
            /// Answers any service type that the held object implements and null otherwise; the
            /// generic form returns the object as T, or null.
            /// </summary>
            public object GetInstance(Type serviceType) { return serviceType.IsInstanceOfType(_service) ? _service : null; }
            public T GetInstance<T>() where T : class { return _service as T; }
        }

        [Fact]
        public void ReplacedLocatorServesLaterLookupsAndNullIsRefused()
        {
            // The content is never parsed, because the recording service keeps only the path.
            File.WriteAllText(Path.Combine(_component, "install.reg"), "not even parsed");
            IServiceLocator builtIn = OperatingSystemServicesLocator.Current;
            var registry = new RecordingRegistryService();
            var replacement = new SingleServiceLocator(registry);

            Assert.Throws<ArgumentNullException>(() => OperatingSystemServicesLocator.SetLocatorProvider(null));
            OperatingSystemServicesLocator.SetLocatorProvider(replacement);
            try
            {
                Assert.Same(replacement, OperatingSystemServicesLocator.Current);
                // The installer was resolved in the constructor, before the swap, yet it imports
                // through the replacement, so it looks up the registry service at install time.
                _installer.InstallOptionalComponent(_component);
            }
            finally
            {
                // Restored in finally so that later tests see the built-in locator.
                OperatingSystemServicesLocator.SetLocatorProvider(builtIn);
            }

            Assert.Equal(Path.Combine(_component, "install.reg"), registry.Imported);
            Assert.Contains(_name, _installer.InstalledOptionalComponents);
        }
    }
}
