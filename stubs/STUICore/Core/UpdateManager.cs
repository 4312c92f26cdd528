// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUICore.UpdateService;

namespace STUICore.Core
{
    public class UpdateManager
    {
        public void BeginUpdateCheck() { }
        public void CheckForUpdate(WebUpdateInfo a0) { }
        public WebUpdateInfo GetWebUpdateInfo() { throw new NotImplementedException(); }
        public void WaitForEndCheck() { }
        public static UpdateManager GetInstance() { throw new NotImplementedException(); }
    }
}
