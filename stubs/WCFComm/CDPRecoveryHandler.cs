// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUIComponents.SelectiveRecovery;
using STUIViews;

namespace WCFComm
{
    public class CDPRecoveryHandler
    {
        public CDPRecoveryHandler() { }
        public void RestoreFiles(FileRestorationProfile a0) { }
        public Action<STUIComponents.SelectiveRecovery.CancelEventArgs> Cancelled { get; set; }
        public Action<PositionChangedEventArgs> PositionChanged { get; set; }
        public Action<ExtractionRangeChangedEventArgs> RangeChanged { get; set; }
        public Action<RestoreEndEventArgs> RestoreEndEvent { get; set; }
        public Action<RestoreErrorEventArgs> RestoreErrorEvent { get; set; }
        public Action<RestoreOverWriteFileInformationeventArgs> RestoreOverwrite { get; set; }
    }
}
