// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore
{
    public class DeviceDetectionHelper
    {
        public void DisableEvent() { }
        public void EnableEvent() { }
        public static DeviceDetectionHelper GetInstance() { throw new NotImplementedException(); }
    }
}
