// Working replacement for the product's STUICore library, which is not available (STUICore.ActivityLog): written from what the program calls.
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using STUICore.Core;
using STUIViews;

namespace STUICore.ActivityLog
{
    /// <summary>
    /// The activity log: the records of what the program did (backups, restores, media...), kept in the file
    /// ActivityLog.xml of the data folder.
    /// </summary>
    public class ActivityLogHandler
    {
        public const string FileName = "ActivityLog.xml";

        private static readonly ActivityLogHandler instance = new ActivityLogHandler();

        private static readonly object Sync = new object();

        private ActivityLogHandler()
        {
            this.LogInfos = new List<LogInfo>();
        }

        public static ActivityLogHandler Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Gets the records read by the last ReadActivityLog.
        /// </summary>
        public List<LogInfo> LogInfos { get; private set; }

        /// <summary>
        /// Adds a record (a LogInfo or any record with the same properties) to the log.
        /// </summary>
        public void AddActivity(object record)
        {
            var type = record.GetType();
            var entry = RecordXml.Write("Activity", record);
            entry.SetAttributeValue("Type", type.FullName + ", " + type.Assembly.GetName().Name);
            lock (Sync)
            {
                var path = DataFolder.Combine(FileName);
                var document = File.Exists(path) ? XDocument.Load(path) : new XDocument(new XElement("ActivityLog"));
                document.Root.Add(entry);
                document.Save(path);
            }
        }

        public void ReadActivityLog()
        {
            var logInfos = new List<LogInfo>();
            lock (Sync)
            {
                var path = DataFolder.Combine(FileName);
                if (File.Exists(path))
                {
                    foreach (var entry in XDocument.Load(path).Root.Elements("Activity"))
                    {
                        var type = System.Type.GetType((string)entry.Attribute("Type") ?? string.Empty, false);
                        var logInfo = type != null && typeof(LogInfo).IsAssignableFrom(type)
                            ? (LogInfo)System.Activator.CreateInstance(type)
                            : new LogInfo();
                        RecordXml.Read(entry, logInfo);
                        logInfos.Add(logInfo);
                    }
                }
            }

            this.LogInfos = logInfos;
        }

        public void ClearLog()
        {
            lock (Sync)
            {
                File.Delete(DataFolder.Combine(FileName));
            }

            this.LogInfos = new List<LogInfo>();
        }
    }
}
