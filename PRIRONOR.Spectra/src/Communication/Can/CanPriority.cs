namespace PRIRONOR.Spectra.Communication.Can
{
    /// <summary>
    /// Used to select the default message priority
    /// </summary>
    public enum CanPriority : int
    {
        /// <summary>
        /// The values 0 to 2 index priority queues, and CanNumberOfPriorities is 3. This matches
        /// the three-element Tx arrays in CanStatus.
        /// </summary>
        CanPriorityCritical,            // CAN_PRIORITY_CRITICAL
        CanPriorityMedium,              // CAN_PRIORITY_MEDIUM
        CanPriorityLow,                 // CAN_PRIORITY_LOW
        CanNumberOfPriorities,          // CAN_NUM_PRIORITIES
        CanDefaultPriority = -1,        // CAN_DEFAULT_PRIORITY
    }
}
