// Raised by the restore engines when the view model has aborted a restore.
namespace STUIComponents.SelectiveRecovery
{
    using System;

    public class CancelEventArgs : EventArgs
    {
    }
}
