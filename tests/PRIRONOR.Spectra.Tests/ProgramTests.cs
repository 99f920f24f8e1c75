/*
 * Runs OptionalComponentsInstaller.exe and SaveRegistry.exe as child processes, passing arguments
 * and standard input and collecting the exit code, standard output and standard error. The checks
 * then read copied files under the device root folder and versions recorded under
 * SOFTWARE\PRIRONOR\OptionalComponents. Device commands show up as "device: ..." lines on the
 * child's standard error.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace PRIRONOR.Spectra.Tests
{
    /// <summary>
    /// Runs the two programs as their user does: under mono, from a folder that stands for the
    /// device's root, with the registry in the tests' own folder.
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// Each test instance gets new folders, so runs do not see each other's device root or
        /// components.
        /// </summary>
        private readonly string _deviceRoot = TestRegistry.NewFolder();
        private readonly string _components = TestRegistry.NewFolder();

        public ProgramTests()
        {
            TestRegistry.Use();
        }

        private class Run
        {
            public int ExitCode;
            public string Output;
            public string Errors;
        }

        private Run Start(string program, string arguments, string input = "")
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, program);
            // The path is quoted so that a base directory containing spaces stays one argument.
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments)
            {
                WorkingDirectory = _deviceRoot,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            // MONO_REGISTRY_PATH makes the child use the tests' registry folder.
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = TestRegistry.Folder;
            return Finish(Process.Start(start), input);
        }

        private static Run Finish(Process process, string input)
        {
            // Input is written and the stream closed first, so a program reading its input sees
            // the end after the given lines.
            process.StandardInput.Write(input);
            process.StandardInput.Close();
            string errors = null;
            // Standard error is drained on another thread while standard output is read here;
            // reading one to its end before the other can deadlock once the child fills the unread
            // pipe.
            var errorReader = new System.Threading.Thread(() => errors = process.StandardError.ReadToEnd());
            errorReader.Start();
            string output = process.StandardOutput.ReadToEnd();
            // The 60 second bound turns a hung child into a test failure.
            Assert.True(process.WaitForExit(60000));
            errorReader.Join();
            return new Run { ExitCode = process.ExitCode, Output = output, Errors = errors };
        }

        private string Component(string name)
        {
            string folder = Path.Combine(_components, name);
            Directory.CreateDirectory(Path.Combine(folder, "Files", "Program Files"));
            File.WriteAllText(Path.Combine(folder, "Files", "Program Files", name + ".txt"), name);
            return folder;
        }

        private static string RecordedVersion(string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\PRIRONOR\OptionalComponents"))
            {
                // Returns null when the key is missing or the value is not a string.
                return key == null ? null : key.GetValue(name) as string;
            }
        }

        [Fact]
        public void InstallerInteractiveInstallsTheChosenComponentListsItAndRejectsOtherInput()
        {
            string name = "interactive" + Guid.NewGuid().ToString("N");
            Component(name);

            // The input picks entry 0 (the only component), lists, sends x, which is rejected,
            // then sends e, after which the program prints "Application terminated".
            Run run = Start("OptionalComponentsInstaller.exe", "/path:\"" + _components + "\"", "0\nl\nx\ne\n");

            Assert.Equal(0, run.ExitCode);
            Assert.Contains("[0] - " + name, run.Output);
            Assert.Contains("Installation of '" + name + "' finished.", run.Output);
            // Listing prints a heading followed by one "  - name" line per installed component.
            Assert.Contains("Installed optional components:\n  - ", run.Output);
            Assert.Contains("  - " + name + "\n", run.Output);
            Assert.Contains("Wrong format! Try again:", run.Output);
            Assert.Contains("Application terminated", run.Output);
            Assert.Equal(name, File.ReadAllText(Path.Combine(_deviceRoot, "Program Files", name + ".txt")));
            Assert.NotNull(RecordedVersion(name));
        }

        [Fact]
        public void InstallerSilentRunsItsStepsInTheFixedOrder()
        {
            // Only the first of these two components is installed; the second stays uncopied and
            // unrecorded.
            string installed = "b" + Guid.NewGuid().ToString("N");
            string other = "a" + Guid.NewGuid().ToString("N");
            Component(installed);
            Component(other);

            // The name is given in upper case and the unknown /install:nosuch comes first, yet the
            // exit code is 0. The steps run in a fixed order whatever the argument order: factory
            // reset, install, list, reboot.
            Run run = Start("OptionalComponentsInstaller.exe",
                "/SILENT /reboot /list /install:nosuch /install:" + installed.ToUpperInvariant() + " /factoryreset /path:\"" + _components + "\"");

            Assert.Equal(0, run.ExitCode);
            Assert.True(File.Exists(Path.Combine(_deviceRoot, "Program Files", installed + ".txt")));
            Assert.False(File.Exists(Path.Combine(_deviceRoot, "Program Files", other + ".txt")));
            Assert.Null(RecordedVersion(other));
            int reset = run.Output.IndexOf("Executing factory reset", StringComparison.Ordinal);
            int install = run.Output.IndexOf("Installation of '" + installed + "' finished.", StringComparison.Ordinal);
            int list = run.Output.IndexOf("  - " + installed, StringComparison.Ordinal);
            int reboot = run.Output.IndexOf("Rebooting device...", StringComparison.Ordinal);
            Assert.True(reset >= 0 && reset < install && install < list && list < reboot);
            // Only the reset and the reboot reach the device, with the reset first.
            Assert.Equal("device: OssControlFactoryReset 2 0\ndevice: OssControlReboot 0\n", run.Errors);
        }

        [Fact]
        public void InstallerCountsEachFailedInstallInItsExitCode()
        {
            File.WriteAllText(Path.Combine(Component("broken1"), "install.reg"), "not a registry file");
            // Two malformed registry files; the exit code of 2 shows one count per failed install.
            File.WriteAllText(Path.Combine(Component("broken2"), "install.reg"), "REGEDIT4\n[");

            Run run = Start("OptionalComponentsInstaller.exe", "/silent /install:broken1 /install:broken2 /path:\"" + _components + "\"");

            Assert.Equal(2, run.ExitCode);
            Assert.Contains("Exception during installation: Syntax Error near line 1, column 1", run.Output);
        }

        [Fact]
        public void InstallerWithoutComponentFoldersFailsOnce()
        {
            // The device root holds no component folders, which counts as a single failure.
            Run run = Start("OptionalComponentsInstaller.exe", "/silent /path:\"" + _deviceRoot + "\"");

            Assert.Equal(1, run.ExitCode);
            Assert.Contains("No optional components found under " + _deviceRoot, run.Output);
        }

        /// <summary>
        /// Both /? and an unknown switch print the usage and exit 0; the /install after them is not
        /// run, so nothing is copied.
        /// </summary>
        [Theory]
        [InlineData("/?")]
        [InlineData("/unknown")]
        public void InstallerHelpPrintsTheUsageAndInstallsNothing(string argument)
        {
            Component("helped");

            Run run = Start("OptionalComponentsInstaller.exe", argument + " /silent /install:helped /path:\"" + _components + "\"");

            Assert.Equal(0, run.ExitCode);
            Assert.Contains("Usage: OptionalComponentsInstaller", run.Output);
            Assert.Contains("/install:<name>", run.Output);
            Assert.DoesNotContain("Installation of", run.Output);
            Assert.False(Directory.Exists(Path.Combine(_deviceRoot, "Program Files")));
        }

        /// <summary>
        /// The expected flush lines, one per root key, in this order.
        /// </summary>
        private const string FourFlushes = "device: RegFlushKey HKEY_CLASSES_ROOT\ndevice: RegFlushKey HKEY_CURRENT_USER\n" +
            "device: RegFlushKey HKEY_LOCAL_MACHINE\ndevice: RegFlushKey HKEY_USERS\n";

        [Fact]
        public void SaveRegistrySilentFlushesTheFourRootKeysWithoutAMessageBox()
        {
            // No display is given: a message box would fail the run.
            Run run = Start("SaveRegistry.exe", "/SILENT");

            Assert.Equal(0, run.ExitCode);
            Assert.Equal(FourFlushes, run.Errors);
        }

        [Fact]
        public void SaveRegistryConfirmsInAMessageBox()
        {
            // Under a virtual display: waits for the program's message box, then closes it.
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SaveRegistry.exe");
            // The shell starts the program in the background and waits with xdotool until a
            // visible window titled exactly SaveRegistry exists. It then prints "box shown" to
            // standard error, presses Return a second later, and waits for the program so that its
            // exit status becomes the shell's.
            string script = "mono \"" + exe + "\" & pid=$!; " +
                "xdotool search --sync --onlyvisible --name '^SaveRegistry$' >/dev/null && echo 'box shown' >&2; " +
                "sleep 1; xdotool key Return; wait $pid";
            // xvfb-run -a picks a free display; single quotes in the script are rewritten as '\''
            // so they survive inside the single-quoted sh -c argument.
            var start = new ProcessStartInfo("xvfb-run", "-a sh -c '" + script.Replace("'", "'\\''") + "'")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };

            Run run = Finish(Process.Start(start), "");

            Assert.Equal(0, run.ExitCode);
            // The flushes open standard error, ahead of "box shown", so they happen before the box
            // appears.
            Assert.StartsWith(FourFlushes, run.Errors);
            Assert.Contains("box shown\n", run.Errors);
        }
    }
}
