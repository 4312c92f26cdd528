// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUIViews
{
    public class BurningNotifier
    {
        public BurningNotifier() { }
        public Action BurningFinishedHandler { get; set; }
        public Action BurningStartedHandler { get; set; }
        public Action CopyFinishedHandler { get; set; }
        public Action<int> CopyProgression { get; set; }
        public Action CopyStartedHandler { get; set; }
        public Action<int, string> FileCopyProgression { get; set; }
        public Action InitializingFinishedHandler { get; set; }
        public Action InitializingStartedHandler { get; set; }
        public Action InsertNewMediaHandler { get; set; }
        public Action ReInsertMediaForVerification { get; set; }
        public Action VerifyingFinishedHandler { get; set; }
        public Action VerifyingStartedHandler { get; set; }
    }
}
