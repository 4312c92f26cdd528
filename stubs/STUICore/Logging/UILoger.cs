// Working replacement for the product's STUICore library, which is not available (STUICore.Logging): written from what the program calls.
using System;
using System.Globalization;
using System.IO;
using STUICore.Core;

namespace STUICore.Logging
{
    /// <summary>
    /// The program's log: one line per entry (time, level, message) in the file UI.log of the data folder.
    /// </summary>
    public static class UILoger
    {
        public const string FileName = "UI.log";

        private static readonly string[] LevelNames = { "TRACE", "DEBUG", "INFO", "WARNING", "ERROR", "FATAL" };

        private static readonly object Sync = new object();

        public static void Log(string message)
        {
            Log(message, LogLevelEnum.Info);
        }

        public static void Log(string message, LogLevelEnum level)
        {
            var line = string.Format(
                CultureInfo.InvariantCulture,
                "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}",
                DateTime.Now,
                LevelNames[(int)level],
                message);
            lock (Sync)
            {
                try
                {
                    File.AppendAllText(DataFolder.Combine(FileName), line + Environment.NewLine);
                }
                catch (IOException)
                {
                    // The log must never stop the program: an entry that cannot be written is lost.
                }
            }
        }

        public static void Log(string message, LogLevelEnum level, int verbosity)
        {
            // Every entry is written, whatever its verbosity.
            Log(message, level);
        }

        public static void LogErrorStringFormatted(string format, params object[] args)
        {
            Log(string.Format(CultureInfo.InvariantCulture, format, args), LogLevelEnum.Error);
        }

        public static void LogStringFormatted(LogLevelEnum level, string format, params object[] args)
        {
            Log(string.Format(CultureInfo.InvariantCulture, format, args), level);
        }

        public static void LogStringFormatted(LogLevelEnum level, int verbosity, string format, params object[] args)
        {
            Log(string.Format(CultureInfo.InvariantCulture, format, args), level, verbosity);
        }

        public static void LogVar(object variable)
        {
            Log(Convert.ToString(variable, CultureInfo.InvariantCulture), LogLevelEnum.Debug);
        }
    }
}
