/*
 * Wraps the predefined registry root handles as values that register themselves in a shared list
 * on creation, so callers flush them all by iterating Keys. Flush calls the native RegFlushKey and
 * turns a non-zero result into an IOException naming the key.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.IO;
using System.Security;
using System.Globalization;

namespace PRIRONOR.Spectra.SaveRegistry
{

    internal struct SystemRegistryKey
    {
        private readonly string name;

        /// <summary>
        /// Declared before the key fields because static initializers run in textual order; placed
        /// after them, Add would run on a null list.
        /// </summary>
        private static List<SystemRegistryKey> keys = new List<SystemRegistryKey>();

        internal static SystemRegistryKey ClassesRoot =
            new SystemRegistryKey(new UIntPtr(0x80000000), "HKEY_CLASSES_ROOT");
        internal static SystemRegistryKey CurrentUser = 
            new SystemRegistryKey(new UIntPtr(0x80000001), "HKEY_CURRENT_USER");
        internal static SystemRegistryKey LocalMachine = 
            new SystemRegistryKey(new UIntPtr(0x80000002), "HKEY_LOCAL_MACHINE");
        internal static SystemRegistryKey Users = 
            new SystemRegistryKey(new UIntPtr(0x80000003), "HKEY_USERS");

        private const int ErrorSuccess = 0;

        internal static System.Collections.Generic.ICollection<SystemRegistryKey> Keys
        {
            get { return keys; }
        }

        private readonly UIntPtr handle;

        private SystemRegistryKey(UIntPtr handle, string name)
        {
            this.handle = handle;
            this.name = name;

            // Adds a copy of this struct; the list ends with the four root keys in declaration
            // order.
            Keys.Add(this);
        }

        private static class NativeMethods
        {
            [DllImport("coredll.dll", EntryPoint = "RegFlushKey", CharSet = CharSet.Auto, SetLastError = false)]
            internal static extern int RegFlushKey(
            UIntPtr key);
        }

        internal void Flush()
        {
            int result = NativeMethods.RegFlushKey(handle);
            // RegFlushKey reports failure through its return value, not last error.
            if (result != ErrorSuccess)
            {
                throw new IOException(string.Format(
                    CultureInfo.InvariantCulture,
                    "Could not flush registry key '{0}' (error code {1}).",
                    name, result));
            }
        }
    }

}
