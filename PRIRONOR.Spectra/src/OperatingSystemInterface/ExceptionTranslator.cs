using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using PRIRONOR.Spectra.DdkWrapper;

namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    /// <summary>
    /// Turns a Win32 error code into the exception it stands for.
    /// </summary>
    internal static class ExceptionTranslator
    {
        /// <summary>
        /// Throws the exception for the last Win32 error of the calling thread.
        /// </summary>
        public static void ThrowFromLastWin32Error()
        {
            ThrowFrom(Marshal.GetLastWin32Error());
        }

        /// <summary>
        /// Throws the exception for the given Win32 error code.
        /// </summary>
        /// <param name="errorCode">The Win32 error code.</param>
        public static void ThrowFrom(int errorCode)
        {
            switch (errorCode)
            {
                case NativeErrorCode.OutOfMemory:
                    throw new OutOfMemoryException();
                case NativeErrorCode.InvalidHandle:
                    throw new ArgumentException(new Win32Exception(errorCode).Message);
                case NativeErrorCode.NotSupported:
                    throw new NotSupportedException();
                case NativeErrorCode.WaitTimeout:
                case NativeErrorCode.Timeout:
                    throw new TimeoutException();
                case NativeErrorCode.PipeNotConnected:
                    throw new IOException(new Win32Exception(errorCode).Message, errorCode);
                default:
                    throw new Win32Exception(errorCode);
            }
        }
    }
}
