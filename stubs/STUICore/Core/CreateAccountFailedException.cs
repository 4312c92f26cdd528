// Working replacement for the product's STUICore library, which is not available (STUICore.Core): written from what the program calls.
namespace STUICore.Core
{
    using System;

    /// <summary>
    /// A cloud account could not be created or updated; Data["Reason"] holds the reason code
    /// </summary>
    public class CreateAccountFailedException : Exception
    {
        public CreateAccountFailedException(CreationReasonCodeError reason, string message)
            : base(message)
        {
            this.Data["Reason"] = (ulong)reason;
        }
    }
}
