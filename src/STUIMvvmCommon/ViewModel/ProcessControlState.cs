// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

using ViewBase = STUIMvvmCommon.View.ViewBase;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using CancelEventArgs = STUIComponents.SelectiveRecovery.CancelEventArgs;

namespace STUIMvvmCommon.ViewModel
{
    public enum ProcessControlState
    {
        Active,
        Completed,
        Current,
        Disable,
        Disabled,
        Done,
        Enabled,
        Ended,
        Error,
        FAILED,
        FINISHED,
        Failed,
        Finished,
        FinishedSuccessfully,
        IN_PROGRESS,
        InProgress,
        InProgressCycling,
        Inactive,
        Initial,
        IsInProgress,
        NOT_STARTED,
        None,
        NotLaunched,
        NotStarted,
        Ongoing,
        Pending,
        Processed,
        Processing,
        Progress,
        Progression,
        Queued,
        Ready,
        Running,
        Started,
        Succeed,
        Succeeded,
        Success,
        Suspended,
        ToDo,
        ToStart,
        Undefined,
        Waiting,
        WaitingExecution,
    }
}
