// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUIViews
{
    public class OLMachine
    {
        public int Archive { get; set; }
        public string LicenseCode { get; set; }
        public string MachineAuth { get; set; }
    }
}
