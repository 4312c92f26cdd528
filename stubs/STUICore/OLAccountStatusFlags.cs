// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUICore.Core;

namespace STUICore
{
    public static class OLAccountStatusFlags
    {
        public const UserStatusEnum AccountOK = default(UserStatusEnum);
    }
}
