// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUIViews;

namespace STUICore.Core
{
    public static class ExclusionManagement
    {
        public static ExclusionInfo LoadExclusionInfo() { throw new NotImplementedException(); }
    }
}
