using System.Collections.Generic;

namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    /// <summary>
    /// Lists built up by the parser's reductions.
    /// </summary>
    internal static class ListExtensions
    {
        /// <summary>
        /// Adds an item to a list, creating the list where it is null.
        /// </summary>
        public static List<T> CreateOrAdd<T>(this List<T> list, T item)
        {
            List<T> result = list ?? new List<T>();
            result.Add(item);
            return result;
        }

        public static List<T> CreateEmpty<T>()
        {
            return new List<T>();
        }
    }
}
