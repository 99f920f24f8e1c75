/*
 * Describes one key of a registry file: its hive, its path below the hive root, whether it is
 * added or removed, and the values to apply in order. The parser fills the values through the
 * internal adders, with the default value first. Import and export read Hive, Name, Operation and
 * Values.
 */
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Win32;

namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    public class RegistryKeyEntry : RegistryEntry
    {
        #region Fields

        private RegistryHive _hive;
        /// <summary>
        /// Values keep the order they were added in, which is the order import applies them.
        /// </summary>
        private readonly List<RegistryValueEntry> _values = new List<RegistryValueEntry>();

        #endregion

        #region .ctors

        public RegistryKeyEntry(RegistryOperation operation, string name, RegistryHive hive)
            : base(operation, name)
        {
            _hive = hive;
        }

        #endregion

        #region Properties

        public RegistryHive Hive { get { return _hive; } }

        public IEnumerable<RegistryValueEntry> Values { get { return _values; } }

        public int ValuesCount { get { return _values.Count; } }

        #endregion

        #region Override : ToString

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "RegistryKeyEntry: Name='{0}', Hive='{1}', Operation={2}", Name, Hive, Operation);
        }

        #endregion

        #region Operations

        internal void AddValue(RegistryValueEntry value)
        {
            _values.Add(value);
        }

        internal void AddValueRange(IEnumerable<RegistryValueEntry> collection)
        {
            _values.AddRange(collection);
        }

        /// <summary>
        /// The null-tolerant forms let the parser pass a key's missing default value or missing
        /// value list without checks.
        /// </summary>
        internal void AddValueNullable(RegistryValueEntry value)
        {
            if (value != null)
            {
                AddValue(value);
            }
        }

        internal void AddValueRangeNullable(IEnumerable<RegistryValueEntry> collection)
        {
            if (collection != null)
            {
                AddValueRange(collection);
            }
        }

        #endregion
    }
}
