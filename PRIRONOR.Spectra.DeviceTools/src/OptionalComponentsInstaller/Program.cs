/*
 * Finds installable components as the subdirectories of the search path from the parsed arguments,
 * then installs them either from an interactive prompt or, in silent mode, from the component
 * names in the arguments. Main runs the parse and the search before either mode, so both modes
 * work on the shared static list, which holds at least one entry whenever they run. The static
 * ExitCode counts failures across all steps and becomes the process exit code. Reboot, factory
 * reset and listing go through services fetched from OperatingSystemServicesLocator on each call.
 */
namespace PRIRONOR.Spectra.DeviceTools.OptionalComponentsInstaller
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using PRIRONOR.Spectra.BaseFramework;
    using PRIRONOR.Spectra.OperatingSystemInterface;

    /// <summary>
    /// Main class
    /// </summary>
    internal static class Program
    {
        private const string ExitString = "e";
        private const string RebootString = "r";
        private const string FactoryResetString = "f";
        private const string ListInstalledString = "l";

        /// <summary>
        /// Filled once by Main before either mode runs; the interactive prompt uses each entry's
        /// index in this list as its selection number.
        /// </summary>
        private static List<OptionalComponent> _optionalComponents;

        /// <summary>Gets the exit code.</summary>
        private static int ExitCode { get; set; }

        /// <summary>
        /// Main entry point.
        /// </summary>
        /// <param name="args">Passed arguments.</param>
        /// <returns>Number of failures; 0 on success.</returns>
        public static int Main(string[] args)
        {
            // Parsing must come first, because every later step reads ShowHelp, Silent, SearchPath
            // and the other parsed values from Arguments.Instance.
            Arguments.Instance.Parse(args);

            UserInterface.PrintHeader("Optional Components Installer", true);

            if (!Arguments.Instance.ShowHelp)
            {
                _optionalComponents = SearchOptionalComponents();

                // Neither mode runs with an empty list, so the prompt's range 0 to Count-1 is
                // never empty.
                if (_optionalComponents.Count > 0)
                {
                    if (!Arguments.Instance.Silent)
                    {
                        ProcessUserInput();
                    }
                    else
                    {
                        ProcessArguments();
                    }
                }
                else
                {
                    ExitCode++;
                    Console.WriteLine(StringHelper.Format("No optional components found under {0}", Arguments.Instance.SearchPath));
                }
            }
            else
            {
                Arguments.Instance.PrintHelp();
            }

            UserInterface.PrintFooter();

            return ExitCode;
        }

        /// <summary>
        /// Searches in a directory for directories (optional components)
        /// </summary>
        /// <returns>List of components or an empty list</returns>
        private static List<OptionalComponent> SearchOptionalComponents()
        {
            // A missing search path is not an error here; it leaves the list empty, and Main then
            // counts that as one failure.
            var components = new List<OptionalComponent>();

            if (Directory.Exists(Arguments.Instance.SearchPath))
            {
                // Only immediate subdirectories count, and each becomes one component named after
                // its last path segment.
                var directories = Directory.GetDirectories(Arguments.Instance.SearchPath);
                foreach (var dir in directories)
                {
                    components.Add(new OptionalComponent(dir));
                }
            }

            return components;
        }

        /// <summary>
        /// The normal mode without any specific arguments
        /// </summary>
        private static void ProcessUserInput()
        {
            foreach (var component in _optionalComponents)
            {
                // IndexOf finds each component's position, so the printed numbers match the
                // indexes SelectComponent accepts.
                Console.WriteLine(StringHelper.Format("[{0}] - {1}", _optionalComponents.IndexOf(component), component.Name));
            }

            // Installs one component per valid selection and stops when SelectComponent returns
            // null on exit or end of input.
            for (OptionalComponent component = SelectComponent(); component != null; component = SelectComponent())
            {
                InstallComponent(component);
            }
        }

        /// <summary>
        /// The silent mode with arguments
        /// </summary>
        private static void ProcessArguments()
        {
            // Fixed order: factory reset, then installs, then listing, then reboot, whatever the
            // order of the arguments.
            if (Arguments.Instance.FactoryReset)
            {
                ExecuteFactoryReset();
            }

            foreach (var componentName in Arguments.Instance.Components)
            {
                // Names match case-insensitively; a name with no matching directory is skipped
                // without changing ExitCode.
                var component = _optionalComponents.FirstOrDefault(obj => string.Equals(obj.Name, componentName, StringComparison.OrdinalIgnoreCase));
                if (component != null)
                {
                    InstallComponent(component);
                }
            }

            if (Arguments.Instance.List)
            {
                ExecuteListInstalled();
            }

            if (Arguments.Instance.Reboot)
            {
                ExecuteReboot();
            }
        }

        /// <summary>
        /// Prompts for entering component's index.
        /// </summary>
        /// <returns>Optional Component object</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "ok here")]
        private static OptionalComponent SelectComponent()
        {
            OptionalComponent component = null;
            // Loops until a valid index is entered; only exit or end of input leaves early with
            // null.
            while (component == null)
            {
                Console.Write(StringHelper.Format("\n'0'-'{0}' = install component, '{1}' = exit, '{2}' = factory reset, '{3}' = reboot,\n'{4}' = list installed: ", _optionalComponents.Count - 1, ExitString, FactoryResetString, RebootString, ListInstalledString));
                var input = Console.ReadLine();
                // ReadLine returns null at end of input, such as redirected input running out,
                // which ends the prompt like the exit command.
                if (input == null || input.Equals(ExitString))
                {
                    return null;
                }

                // These command comparisons are ordinal and case-sensitive, so "E" or "R" are not
                // commands.
                if (input.Equals(RebootString))
                {
                    ExecuteReboot();
                }

                if (input.Equals(FactoryResetString))
                {
                    ExecuteFactoryReset();
                }

                if (input.Equals(ListInstalledString))
                {
                    ExecuteListInstalled();
                }
                else
                {
                    try
                    {
                        // Negative or non-numeric input makes uint.Parse throw; an in-range number
                        // is cast and used as the index. With three components, "2" selects the
                        // third, while "3" makes the indexer throw. All of these end in the catch
                        // below and prompt again.
                        var selectedIndex = (int)uint.Parse(input);
                        component = _optionalComponents[selectedIndex];
                    }
                    catch (Exception)
                    {
                        ReportWrongInput();
                    }
                }
            }

            return component;
        }

        /// <summary>
        /// Installs the selected Optional Component
        /// </summary>
        /// <param name="component">Selected Optional Component</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "ok here")]
        private static void InstallComponent(OptionalComponent component)
        {
            try
            {
                // The search path is checked again before each install, so if it disappears after
                // the search, that install counts as a failure instead of running.
                if (Directory.Exists(Arguments.Instance.SearchPath))
                {
                    component.Install();
                    Console.WriteLine("Installation of '{0}' finished.", component.Name);
                }
                else
                {
                    ExitCode++;
                    Console.WriteLine("Check USB disk.");
                }
            }
            catch (Exception e)
            {
                // Any exception from the install service is counted and printed, so the prompt
                // loop or the argument loop goes on to the next component.
                ExitCode++;
                Console.WriteLine("Exception during installation: " + e.Message);
            }
        }

        /// <summary>
        /// Executes a factory reset.
        /// </summary>
        private static void ExecuteFactoryReset()
        {
            Console.WriteLine("Executing factory reset and rebooting device...");
            IOperatingSystemImageInstallerService osService = OperatingSystemServicesLocator.Current.GetInstance<IOperatingSystemImageInstallerService>();
            // The reset keeps optional components, as the RestoreWithOptionalComponents value
            // selects.
            osService.FactoryReset(FactoryReset.RestoreWithOptionalComponents);
        }

        /// <summary>
        /// Executes a reboot.
        /// </summary>
        private static void ExecuteReboot()
        {
            Console.WriteLine("Rebooting device...");
            IOperatingSystemImageInstallerService osService = OperatingSystemServicesLocator.Current.GetInstance<IOperatingSystemImageInstallerService>();
            osService.Reboot();
        }

        /// <summary>
        /// Lists the installed optional components.
        /// </summary>
        private static void ExecuteListInstalled()
        {
            IOptionalComponentsInstallerService installer = OperatingSystemServicesLocator.Current.GetInstance<IOptionalComponentsInstallerService>();
            Console.WriteLine("Installed optional components:");
            // Names are printed sorted by the default string comparer, not in the order the
            // service returns them.
            foreach (var item in installer.InstalledOptionalComponents.OrderBy(s => s))
            {
                Console.WriteLine("  - {0}", item);
            }
        }

        /// <summary>
        /// Reports a wrong input on console.
        /// </summary>
        private static void ReportWrongInput()
        {
            Console.Write("\nWrong format! Try again: ");
        }
    }
}
