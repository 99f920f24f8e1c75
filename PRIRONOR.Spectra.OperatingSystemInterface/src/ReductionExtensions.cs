using System.Globalization;
using GoldParser;

namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    /// <summary>
    /// Reads the data of a reduction's tokens: the text of a terminal, or what was made of a
    /// nonterminal's reduction.
    /// </summary>
    internal static class ReductionExtensions
    {
        public static T GetData<T>(this Reduction reduction, int index)
        {
            return (T)reduction[index].Data;
        }

        /// <summary>
        /// A string literal without its quotes; an escaped quote becomes a quote.
        /// </summary>
        public static string GetUnquotedString(this Reduction reduction, int index)
        {
            string literal = reduction.GetData<string>(index);
            return literal.Substring(1, literal.Length - 2).Replace("\\\"", "\"");
        }

        /// <summary>
        /// A hex literal as a 32-bit value; ffffffff gives -1.
        /// </summary>
        public static int GetInteger(this Reduction reduction, int index)
        {
            return unchecked((int)uint.Parse(reduction.GetData<string>(index), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
        }

        public static byte GetByte(this Reduction reduction, int index)
        {
            return byte.Parse(reduction.GetData<string>(index), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }
    }
}
