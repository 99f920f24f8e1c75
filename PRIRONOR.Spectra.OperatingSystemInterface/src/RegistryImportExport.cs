/*
 * Applies parsed registry-file entries to the live registry. In the other direction, it writes the
 * current contents of the keys named in a template through a RegistryFileFormatter. Import handles
 * keys in file order: an added key is opened or created and its values are set or deleted in turn,
 * and a removed key is deleted together with its subtree. Export writes the header, then each
 * existing key followed by its values as they are stored now; the template's own values are not
 * used.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Microsoft.Win32;

namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    internal static class RegistryImportExport
    {
        #region Import

        public static void ImportProcessKeys(IEnumerable<RegistryKeyEntry> keyEntryCollection)
        {
            foreach (RegistryKeyEntry keyEntry in keyEntryCollection)
            {
                ImportProcessKey(keyEntry);
            }
        }

        private static void ImportProcessKey(RegistryKeyEntry keyEntry)
        {
            // A hive other than the three supported ones throws NotSupportedException here, before
            // any change is made.
            RegistryKey rootKey = RegistryUtility.GetRootKey(keyEntry.Hive); // Possible values: HKEY_CLASSES_ROOT, HKEY_CURRENT_USER, HKEY_LOCAL_MACHINE

            switch (keyEntry.Operation)
            {
                case RegistryOperation.Add:
                    // CreateSubKey opens an existing key or creates the missing path, so adding to
                    // an existing key merges the values into it.
                    using (RegistryKey key = rootKey.CreateSubKey(keyEntry.Name))
                    {
                        foreach (RegistryValueEntry valueEntry in keyEntry.Values)
                        {
                            ImportProcessValue(key, valueEntry);
                        }
                    }
                    break;
                case RegistryOperation.Remove:
                    // DeleteSubKeyTree throws when the key does not exist, so removing a key that
                    // is missing does nothing.
                    if (KeyExists(keyEntry.Hive, keyEntry.Name))
                    {
                        rootKey.DeleteSubKeyTree(keyEntry.Name);
                    }
                    break;
                default:
                    throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Registry operation '{0}' not supported.", keyEntry.Operation));
            }
        }

        private static void ImportProcessValue(RegistryKey key, RegistryValueEntry valueEntry)
        {
            switch (valueEntry.Operation)
            {
                case RegistryOperation.Add:
                    // The kind comes from the parsed data, for example DWord for dword: data and
                    // MultiString for hex(7): data.
                    key.SetValue(valueEntry.Name, valueEntry.Value, valueEntry.Kind);
                    break;

                case RegistryOperation.Remove:
                    // Passing false turns the removal of a value that is absent into a no-op
                    // instead of an error.
                    key.DeleteValue(valueEntry.Name, false);
                    break;

                default:
                    throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Registry operation '{0}' not supported.", valueEntry.Operation));
            }
        }

        #endregion

        #region Export

        public static void ExportProcessKeys(IEnumerable<RegistryKeyEntry> keyEntryCollection, RegistryFileFormatter targetFormatter)
        {
            // The header is written even when no key ends up being exported.
            targetFormatter.WriteHeader();
            foreach (RegistryKeyEntry keyEntry in keyEntryCollection)
            {
                ExportProcessKey(keyEntry, targetFormatter);
            }
        }

        private static void ExportProcessKey(RegistryKeyEntry keyEntry, RegistryFileFormatter targetFormatter)
        {
            // Removal entries in a template produce no output.
            if (keyEntry.Operation == RegistryOperation.Remove)
            {
                return;
            }

            // Keys missing from the registry are skipped without any output, so the export lists
            // only keys that exist.
            if (KeyExists(keyEntry.Hive, keyEntry.Name))
            {
                targetFormatter.WriteKey(keyEntry.Hive, keyEntry.Name);

                RegistryKey rootKey = RegistryUtility.GetRootKey(keyEntry.Hive);
                using (RegistryKey key = rootKey.OpenSubKey(keyEntry.Name))
                {
                    string[] valueNames = key.GetValueNames();
                    // Sorted so that the default value (@) comes first, where the file syntax wants it.
                    Array.Sort(valueNames, StringComparer.Ordinal);

                    foreach (string name in valueNames)
                    {
                        RegistryValueKind registryValueKind = key.GetValueKind(name);
                        // Read as stored, so an expandable string keeps its placeholders.
                        object value = key.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames);

                        targetFormatter.WriteValue(name, value, registryValueKind);
                    }
                }
            }
        }

        private static bool KeyExists(RegistryHive hive, string name)
        {
            // Opens the key read-only and disposes it at once, because only whether it exists
            // matters.
            RegistryKey rootKey = RegistryUtility.GetRootKey(hive);
            using (RegistryKey key = rootKey.OpenSubKey(name))
            {
                return key != null;
            }
        }

        #endregion
    }
}
