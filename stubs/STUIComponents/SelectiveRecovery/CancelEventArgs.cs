// Working replacement for the product's STUIComponents library, which is not available (STUIComponents.SelectiveRecovery): raised by the restore engines when the view model has aborted a restore.
namespace STUIComponents.SelectiveRecovery
{
    using System;

    public class CancelEventArgs : EventArgs
    {
    }
}
