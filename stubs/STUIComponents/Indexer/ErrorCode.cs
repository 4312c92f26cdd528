// Working replacement for the product's STUIComponents library, which is not available (STUIComponents.Indexer): result codes of the handler, compared by reference (the view models read them with "as ErrorCode").
namespace STUIComponents.Indexer
{
    public sealed class ErrorCode : NamedCode
    {
        public static readonly ErrorCode Success = new ErrorCode("Success");

        public static readonly ErrorCode Error = new ErrorCode("Error");

        private ErrorCode(string name)
            : base(name)
        {
        }
    }
}
