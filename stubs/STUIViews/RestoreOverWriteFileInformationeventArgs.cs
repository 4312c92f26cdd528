// Working replacement for the product's STUIViews library, which is not available (STUIViews): raised by the restore engines before a restored file replaces an existing one: the view model answers in
// ResponseCode (WCFComm.ResponseCode.Continue overwrites, Abort stops the restore).
namespace STUIViews
{
    public class RestoreOverWriteFileInformationeventArgs
    {
        public string FileName { get; set; }

        public byte ResponseCode { get; set; }
    }
}
