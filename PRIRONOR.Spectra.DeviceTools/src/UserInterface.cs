/*
 * Prints the fixed console header and footer that frame a command-line tool's output. PrintHeader
 * can show a text logo banner, then prints the title underlined with one dash per character.
 * PrintFooter closes the output with a rule and a termination line. Neither method keeps state, so
 * calls can come in any order.
 */
namespace PRIRONOR.Spectra.DeviceTools
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Prints basic console UI elements.
    /// </summary>
    internal static class UserInterface
    {
        /// <summary>
        /// Prints the dedicated header for command line tools.
        /// </summary>
        /// <param name="title">Title to be printed</param>
        /// <param name="printSpectraHeader">If true the spectra logo is printed</param>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static void PrintHeader(string title, bool printSpectraHeader)
        {
            if (printSpectraHeader)
            {
                System.Console.WriteLine();
                // Each doubled backslash in these literals prints one backslash, so the banner
                // lines are all the same printed width.
                System.Console.WriteLine("// ==========================================================================//");
                System.Console.WriteLine("//                                     ____             __                   //");
                System.Console.WriteLine("//   Sample Vendor                    / __/__  ___ ____/ /________ _         //");
                System.Console.WriteLine("//                                   _\\ \\/ _ \\/ -_) __/ __/ __/ _ `/         //");
                System.Console.WriteLine("//   support@vendor.example         /___/ .__/\\__/\\__/\\__/_/  \\_,_/          //");
                System.Console.WriteLine("//                                     /_/                                   //");
                System.Console.WriteLine("// ==========================================================================//");
            }

            // The title must not be null: the concatenation accepts null, but reading its Length
            // below would throw.
            System.Console.WriteLine("\n" + title);
            // Writes one dash per title character, so "Optional Components Installer" (29
            // characters) gets 29 dashes.
            for (int i = 0; i < title.Length; i++)
            {
                System.Console.Write("-");
            }

            System.Console.WriteLine();
        }

        /// <summary>
        /// Prints the dedicated footer for command line tools.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static void PrintFooter()
        {
            // The leading and trailing blank lines keep the footer apart from the tool's last
            // output and from the next shell prompt.
            System.Console.WriteLine();
            System.Console.WriteLine("----------------------");
            System.Console.WriteLine("Application terminated");
            System.Console.WriteLine();
        }
    }
}
