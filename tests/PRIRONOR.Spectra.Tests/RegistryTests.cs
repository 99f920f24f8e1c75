/*
 * Drives the registry service through its registry-file text format against a registry redirected
 * by TestRegistry, checking the results with Microsoft.Win32 directly. The import test applies one
 * file over state left by another, the export test round-trips through ImportFile, and the error
 * test checks the line and column in the exception message. Each test works under a fresh
 * GUID-named key so runs do not see each other's data.
 */
using System;
using System.IO;
using Microsoft.Win32;
using PRIRONOR.Spectra.OperatingSystemInterface;
using Xunit;

namespace PRIRONOR.Spectra.Tests
{
    public class RegistryTests
    {
        private readonly IRegistryManipulationService _service;

        public RegistryTests()
        {
            // Must run before the service or Registry is touched: calling it runs TestRegistry's
            // static constructor, which points MONO_REGISTRY_PATH at a temporary folder.
            TestRegistry.Use();
            _service = OperatingSystemServicesLocator.Current.GetInstance<IRegistryManipulationService>();
        }

        [Fact]
        public void ImportAddsKeysAndValuesAndDeletesWhatTheFileRemoves()
        {
            string key = @"SOFTWARE\SpectraTest\" + Guid.NewGuid().ToString("N");
            // Seeds the value Gone and the subkey Old that the second file removes; this file uses
            // CRLF endings and a comment line, the second plain LF.
            _service.ImportFile(new StringReader(
                "REGEDIT4\r\n" +
                "; prepared state\r\n" +
                "[HKEY_LOCAL_MACHINE\\" + key + "]\r\n" +
                "\"Gone\"=\"x\"\r\n" +
                "[HKEY_LOCAL_MACHINE\\" + key + "\\Old]\r\n" +
                "\"v\"=\"1\"\r\n"));

            // Covers the default value (@), escaped backslashes and quotes, dword hex, hex(7) as
            // quoted strings and hex bytes each continued onto the next line by a trailing
            // backslash, =- deleting a value, [-key] deleting a key, and a second hive.
            _service.ImportFile(new StringReader(
                "REGEDIT4\n\n" +
                "[HKEY_LOCAL_MACHINE\\" + key + "]\n" +
                "@=\"default\"\n" +
                "\"Path\"=\"C:\\\\dir \\\"q\\\"\"\n" +
                "\"Count\"=dword:0000001a\n" +
                "\"Minus\"=dword:ffffffff\n" +
                "\"List\"=hex(7):\"a\",\\\n    \"\\\\\\\\b\\\\c\"\n" +
                "\"Blob\"=hex:01,ff,\\\n  10\n" +
                "\"Gone\"=-\n\n" +
                "[-HKEY_LOCAL_MACHINE\\" + key + "\\Old]\n" +
                "[HKEY_CLASSES_ROOT\\" + key + "]\n" +
                "\"Other\"=\"hive\""));

            using (RegistryKey written = Registry.LocalMachine.OpenSubKey(key))
            {
                Assert.Equal("default", written.GetValue(""));
                Assert.Equal("C:\\dir \"q\"", written.GetValue("Path"));
                // dword:0000001a is 0x1a = 26.
                Assert.Equal(26, written.GetValue("Count"));
                // ffffffff comes back as -1 because a DWORD is read as a signed int.
                Assert.Equal(-1, written.GetValue("Minus"));
                // In the file text \\\\b\\c each doubled backslash decodes to one, giving \\b\c.
                Assert.Equal(new[] { "a", "\\\\b\\c" }, (string[])written.GetValue("List"));
                Assert.Equal(new byte[] { 1, 255, 16 }, (byte[])written.GetValue("Blob"));
                Assert.Null(written.GetValue("Gone"));
                Assert.Null(written.OpenSubKey("Old"));
            }
            using (RegistryKey other = Registry.ClassesRoot.OpenSubKey(key))
            {
                Assert.Equal("hive", other.GetValue("Other"));
            }
        }

        [Fact]
        public void ExportWritesTheTemplateKeysCurrentValuesInAFileThatImportsBack()
        {
            string key = @"SOFTWARE\SpectraTest\" + Guid.NewGuid().ToString("N");
            using (RegistryKey created = Registry.LocalMachine.CreateSubKey(key))
            {
                created.SetValue("", "def");
                created.SetValue("S", "a\\b\"c");
                created.SetValue("D", 7, RegistryValueKind.DWord);
                created.SetValue("M", new[] { "x", "y" }, RegistryValueKind.MultiString);
                created.SetValue("B", new byte[] { 0xab, 0 }, RegistryValueKind.Binary);
            }
            // The second section names a key that does not exist, and the export must leave it
            // out.
            string template = "REGEDIT4\n[HKEY_LOCAL_MACHINE\\" + key + "]\n[HKEY_LOCAL_MACHINE\\SOFTWARE\\SpectraTest\\Missing]\n";

            var exported = new StringWriter();
            _service.ExportFile(new StringReader(template), exported);
            Assert.DoesNotContain("Missing", exported.ToString());

            // Deleting the key first means only the reimported file can recreate these values.
            Registry.LocalMachine.DeleteSubKeyTree(key);
            _service.ImportFile(new StringReader(exported.ToString()));

            using (RegistryKey imported = Registry.LocalMachine.OpenSubKey(key))
            {
                Assert.Equal("def", imported.GetValue(""));
                Assert.Equal("a\\b\"c", imported.GetValue("S"));
                Assert.Equal(7, imported.GetValue("D"));
                Assert.Equal(new[] { "x", "y" }, (string[])imported.GetValue("M"));
                Assert.Equal(new byte[] { 0xab, 0 }, (byte[])imported.GetValue("B"));
            }
        }

        /// <summary>
        /// Columns count from 1 and point at the first character that cannot be parsed: "v"=dword:
        /// ends at column 10, so the missing digits are at 11, and ? is the fifth character.
        /// </summary>
        [Theory]
        [InlineData("REGEDIT4\n[HKEY_LOCAL_MACHINE\\A]\n\"v\"=dword:\n", 3, 11)]
        [InlineData("REGEDIT4\n[HKEY_LOCAL_MACHINE\\A]\n\"v\"=?\n", 3, 5)]
        public void SyntaxErrorNamesLineAndColumn(string text, int line, int column)
        {
            var error = Assert.Throws<RegistryFileSyntaxException>(() => _service.ImportFile(new StringReader(text)));
            Assert.Contains("line " + line + ", column " + column + ":", error.Message);
        }

        [Fact]
        public void FileWithoutKeysChangesNothingAndExportsNothing()
        {
            _service.ImportFile(new StringReader("REGEDIT4\n; nothing\n"));
            string output = Path.Combine(TestRegistry.NewFolder(), "out.reg");
            string template = Path.Combine(TestRegistry.NewFolder(), "template.reg");
            File.WriteAllText(template, "REGEDIT4\n");
            _service.ExportFile(template, output);
            Assert.False(File.Exists(output));
        }
    }
}
