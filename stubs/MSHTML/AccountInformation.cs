// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace MSHTML
{
    public class AccountInformation
    {
        public bool IsCancelEnable { get; set; }
        public bool IsReinstateEnable { get; set; }
        public bool IsRenewalEnable { get; set; }
    }
}
