// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUIComponents.Upgrade
{
    public class UpgradeHandler
    {
        public UpgradeHandler() { }
        public void GetKey1() { }
        public ErrorCode UpgradeComputer(string a0) { throw new NotImplementedException(); }
        public UpgradeHandler.GetKey1Event GetKey1Handler { get; set; }
        public static bool IsSystemUpgraded() { throw new NotImplementedException(); }

        public delegate void GetKey1Event(string a0);
    }
}
