// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.MonitorNetwork
{
    public class CheckNetworkStatus
    {
        public CheckNetworkStatus() { }
        public void StartNetworkCheck() { }
        public void StopNetworkCheck() { }
        public string Caller { get; set; }
        public Action NetworkUpdated { get; set; }
        public bool OnlineNetWorkIsAvaible { get; set; }
    }
}
