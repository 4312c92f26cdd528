// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Eula
{
    public class EULAManager
    {
        public bool EulaUsageDataExist() { throw new NotImplementedException(); }
        public bool GetEulaUsageData() { throw new NotImplementedException(); }
        public void SetEulaUsageData(bool a0) { }
        public bool EulaIsDisplayed { get; set; }
        public static EULAManager Instance { get; set; }
    }
}
