// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Core
{
    public enum UserStatusEnum
    {
        Member,
        None,
        OL_US_MY_DATA_IS_FILLED_UP,
    }
}
