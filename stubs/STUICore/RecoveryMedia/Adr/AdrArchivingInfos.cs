// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUIViews;

namespace STUICore.RecoveryMedia.Adr
{
    public class AdrArchivingInfos
    {
        public List<DescItem> GetOverArchiveLimitItems() { throw new NotImplementedException(); }
    }
}
