// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using WCFComm;

namespace eu.velrabex.windows.progress
{
    public class OLRestoreProgressEventArgs
    {
        public string FileName { get; set; }
        public ValueType ProgressBytes { get; set; }
        public float ProgressPct { get; set; }
        public ulong ProgressRangeBytes { get; set; }
        public RestoreStep Step { get; set; }
    }
}
