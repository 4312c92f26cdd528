// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUIViews;

namespace STUICore.Core
{
    public class OLCoreMapper
    {
        public OLCoreMapper() { }
        public bool CheckMemberMachineLicense(string a0, out bool a1, out string a2) { throw new NotImplementedException(); }
        public void CloseChannel() { }
        public List<OLMachine> GetMachinesEx() { throw new NotImplementedException(); }
        public void InitializeChannel(OLAccount a0, ref UserStatusEnum a1) { }
        public void SetActiveMachine(object a0) { }
        public bool UpdateLicenseKey(OLAccountSettings a0) { throw new NotImplementedException(); }
    }
}
