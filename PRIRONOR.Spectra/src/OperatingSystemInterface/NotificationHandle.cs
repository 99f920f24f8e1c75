using System;

namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    /// <summary>
    /// Stores information about a device notification.
    /// </summary>
    internal class NotificationHandle
    {
        /// <summary>
        /// Initializes this notification handle.
        /// </summary>
        public NotificationHandle(IntPtr handle, bool debounced)
        {
            this._handle = handle;
            // The count starts at 1 because creating the handle stands for its first registration.
            this._count = 1;
            this._debounced = debounced;
        }
        
        /// <summary>
        /// Gets the raw handle to the notification.
        /// </summary>
        public IntPtr Handle
        {
            get { return this._handle; }
        }

        /// <summary>
        /// Gets a value indicating if device notifications received are debounced.
        /// </summary>
        public bool Debounced
        {
            get { return this._debounced; }
        }

        /// <summary>
        /// Adds a registration.
        /// </summary>
        public void AddRegistration()
        {
            // Checked arithmetic throws OverflowException instead of wrapping past int.MaxValue.
            this._count = checked(this._count + 1);
        }
        
        /// <summary>
        /// Removes a registration.
        /// </summary>
        public bool RemoveRegistration()
        {
            // The decrement is checked too, so wrapping below int.MinValue throws.
            this._count = checked(this._count - 1);
            // A false return means the last registration is gone and the count is now 0.
            if (this._count == 0)
                return false;

            return true;
        }
        
        /// <summary>
        /// The notification handle.
        /// </summary>
        private readonly IntPtr _handle;
        
        /// <summary>
        /// A value indicating if device notification messages should be debounced.
        /// </summary>
        private bool _debounced;

        /// <summary>
        /// Delegate count.
        /// </summary>
        private int _count;
    }
}
