// Stand-in for the burner and USB writer (STUIComponents.RecoveryMedia): result codes of the handler, compared by reference (the view models read them with "as ErrorCode").
namespace STUIComponents.RecoveryMedia
{
    public sealed class ErrorCode : NamedCode
    {
        public static readonly ErrorCode Success = new ErrorCode("Success");

        public static readonly ErrorCode Error = new ErrorCode("Error");

        public static readonly ErrorCode Aborted = new ErrorCode("Aborted");

        public static readonly ErrorCode CopyFailed = new ErrorCode("CopyFailed");

        private ErrorCode(string name)
            : base(name)
        {
        }
    }
}
