// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUIComponents.Upgrade
{
    public enum ErrorCode
    {
        Success,
    }
}
