/*
 * Works with the USB function keyboard: reports whether it is connected, lists its keyboard
 * layouts and sends strings. Both send methods share one encoding path. Escape sequences written
 * as a backslash and a letter become control characters, the text is ASCII-encoded, and a zero
 * byte is appended before the native call.
 */
namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;

#pragma warning disable 1591
    internal class UsbFunctionService : IUsbFunctionService
    {
        /// <summary>
        /// A single NUL byte, appended to every outgoing string.
        /// </summary>
        private byte[] zeroTerminator = Encoding.ASCII.GetBytes("\0");

        public bool IsKeyboardConnected
        {
            get
            {
                bool isConnected = false;
                bool success = DdkWrapper.NativeMethods.OssUsbFnKeyboardIsConnected(ref isConnected);
                if (!success)
                {
                    ExceptionTranslator.ThrowFromLastWin32Error();
                }

                return isConnected;
            }
        }

        public Collection<int> AvailableKeyboardLayouts
        {
            get
            {
                // A one-element buffer with a count of 0 serves as the first probe. On an
                // insufficient-buffer error, the array is resized to the count that call reported
                // and the call is made again.
                int[] availableLayouts = new int[1];
                int numberOfAvailableLayouts = 0;

                bool success = DdkWrapper.NativeMethods.OssUsbFnGetAvailableInputLocales(availableLayouts, ref numberOfAvailableLayouts);
                if (!success && Marshal.GetLastWin32Error() == DdkWrapper.NativeErrorCode.InsufficientBuffer)
                {
                    availableLayouts = new int[numberOfAvailableLayouts];
                    success = DdkWrapper.NativeMethods.OssUsbFnGetAvailableInputLocales(availableLayouts, ref numberOfAvailableLayouts);
                }

                if (!success)
                {
                    ExceptionTranslator.ThrowFromLastWin32Error();
                }
                
                // The collection holds only the number of layouts the call reported.
                return new Collection<int>(availableLayouts.Take(numberOfAvailableLayouts).ToList());
            }
        }

        public bool SendAlphanumericString(string alphanumericValue, int localeId)
        {
            // Only the literal two-character sequences backslash-r, backslash-n and backslash-t
            // are replaced. For example, the characters a, backslash, n, b become a, line feed, b.
            // A null string throws NullReferenceException here.
            var modifiedValue = alphanumericValue.Replace("\\r", "\r");
            modifiedValue = modifiedValue.Replace("\\n", "\n");
            modifiedValue = modifiedValue.Replace("\\t", "\t");

            // Encoding.ASCII turns any character above 127 into a question mark. The length passed
            // includes the terminator, so abc is sent as 4 bytes.
            byte[] alphanumericBytes = Encoding.ASCII.GetBytes(modifiedValue);
            alphanumericBytes = alphanumericBytes.Concat(this.zeroTerminator).ToArray();
            bool success = DdkWrapper.NativeMethods.OssUsbFnSendAlphanumericString(alphanumericBytes, alphanumericBytes.Length, localeId);
            if (!success)
            {
                ExceptionTranslator.ThrowFromLastWin32Error();
            }

            return success;
        }

        public bool SendNumericString(string numericValue, int localeId)
        {
            // Uses the same escape, encoding and terminator steps as SendAlphanumericString, but
            // sends through the numeric native call.
            var modifiedValue = numericValue.Replace("\\r", "\r");
            modifiedValue = modifiedValue.Replace("\\n", "\n");
            modifiedValue = modifiedValue.Replace("\\t", "\t");

            byte[] numericBytes = Encoding.ASCII.GetBytes(modifiedValue);
            numericBytes = numericBytes.Concat(this.zeroTerminator).ToArray();
            bool success = DdkWrapper.NativeMethods.OssUsbFnSendNumericString(numericBytes, numericBytes.Length, localeId);
            if (!success)
            {
                ExceptionTranslator.ThrowFromLastWin32Error();
            }

            return success;
        }
    }
}
