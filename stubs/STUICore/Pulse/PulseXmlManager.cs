// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Pulse
{
    public class PulseXmlManager
    {
        public void MigrateDbrDashboardToPulse() { }
        public void SavePulseInfo() { }
        public PulseInfo PulseInfo { get; set; }
        public static PulseXmlManager GetInstance() { throw new NotImplementedException(); }
    }
}
