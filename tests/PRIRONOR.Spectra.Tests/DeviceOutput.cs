/*
 * Points this process's standard error descriptor at a temporary file while an action runs, then
 * restores it and returns the file's text. Because the swap happens at descriptor level through
 * libc, writes from native code are captured as well as managed ones.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace PRIRONOR.Spectra.Tests
{
    /// <summary>
    /// Captures the lines "device: ..." that the device stand-in prints to this process's standard
    /// error while an action runs.
    /// </summary>
    internal static class DeviceOutput
    {
        [DllImport("libc", SetLastError = true)]
        private static extern int open(string path, int flags, int mode);

        [DllImport("libc")]
        private static extern int dup(int fd);

        [DllImport("libc")]
        private static extern int dup2(int fd, int fd2);

        [DllImport("libc")]
        private static extern int close(int fd);

        public static string Capture(Action action)
        {
            string file = Path.GetTempFileName();
            int output = open(file, 0x241 /* O_WRONLY | O_CREAT | O_TRUNC */, 0x180);
            // The original descriptor 2 is duplicated first so that the finally block can put it
            // back.
            int saved = dup(2);
            dup2(output, 2);
            try
            {
                action();
            }
            finally
            {
                // This runs even when the action throws; the exception then propagates and the
                // temporary file is not deleted.
                dup2(saved, 2);
                close(saved);
                close(output);
            }
            string text = File.ReadAllText(file);
            File.Delete(file);
            return text;
        }
    }
}
