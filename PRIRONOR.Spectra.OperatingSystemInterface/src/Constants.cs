using System.Collections.Generic;
using Microsoft.Win32;

namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    /// <summary>
    /// Names of registry files.
    /// </summary>
    internal static class Constants
    {
        public const char BackSlash = '\\';

        /// <summary>
        /// The hives that <see cref="RegistryUtility"/> supports, by their names in a registry file.
        /// </summary>
        public static readonly Dictionary<string, RegistryHive> HiveNameToEnum = new Dictionary<string, RegistryHive>
        {
            { "HKEY_CLASSES_ROOT", RegistryHive.ClassesRoot },
            { "HKEY_CURRENT_USER", RegistryHive.CurrentUser },
            { "HKEY_LOCAL_MACHINE", RegistryHive.LocalMachine }
        };
    }
}
