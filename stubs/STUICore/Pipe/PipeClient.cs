// Stand-in for the named pipe to the product's Windows service and tray (toaster) process: each message
// is recorded in the program's log (UILoger); the continuous cloud backup's on/off (ORBROfflineCDPChanged) reaches
// the online backup service, which re-reads its settings.
using STOLIndexManagement;
using STUICore.Logging;
using WCFComm;

namespace STUICore.Pipe
{
    public static class PipeClient
    {
        public static void sendMsg(string message)
        {
            UILoger.Log("PipeClient message: " + message);
            if (message == ToasterMessageEnum.ORBROfflineCDPChanged.ToString())
            {
                new OLBackupServiceManager().NotifySettingsUpdate();
            }
        }
    }
}
