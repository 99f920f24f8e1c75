using System;

namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    /// <summary>
    /// Contains event information regarding a device change notification triggered by
    /// activity on a network adapater.
    /// </summary>
    public class NetworkAdapterChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Internal constructor.
        /// </summary>
        /// <param name="name">Network adapter name.</param>
        /// <param name="notifications">The values indicating the network adapter status change.</param>
        internal NetworkAdapterChangedEventArgs(string name, NetworkNotificationTypes notifications)
        {
            // The constructor is internal, so instances come only from this assembly. Both values
            // are fixed for the life of the event.
            this._name = name;
            this._notifications = notifications;
        }

        #region Public Properties
        /// <summary>
        /// Gets the name of the network adapater.
        /// </summary>
        public string Name
        {
            get { return this._name; }
        }

        /// <summary>
        /// Gets the type of notification(s) received (was triggered).
        /// </summary>
        public NetworkNotificationTypes Notifications
        {
            // This is a flags value, so one notification can carry several bits. Test each bit
            // rather than comparing for equality.
            get { return this._notifications; }
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// The network adapter name.
        /// </summary>
        private readonly string _name;

        /// <summary>
        /// The bitwise flags indicating the network adapters notification status.
        /// </summary>
        private readonly NetworkNotificationTypes _notifications;
        #endregion
    }
}
