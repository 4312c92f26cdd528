// Working replacement for the product's STUICore library, which is not available (STUICore.MonitorNetwork): written from what the program calls.
using System;
using System.Net.NetworkInformation;
using STUICore.Logging;

namespace STUICore.MonitorNetwork
{
    /// <summary>
    /// Watches whether a network connection is available (System.Net.NetworkInformation) and tells the caller
    /// through NetworkUpdated: once when the check starts, then at each change.
    /// </summary>
    public class CheckNetworkStatus
    {
        public CheckNetworkStatus()
        {
            this.OnlineNetWorkIsAvaible = NetworkInterface.GetIsNetworkAvailable();
        }

        public string Caller { get; set; }

        public Action NetworkUpdated { get; set; }

        public bool OnlineNetWorkIsAvaible { get; private set; }

        public void StartNetworkCheck()
        {
            NetworkChange.NetworkAvailabilityChanged += this.NetworkAvailabilityChanged;
            this.Update(NetworkInterface.GetIsNetworkAvailable());
        }

        public void StopNetworkCheck()
        {
            NetworkChange.NetworkAvailabilityChanged -= this.NetworkAvailabilityChanged;
        }

        private void NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            this.Update(e.IsAvailable);
        }

        private void Update(bool online)
        {
            this.OnlineNetWorkIsAvaible = online;
            UILoger.Log(string.Format("Network {0} for {1}", online ? "available" : "unavailable", this.Caller));
            var networkUpdated = this.NetworkUpdated;
            if (networkUpdated != null)
            {
                networkUpdated();
            }
        }
    }
}
