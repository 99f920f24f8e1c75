using System;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;
using System.Threading;

namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    /// <summary>
    /// Represents the message queue handle for a point-to-point channel.
    /// </summary>
    /// <remarks>
    /// This type wraps the queue handle, making it operate with the WaitHandle
    /// API.  This is necessary since users are responsible for opening the
    /// queue, but do not receive a ready-to-use WaitHandle object.
    /// </remarks>
    internal sealed class PointToPointMessageQueueWaitHandle : SystemWaitHandle
    {
        /// <summary>
        /// Initializes the wait handle with the specified queue handle.
        /// </summary>
        internal PointToPointMessageQueueWaitHandle(IntPtr queueHandle)
        {
            // Zero and InvalidHandle are rejected separately, so a caller can tell a null handle
            // apart from an invalid one.
            if (queueHandle == IntPtr.Zero)
                throw new ArgumentNullException("queueHandle");

            if (queueHandle == WaitHandle.InvalidHandle)
                throw new ArgumentException("Invalid handle specified.", "queueHandle");

            // The queue handle stays owned by whoever opened it. This object only borrows it for
            // waiting.
            this.Handle = queueHandle;
        }
        
        /// <summary>
        /// Releases all resources held by the WaitHandle object.
        /// </summary>
        public override void Close()
        {
            // This type's purpose is to wrap the native queue handle, not have
            // exclusive ownership over it.  Since we don't have exclusive
            // ownership, we can't really close or release the handle.

            // Invalidate the handle to ensure nobody tries to do anything...
            this.Handle = WaitHandle.InvalidHandle;
        }
    }
}
