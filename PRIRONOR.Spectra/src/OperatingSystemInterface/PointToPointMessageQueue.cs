/*
 * Wraps a native point-to-point message queue handle. The main constructor fills a MSGQUEUEOPTIONS
 * struct, calls CreateMsgQueue and records whether it joined an existing queue, and the shorter
 * constructors feed it defaults. All Read and Write overloads go through InternalRead or
 * InternalWrite, which check the buffer and count, call the native function, and turn a timeout
 * error into TimeoutException and other errors into exceptions through ExceptionTranslator. A wait
 * handle over the queue is created lazily under a lock on the instance, and Dispose takes the same
 * lock to close it together with the native handle.
 */
namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;
    using System.Threading;

    internal class PointToPointMessageQueue : IDisposable
    {
        /// <summary>
        /// Flag values are cast straight to int and passed as dwFlags, so each member must keep the
        /// bit value the native options expect.
        /// </summary>
        [System.FlagsAttribute()]
        public enum Options
        {
            None = 0,
            NoPrecommit = 0x01,
            AllowBroken = 0x02
        }

        /// <summary>
        /// Cast to int when writing and cast back from the int that the native read returns, so the
        /// numeric values must match the native message flags.
        /// </summary>
        public enum MessageFlags
        {
            None = 0,
            Alert = 0x01,
        }

        /// <summary>
        /// Passes a null name, zero maximum messages and zero maximum message size to the main
        /// constructor.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Reserved for future use")]
        public PointToPointMessageQueue(
            bool readAccess) :
            this(null, 0, 0, readAccess, PointToPointMessageQueue.Options.None)
        {
        }

        /// <summary>
        /// Same defaults as the read-access-only constructor, except that the caller supplies the
        /// maximum message size.
        /// </summary>
        public PointToPointMessageQueue(
            int maxMessageSize,
            bool readAccess) :
            this(null, 0, maxMessageSize, readAccess, PointToPointMessageQueue.Options.None)
        {
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Reserved for future use")]
        public PointToPointMessageQueue(
            int maxMessages,
            int maxMessageSize,
            bool readAccess,
            PointToPointMessageQueue.Options options) :
            this(null, maxMessages, maxMessageSize, readAccess, options)
        {
        }

        /// <summary>
        /// Throws if the native queue cannot be created or opened, so a constructed instance starts
        /// with a nonzero handle.
        /// </summary>
        public PointToPointMessageQueue(
            string name,
            int maxMessages,
            int maxMessageSize,
            bool readAccess,
            PointToPointMessageQueue.Options options)
        {
            PRIRONOR.Spectra.DdkWrapper.MSGQUEUEOPTIONS msgopts = new PRIRONOR.Spectra.DdkWrapper.MSGQUEUEOPTIONS();
            msgopts.dwFlags = (int)options;
            msgopts.dwMaxMessages = maxMessages;
            msgopts.cbMaxMessage = maxMessageSize;
            // The native struct takes an integer here, so true becomes 1 and false becomes 0.
            msgopts.bReadAccess = (readAccess) ? 1 : 0;

            _queueHandle = PRIRONOR.Spectra.DdkWrapper.NativeMethods.CreateMsgQueue(name, msgopts);

            if (_queueHandle != IntPtr.Zero)
            {
                // The last Win32 error is read even on success. Zero means the queue was newly
                // created, AlreadyExists means an existing queue was opened, and any other code is
                // thrown through ExceptionTranslator.
                int error = Marshal.GetLastWin32Error();
                if (error == 0)
                {
                    _queueExisted = false; // queue does not already exist
                }
                else if (error == PRIRONOR.Spectra.DdkWrapper.NativeErrorCode.AlreadyExists)
                {
                    _queueExisted = true; // queue connection made to previously created queue
                }
                else
                {
                    ExceptionTranslator.ThrowFrom(error);
                }
            }
            else
            {
                // A zero handle means creation failed, and the error is reported from the last
                // Win32 error.
                ExceptionTranslator.ThrowFromLastWin32Error();
            }
        }

        ~PointToPointMessageQueue()
        {
            // Passing false skips closing the managed wait handle and only releases the native
            // queue handle.
            Dispose(disposing: false);
        }

        /// <summary>
        /// Every caller gets the same wait handle. It is created on first access and uses the same
        /// lock as Dispose.
        /// </summary>
        public SystemWaitHandle WaitableHandle
        {
            get
            {
                lock (this)
                {
                    if (_waitableHandle == null)
                    {
                        // Wraps the queue handle as it is at this moment.
                        _waitableHandle = new PointToPointMessageQueueWaitHandle(_queueHandle);
                    }
                    return _waitableHandle;
                }
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Reserved for future use")]
        public bool QueueExisted
        {
            // Set once in the constructor from the error code seen after CreateMsgQueue.
            get { return _queueExisted; }
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Reserved for future use")]
        public bool Valid
        {
            // Becomes false after Dispose, because Dispose sets the handle to IntPtr.Zero.
            get { return _queueHandle != IntPtr.Zero; }
        }

        internal IntPtr Handle
        {
            // The raw native handle, which is IntPtr.Zero after disposal.
            get { return _queueHandle; }
        }

        public int Read(
            byte[] buffer,
            int count)
        {
            // Required by InternalRead's out parameter, then discarded.
            MessageFlags flags;
            // An infinite timeout waits with no time limit.
            return (InternalRead(buffer, count, Timeout.Infinite, out flags));
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Reserved for future use")]
        public int Read(
            byte[] buffer,
            int count,
            out PointToPointMessageQueue.MessageFlags flags)
        {
            return (InternalRead(buffer, count, Timeout.Infinite, out flags));
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Reserved for future use")]
        public int Read(
            byte[] buffer,
            int count,
            int timeout,
            out PointToPointMessageQueue.MessageFlags flags)
        {
            // The timeout is passed unchanged to ReadMsgQueue, and Timeout.Infinite is -1.
            return (InternalRead(buffer, count, timeout, out flags));
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Reserved for future use")]
        public void Write(
            byte[] buffer,
            int count)
        {
            // Writes with no flags and no time limit.
            InternalWrite(buffer, count, Timeout.Infinite, PointToPointMessageQueue.MessageFlags.None);
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Reserved for future use")]
        public void Write(
            byte[] buffer,
            int count,
            MessageFlags flags)
        {
            InternalWrite(buffer, count, Timeout.Infinite, flags);
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Reserved for future use")]
        public void Write(
            byte[] buffer,
            int count,
            int timeout,
            MessageFlags flags)
        {
            // The timeout is passed unchanged to WriteMsgQueue. If it expires, the write throws
            // TimeoutException.
            InternalWrite(buffer, count, timeout, flags);
        }

        public bool Wait()
        {
            // Waits until the queue's wait handle is signalled, with no time limit.
            return Wait(Timeout.Infinite);
        }

        public bool Wait(int timeout)
        {
            // This returns false when the timeout passes with no message, and waits without a
            // limit when it is Timeout.Infinite.
            return WaitableHandle.WaitOne(timeout, false);
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Reserved for future use")]
        public void Close()
        {
            // Identical to Dispose, including suppressing the finalizer.
            Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            // Called after cleanup so the finalizer does not run a second Dispose pass.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Under the lock of WaitableHandle, so a wait handle that another thread is creating
            // at this moment is either closed here or never created on the closed queue.
            lock (this)
            {
                // Makes repeated Dispose calls, and a finalizer running after Dispose, no-ops.
                if (!_disposed)
                {
                    if (disposing)
                    {
                        if (_waitableHandle != null)
                        {
                            // Only on explicit disposal, because during finalization the wait
                            // handle object may already have been finalized.
                            _waitableHandle.Close();
                        }
                    }
                    if (_queueHandle != System.IntPtr.Zero)
                    {
                        PRIRONOR.Spectra.DdkWrapper.NativeMethods.CloseMsgQueue(_queueHandle);
                        // Zeroing the handle prevents a second CloseMsgQueue and makes Valid
                        // return false.
                        _queueHandle = IntPtr.Zero;
                    }
                    _disposed = true;
                }
            }
        }

        /// <summary>
        /// Arguments are checked in order: null buffer, then negative count, then a count larger
        /// than the buffer. For example, count 10 with an 8-byte buffer throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private int InternalRead(
            byte[] buffer,
            int count,
            int timeout,
            out PointToPointMessageQueue.MessageFlags flags)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", "count must not be < 0");
            }
            if (count > buffer.Length)
            {
                throw new ArgumentOutOfRangeException("count", "count must not be > buffer.Length");
            }

            // This runs after the argument checks, so a null buffer on a disposed queue still
            // reports ArgumentNullException.
            EnsureNotDisposed();

            int bytesRead;
            int flagsRead;

            // Reads at most count bytes into the start of buffer. bytesRead tells how many bytes
            // the message actually filled.
            bool success = PRIRONOR.Spectra.DdkWrapper.NativeMethods.ReadMsgQueue(_queueHandle,
                buffer,
                count,
                out bytesRead,
                timeout,
                out flagsRead);

            if (!success)
            {
                int error = Marshal.GetLastWin32Error();
                // A native timeout becomes TimeoutException, and every other error goes through
                // ExceptionTranslator.
                if (error == PRIRONOR.Spectra.DdkWrapper.NativeErrorCode.Timeout)
                {
                    throw new System.TimeoutException();
                }
                ExceptionTranslator.ThrowFrom(error);
            }

            // Flags come from the native read as an int and are cast without checking against the
            // enum members.
            flags = (PointToPointMessageQueue.MessageFlags)flagsRead;
            return bytesRead;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Reserved for future use")]
        private void InternalWrite(
            byte[] buffer,
            int count,
            int timeout,
            PointToPointMessageQueue.MessageFlags flags)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", "count must not be < 0");
            }
            if (count > buffer.Length)
            {
                throw new ArgumentOutOfRangeException("count", "count must not be > buffer.Length");
            }

            // Sends the first count bytes of buffer as one message with the given flags.
            bool success = PRIRONOR.Spectra.DdkWrapper.NativeMethods.WriteMsgQueue(_queueHandle,
                buffer,
                count,
                timeout,
                (int)flags);

            if (!success)
            {
                int error = Marshal.GetLastWin32Error();
                // A timeout becomes TimeoutException, and other failures are reported from the
                // last Win32 error.
                if (error == PRIRONOR.Spectra.DdkWrapper.NativeErrorCode.Timeout)
                {
                    throw new System.TimeoutException();
                }
                ExceptionTranslator.ThrowFromLastWin32Error();
            }
        }

        private void EnsureNotDisposed()
        {
            if (_disposed)
            {
                // No object name is given to the exception.
                throw new ObjectDisposedException(null);
            }
        }

        /// <summary>
        /// IntPtr.Zero means there is no open queue, either because construction failed or because
        /// the queue was disposed.
        /// </summary>
        private IntPtr _queueHandle = IntPtr.Zero;
        /// <summary>
        /// Readonly, so it is assigned only in the constructor.
        /// </summary>
        private readonly bool _queueExisted = false;
        private bool _disposed = false;
        /// <summary>
        /// Null until WaitableHandle is first read, and closed by Dispose(true).
        /// </summary>
        private PointToPointMessageQueueWaitHandle _waitableHandle;
    }
}
