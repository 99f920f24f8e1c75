using System.Windows.Forms;

namespace PRIRONOR.Spectra.SaveRegistry
{
    /// <summary>
    /// Command line arguments of SaveRegistry.
    /// </summary>
    internal class Arguments
    {
        private static readonly Arguments ArgumentsInstance = new Arguments();

        /// <summary>Gets the arguments of this run.</summary>
        internal static Arguments Instance
        {
            get { return ArgumentsInstance; }
        }

        /// <summary>Gets a value indicating whether the usage is shown instead of a flush.</summary>
        internal bool ShowHelp { get; private set; }

        /// <summary>Gets a value indicating whether the success message is left out.</summary>
        internal bool Silent { get; private set; }

        /// <summary>
        /// Reads the arguments, case-insensitive; an unknown one shows the help.
        /// </summary>
        internal void Parse(string[] args)
        {
            foreach (string arg in args)
            {
                if (arg.ToLowerInvariant() == "/silent")
                {
                    Silent = true;
                }
                else
                {
                    ShowHelp = true;
                }
            }
        }

        /// <summary>
        /// Shows the usage in a message box.
        /// </summary>
        internal static void PrintHelp()
        {
            MessageBox.Show(
                "Usage: SaveRegistry [/silent]\n\nWrites the registry to storage.\n\n/silent\tno message on success\n/?\tshows this help",
                "SaveRegistry", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
        }
    }
}
