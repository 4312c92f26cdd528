// STAND-IN for the named pipe to the product's Windows service and tray (toaster) process: each message
// is only recorded in the program's log (UILoger), nothing is sent.
using STUICore.Logging;

namespace STUICore.Pipe
{
    public static class PipeClient
    {
        public static void sendMsg(string message)
        {
            UILoger.Log("PipeClient message: " + message);
        }
    }
}
