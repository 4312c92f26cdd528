// Working replacement for the product's eu library, which is not available (eu.velrabex.windows.progress): written from what the program calls.
using WCFComm;

namespace eu.velrabex.windows.progress
{
    // Progress of the restore of one file from the cloud.
    public class OLRestoreProgressEventArgs
    {
        public RestoreStep Step { get; set; }

        public string FileName { get; set; }

        public ulong ProgressBytes { get; set; }

        public ulong ProgressRangeBytes { get; set; }

        public float ProgressPct { get; set; }
    }
}
