// Stand-in for the rescue-disk engine (STUIComponents.RescueDisk): result codes of the handler, compared by reference (the view models read them with "as ErrorCode").
namespace STUIComponents.RescueDisk
{
    public sealed class ErrorCode : NamedCode
    {
        public static readonly ErrorCode Success = new ErrorCode("Success");

        public static readonly ErrorCode Error = new ErrorCode("Error");

        public static readonly ErrorCode AlreadyExist = new ErrorCode("AlreadyExist");

        public static readonly ErrorCode PathNotFound = new ErrorCode("PathNotFound");

        private ErrorCode(string name)
            : base(name)
        {
        }
    }
}
