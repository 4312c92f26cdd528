// Stand-in for the burner and USB writer (STUIComponents.RecoveryMedia): written from what the program calls.
using System;

namespace STUIComponents.RecoveryMedia
{
    // The callbacks through which the burner reports the steps of a media creation (init / copy / burn / verify).
    public class BurningNotifier
    {
        public Action InitializingStartedHandler { get; set; }

        public Action InitializingFinishedHandler { get; set; }

        public Action CopyStartedHandler { get; set; }

        public Action<int> CopyProgression { get; set; }

        public Action<int, string> FileCopyProgression { get; set; }

        public Action CopyFinishedHandler { get; set; }

        public Action BurningStartedHandler { get; set; }

        public Action BurningFinishedHandler { get; set; }

        public Action VerifyingStartedHandler { get; set; }

        public Action VerifyingFinishedHandler { get; set; }

        public Action InsertNewMediaHandler { get; set; }

        public Action ReInsertMediaForVerification { get; set; }

        internal static void Raise(Action handler)
        {
            if (handler != null)
            {
                handler();
            }
        }
    }
}
