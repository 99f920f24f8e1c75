using System.IO;

namespace PRIRONOR.Spectra.BaseFramework
{
    /// <summary>
    /// Directory helpers.
    /// </summary>
    public static class DirectoryHelper
    {
        /// <summary>
        /// Creates a directory and its parents where they do not exist yet.
        /// </summary>
        public static void CreateDirectory(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }
    }
}
