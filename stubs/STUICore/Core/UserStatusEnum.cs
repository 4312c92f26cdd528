// Working replacement for the product's STUICore library, which is not available (STUICore.Core): written from what the program calls.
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
