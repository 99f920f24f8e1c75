/*
 * Parses a registry script file once, in the constructor, into a list of key entries kept in file
 * order. The file can come from a path or from a reader the caller already has open. A file that
 * parses to no keys gives an empty list, so Keys and KeysCount never see null.
 */
using System.Collections.Generic;
using System.IO;

namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    /// <summary>
    /// The keys of a registry script file, in file order.
    /// </summary>
    internal class RegistryFile
    {
        #region Fields

        private readonly List<RegistryKeyEntry> _keys;

        #endregion

        #region .ctors

        public RegistryFile(string filePath)
        {
            // This constructor opens the reader itself and disposes it once parsing ends.
            using (StreamReader reader = new StreamReader(filePath))
            {
                _keys = Parse(reader);
            }
        }

        /// <summary>
        /// The caller's reader stays open; the caller owns it and closes it.
        /// </summary>
        public RegistryFile(TextReader reader)
        {
            _keys = Parse(reader);
        }

        #endregion

        #region Properties

        public IEnumerable<RegistryKeyEntry> Keys { get { return _keys; } }

        public int KeysCount { get { return _keys.Count; } }

        #endregion

        #region Parse

        private static List<RegistryKeyEntry> Parse(TextReader reader)
        {
            RegistryFileParser parser = new RegistryFileParser();
            // Setup runs on the new parser before Parse reads any text.
            parser.Setup();
            // A file without keys gives no list.
            return parser.Parse(reader) ?? ListExtensions.CreateEmpty<RegistryKeyEntry>();
        }

        #endregion
    }
}
