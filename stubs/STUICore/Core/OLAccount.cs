// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Core
{
    public class OLAccount
    {
        public OLAccount() { }
        public UserStatusEnum StatusFlags;
        public bool AccountIsMigrated { get; set; }
        public string CurrentMachineAuth { get; set; }
        public string Login { get; set; }
        public string MemberAuth { get; set; }
        public string PassWord { get; set; }
        public string PurchaseId { get; set; }
        public object ServerURL { get; set; }
        public string SubscriptionId { get; set; }
        public DateTime expireTime { get; set; }
    }
}
