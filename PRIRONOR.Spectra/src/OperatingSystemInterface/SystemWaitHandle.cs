using System;
using System.Globalization;
using System.Threading;
using PRIRONOR.Spectra.DdkWrapper;

namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    /// <summary>
    /// Provides a base class that encapsulates a Windows operating system synchronization
    /// handle.
    /// </summary>
    public abstract class SystemWaitHandle : WaitHandle
    {
        /// <summary>
        /// Return value from WaitXXX methods if they timeout.
        /// </summary>
        public const int WaitTimeout = NativeConstants.WAIT_TIMEOUT;

        /// <summary>
        /// Blocks the current thread until the current <see cref="WaitHandle"/>
        /// receives a signal with infinite timeout interval.
        /// </summary>
        public override bool WaitOne()
        {
            // Timeout.Infinite is -1, which the native wait also treats as "no timeout", so this
            // overload blocks until the handle is signaled.
            return WaitOne(Timeout.Infinite, false);
        }

        /// <summary>
        /// Blocks the current thread until the current instance receives a signal
        /// with the specified timeout interval.
        /// </summary>
        public override bool WaitOne(int millisecondsTimeout, bool exitContext)
        {
            // Note: the synchronization domain (exitContext) is not supported.
            if ((millisecondsTimeout < 0) && (millisecondsTimeout != Timeout.Infinite))
                throw new ArgumentOutOfRangeException("millisecondsTimeout");

            // Only false is accepted. True throws, because leaving a synchronization context is
            // not carried out here.
            if (exitContext)
                throw new ArgumentException(null, "exitContext");

            // The handle is read at call time. After a derived Close replaces it with
            // InvalidHandle, the native wait is given that value.
            int waitResult = NativeMethods.WaitForSingleObject(this.Handle, millisecondsTimeout);

            // Only a signaled object counts as success.
            if (waitResult == NativeConstants.WAIT_OBJECT_0)
                return true;

            // Any other result returns false without an exception: WaitTimeout, an abandoned wait,
            // or a failed wait.
            return false;
        }

        /// <summary>
        /// Blocks the current thread until any one of the specified WaitHandles receives a signal.
        /// </summary>
        public static int WaitAny(SystemWaitHandle[] waitHandles)
        {
            return WaitForMultipleObjects(waitHandles, Timeout.Infinite);
        }

        /// <summary>
        /// Blocks the current thread until any one of the specified WaitHandles receives a signal.
        /// </summary>
        public static int WaitAny(SystemWaitHandle[] waitHandles, int millisecondsTimeout)
        {
            return WaitForMultipleObjects(waitHandles, millisecondsTimeout);
        }

        /// <summary>
        /// Helper method to perform common verification steps for WaitAny.
        /// </summary>
        private static int WaitForMultipleObjects(SystemWaitHandle[] waitHandles, int millisecondsTimeout)
        {
            // Validate that waitHandles is not null and contains non-null elements.
            if (waitHandles == null)
                throw new ArgumentNullException("waitHandles");

            // An empty array is rejected here, before any native call.
            if (waitHandles.Length == 0)
                throw new ArgumentOutOfRangeException("waitHandles", "Array must not be empty");

            for (int waitHandleIndex = 0; waitHandleIndex < waitHandles.Length; waitHandleIndex++)
            {
                if (waitHandles[waitHandleIndex] == null)
                    throw new ArgumentNullException("waitHandles",
                        string.Format(CultureInfo.InvariantCulture, "waitHandle {0} cannot be null", waitHandleIndex));
            }

            // The native WaitForMultipleObjects API only supports an infinite wait or
            // waiting with a max timeout of 0x7FFFFFFF milliseconds.
            if (millisecondsTimeout < -1)
                throw new ArgumentOutOfRangeException("millisecondsTimeout", "must be non-negative");

            // Handles are copied into a separate array in the same order as waitHandles, so a
            // returned index refers to the caller's array.
            IntPtr[] nativeHandles = new IntPtr[waitHandles.Length];
            
            for (int handleIndex = 0; handleIndex < nativeHandles.Length; handleIndex++)
                nativeHandles[handleIndex] = waitHandles[handleIndex].Handle;

            // Passing false for waitAll makes this wait for any one handle. On success the result
            // is the index of the signaled handle, e.g. 2 when waitHandles[2] fires first.
            int returnValue = NativeMethods.WaitForMultipleObjects(nativeHandles.Length, nativeHandles, false, millisecondsTimeout);

            // WAIT_FAILED is the native failure result. Every other value, including abandoned
            // results and WaitTimeout, goes back to the caller unchanged.
            if (returnValue == NativeConstants.WAIT_FAILED)
                ExceptionTranslator.ThrowFromLastWin32Error();

            return returnValue;
        }
    }
}
