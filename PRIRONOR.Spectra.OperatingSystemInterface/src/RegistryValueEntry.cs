/*
 * Holds one registry value from a file: its name, its data, its kind, and whether it is set or
 * deleted. The parser creates it with an empty name and assigns the name when the enclosing value
 * or default-value production is reduced.
 */
using System.Globalization;
using Microsoft.Win32;

namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    public class RegistryValueEntry : RegistryEntry
    {
        #region Fields

        private readonly object _value;
        private readonly RegistryValueKind _kind;

        #endregion

        #region .ctors

        /// <summary>
        /// Used for deleted values. It has no data and kind Unknown, because deletion needs only
        /// the name.
        /// </summary>
        internal RegistryValueEntry(RegistryOperation operation)
            : base(operation, string.Empty)
        {
            _kind = RegistryValueKind.Unknown;
        }

        internal RegistryValueEntry(RegistryOperation operation, object value, RegistryValueKind kind)
            : base(operation, string.Empty)
        {
            _value = value;
            _kind = kind;
        }

        public RegistryValueEntry(RegistryOperation operation, string name, object value, RegistryValueKind kind)
            : base(operation, name)
        {
            _value = value;
            _kind = kind;
        }

        #endregion

        #region Properties

        public object Value { get { return _value; } }

        public RegistryValueKind Kind { get { return _kind; } }

        #endregion

        #region Override : ToString

        public override string ToString()
        {
            // The Value label prints the name, and the Data label prints the data.
            return string.Format(CultureInfo.InvariantCulture, "RegistryValueEntry: Value='{0}', Data='{1}', Type={2}, Operation={3}", Name, Value, Kind, Operation);
        }

        #endregion
    }
}
