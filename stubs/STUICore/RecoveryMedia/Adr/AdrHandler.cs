// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUIComponents.RecoveryMedia;

namespace STUICore.RecoveryMedia.Adr
{
    public class AdrHandler
    {
        public AdrHandler(DeviceType a0) { }
        public object GetContentSize() { throw new NotImplementedException(); }
    }
}
