using System;
using System.IO;

namespace PRIRONOR.Spectra.Tests
{
    /// <summary>
    /// Keeps the registry that the tests write (Mono's machine store) in a folder of their own.
    /// Call <see cref="Use"/> before the first registry access.
    /// </summary>
    internal static class TestRegistry
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "spectra-tests-" + Guid.NewGuid().ToString("N"));

        static TestRegistry()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Folder);
        }

        public static void Use()
        {
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Folder, "work-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
