// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUICore.Core;
using STUIViews;

namespace STOLIndexManagement
{
    public class OLAccountManager
    {
        public OLAccountManager() { }
        public event Action<List<object>, DeleteReasonCodeError> OnDeleteEnd;
        public event Action<int, string> OnNotifyDeleteFileProgressInfo;
        public bool CanCreateUser(string a0) { throw new NotImplementedException(); }
        public bool CreateMachineAuth(string a0, ref string a1) { throw new NotImplementedException(); }
        public bool CreateTrialCloudAccount(ref OLAccount a0, OLAccountSettings a1) { throw new NotImplementedException(); }
        public bool DoMigrationAccount(out List<OLMachine> a0) { throw new NotImplementedException(); }
        public bool GetAllUserInformation(ref OLAccount a0, ref OLAccountSettings a1) { throw new NotImplementedException(); }
        public bool GetSECParameters(string a0, string a1, string a2, ref string a3, ref string a4) { throw new NotImplementedException(); }
        public bool LaunchMigration(OLAccountSettings a0, List<OLMachine> a1) { throw new NotImplementedException(); }
        public bool MachineHaveACloudAccount(string a0, ref bool a1) { throw new NotImplementedException(); }
        public void RefreshCurrentAccountInfoExtended(bool a0) { }
        public bool ServerIsReadyToUse() { throw new NotImplementedException(); }
        public bool SetMachinePlan(string a0, string a1, string a2, string a3, bool a4, bool a5) { throw new NotImplementedException(); }
        public bool SetSECParameters(string a0, string a1, string a2, string a3, ref string a4) { throw new NotImplementedException(); }
        public void StartDeleteFile(object a0) { }
        public void StartDeleteFileAndFolderCollection(List<object> a0) { }
        public bool UpdateAccount(OLAccount a0, OLAccountSettings a1) { throw new NotImplementedException(); }
        public bool UpdateAllUserInformation(OLAccount a0, OLAccountSettings a1) { throw new NotImplementedException(); }
        public bool UpdateLicenseKey(OLAccountSettings a0) { throw new NotImplementedException(); }
        public bool WebPortalIsReadyToUse() { throw new NotImplementedException(); }
        public OLAccount CurrentAccount { get; set; }
        public static bool ShowTrialPopup(int a0, string a1) { throw new NotImplementedException(); }
    }
}
