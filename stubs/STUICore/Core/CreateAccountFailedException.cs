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
