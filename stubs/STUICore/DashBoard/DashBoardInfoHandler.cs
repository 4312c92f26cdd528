// Working replacement for the product's STUICore library, which is not available (STUICore.DashBoard): written from what the program calls.
using System.IO;
using System.Xml.Linq;
using STUICore.ActivityLog;
using STUICore.Core;

namespace STUICore.DashBoard
{
    /// <summary>
    /// Keeps the dashboard information in the file DashBoard.xml of the data folder.
    /// </summary>
    public static class DashBoardInfoHandler
    {
        public const string FileName = "DashBoard.xml";

        private static readonly object Sync = new object();

        public static void InitFile()
        {
            lock (Sync)
            {
                if (!File.Exists(DataFolder.Combine(FileName)))
                {
                    SaveDashBoardInfo(new DashBoardInfo());
                }
            }
        }

        public static DashBoardInfo GetDashBoardInfo()
        {
            var info = new DashBoardInfo();
            lock (Sync)
            {
                var path = DataFolder.Combine(FileName);
                if (File.Exists(path))
                {
                    RecordXml.Read(XDocument.Load(path).Root, info);
                }
            }

            return info;
        }

        public static void SaveDashBoardInfo(DashBoardInfo info)
        {
            lock (Sync)
            {
                RecordXml.Write("DashBoard", info).Save(DataFolder.Combine(FileName));
            }
        }
    }
}
