/*
 * Writes registry script text to a TextWriter the caller owns. The output is a header line, then
 * for each key a blank line and a bracketed hive and key line, then that key's values as name=data
 * lines. The formatter keeps no state besides the writer, so the order of calls sets the layout:
 * WriteHeader once, then for each key a WriteKey followed by its WriteValue calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    /// <summary>
    /// Writes keys and values in the registry script syntax that <see cref="RegistryFileParser"/> reads.
    /// </summary>
    internal class RegistryFileFormatter
    {
        #region Fields

        private readonly TextWriter _writer;

        #endregion

        #region .ctors

        public RegistryFileFormatter(TextWriter writer)
        {
            _writer = writer;
        }

        #endregion

        #region Write

        public void WriteHeader()
        {
            _writer.WriteLine("REGEDIT4");
        }

        public void WriteKey(RegistryHive hive, string name)
        {
            // First throws InvalidOperationException for a hive missing from HiveNameToEnum. An
            // empty key name writes just the hive, e.g. [HKEY_LOCAL_MACHINE].
            string hiveName = Constants.HiveNameToEnum.First(pair => pair.Value == hive).Key;
            _writer.WriteLine();
            _writer.WriteLine(string.IsNullOrEmpty(name) ? "[{0}]" : "[{0}\\{1}]", hiveName, name);
        }

        public void WriteValue(string name, object value, RegistryValueKind kind)
        {
            // Names are read back as written, only a quote is escaped; data also doubles backslashes.
            string nameText = string.IsNullOrEmpty(name) ? "@" : "\"" + name.Replace("\"", "\\\"") + "\"";

            switch (kind)
            {
                case RegistryValueKind.String:
                    _writer.WriteLine("{0}={1}", nameText, Quote((string)value));
                    break;

                case RegistryValueKind.DWord:
                    // The value is read as an int and reinterpreted as uint, so negatives print in
                    // two's complement: -1 gives dword:ffffffff and 255 gives dword:000000ff,
                    // matching how GetInteger reads it back.
                    _writer.WriteLine("{0}=dword:{1}", nameText, unchecked((uint)Convert.ToInt32(value, CultureInfo.InvariantCulture)).ToString("x8", CultureInfo.InvariantCulture));
                    break;

                case RegistryValueKind.MultiString:
                    // Strings are written quoted and comma-separated rather than as hex bytes,
                    // e.g. {"a", "b\c"} gives hex(7):"a","b\\c".
                    _writer.WriteLine("{0}=hex(7):{1}", nameText, string.Join(",", ((IEnumerable<string>)value).Select(Quote)));
                    break;

                case RegistryValueKind.Binary:
                    // Each byte becomes two lowercase hex digits, e.g. {0x0A, 0xFF} gives
                    // hex:0a,ff; an empty array gives hex: alone.
                    _writer.WriteLine("{0}=hex:{1}", nameText, string.Join(",", ((byte[])value).Select(b => b.ToString("x2", CultureInfo.InvariantCulture))));
                    break;

                default:
                    // Any other kind, such as ExpandString or QWord, throws.
                    throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Registry value kind '{0}' not supported.", kind));
            }
        }

        private static string Quote(string data)
        {
            // Backslashes are doubled before quotes are escaped, so the backslash added for a
            // quote is not doubled: a"b\ becomes "a\"b\\".
            return "\"" + data.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        #endregion
    }
}
