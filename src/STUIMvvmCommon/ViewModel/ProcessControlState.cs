/*
 * Defines five distinct step states. Every other member is an alias equal to one of them, so
 * aliases compare equal, a switch can use only one name per value, and ToString may print any of
 * the equal names.
 */
namespace STUIMvvmCommon.ViewModel
{
    /// <summary>
    /// State of a step of a process list. The callers name the same five states in several ways.
    /// </summary>
    public enum ProcessControlState
    {
        NotStarted,
        InProgress,
        InProgressCycling,
        Success,
        Failed,

        /// <summary>
        /// These are aliases of NotStarted (0). That is also the value of a field that has never
        /// been set.
        /// </summary>
        None = NotStarted,
        NOT_STARTED = NotStarted,
        Undefined = NotStarted,
        Initial = NotStarted,
        NotLaunched = NotStarted,
        ToStart = NotStarted,
        ToDo = NotStarted,
        Pending = NotStarted,
        Queued = NotStarted,
        Waiting = NotStarted,
        WaitingExecution = NotStarted,
        Ready = NotStarted,
        Inactive = NotStarted,
        Current = NotStarted,
        Disable = NotStarted,
        Disabled = NotStarted,

        /// <summary>
        /// These are aliases of InProgress (1). InProgressCycling (2) has no aliases.
        /// </summary>
        IN_PROGRESS = InProgress,
        Running = InProgress,
        Active = InProgress,
        Enabled = InProgress,
        Ongoing = InProgress,
        Started = InProgress,
        Processing = InProgress,
        Progress = InProgress,
        Progression = InProgress,
        IsInProgress = InProgress,

        /// <summary>
        /// These are aliases of Success (3).
        /// </summary>
        Succeed = Success,
        Succeeded = Success,
        Done = Success,
        Finished = Success,
        FINISHED = Success,
        FinishedSuccessfully = Success,
        Completed = Success,
        Ended = Success,
        Processed = Success,

        /// <summary>
        /// These are aliases of Failed (4), so a Suspended step is treated exactly as a failed one.
        /// </summary>
        FAILED = Failed,
        Error = Failed,
        Suspended = Failed,
    }
}
