namespace STUICore.Core
{
    using System;

    [Flags]
    public enum UserStatusEnum
    {
        None = 0,
        Member = 1,
        OL_US_MY_DATA_IS_FILLED_UP = 2,
    }
}
