// Working replacement for the product's STUIViews library, which is not available (STUIViews): raised by the restore engines after each file: newPosition is the percentage done; the view model answers
// in ResponseCode (WCFComm.ResponseCode.Abort stops the restore).
namespace STUIViews
{
    public class PositionChangedEventArgs
    {
        public byte ResponseCode { get; set; }

        public float newPosition { get; set; }
    }
}
