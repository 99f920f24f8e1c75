namespace PRIRONOR.Spectra.DeviceTools.OptionalComponentsInstaller
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// Command line arguments of the installer.
    /// </summary>
    internal class Arguments
    {
        private static readonly Arguments ArgumentsInstance = new Arguments();

        private Arguments()
        {
            this.SearchPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            this.Components = new List<string>();
        }

        /// <summary>Gets the arguments of this run.</summary>
        public static Arguments Instance
        {
            get { return ArgumentsInstance; }
        }

        /// <summary>Gets a value indicating whether the usage is shown instead of a run.</summary>
        public bool ShowHelp { get; private set; }

        /// <summary>Gets a value indicating whether the arguments are run without asking.</summary>
        public bool Silent { get; private set; }

        /// <summary>Gets the folder that holds the component folders; by default the program's folder.</summary>
        public string SearchPath { get; private set; }

        /// <summary>Gets the names of the components to install in silent mode.</summary>
        public List<string> Components { get; private set; }

        /// <summary>Gets a value indicating whether a factory reset is done in silent mode.</summary>
        public bool FactoryReset { get; private set; }

        /// <summary>Gets a value indicating whether the installed components are listed in silent mode.</summary>
        public bool List { get; private set; }

        /// <summary>Gets a value indicating whether the device reboots in silent mode.</summary>
        public bool Reboot { get; private set; }

        /// <summary>
        /// Reads the arguments, case-insensitive; an unknown one shows the help.
        /// </summary>
        /// <param name="args">Passed arguments.</param>
        public void Parse(string[] args)
        {
            foreach (string arg in args)
            {
                string lower = arg.ToLowerInvariant();
                if (lower == "/?")
                {
                    this.ShowHelp = true;
                }
                else if (lower == "/silent")
                {
                    this.Silent = true;
                }
                else if (lower == "/factoryreset")
                {
                    this.FactoryReset = true;
                }
                else if (lower == "/list")
                {
                    this.List = true;
                }
                else if (lower == "/reboot")
                {
                    this.Reboot = true;
                }
                else if (lower.StartsWith("/path:", StringComparison.Ordinal))
                {
                    this.SearchPath = arg.Substring("/path:".Length);
                }
                else if (lower.StartsWith("/install:", StringComparison.Ordinal))
                {
                    this.Components.Add(arg.Substring("/install:".Length));
                }
                else
                {
                    this.ShowHelp = true;
                }
            }
        }

        /// <summary>
        /// Prints the usage.
        /// </summary>
        public void PrintHelp()
        {
            Console.WriteLine("Usage: OptionalComponentsInstaller [/path:<folder>] [/silent [/install:<name>]... [/factoryreset] [/list] [/reboot]]");
            Console.WriteLine();
            Console.WriteLine("  /?               Shows this help.");
            Console.WriteLine("  /path:<folder>   Folder that holds the optional component folders (default: the program's folder).");
            Console.WriteLine("  /silent          Runs the following arguments without asking, in this order:");
            Console.WriteLine("  /factoryreset    Resets the device to its factory state, keeping the optional components.");
            Console.WriteLine("  /install:<name>  Installs the component folder <name>; may be repeated.");
            Console.WriteLine("  /list            Lists the installed optional components.");
            Console.WriteLine("  /reboot          Reboots the device.");
        }
    }
}
