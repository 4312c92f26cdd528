// Working replacement for the product's STUICore library, which is not available (STUICore.Core): written from what the program calls.
namespace STUICore.Core
{
    /// <summary>
    /// Why the creation or update of a cloud account failed (the server's reason codes)
    /// </summary>
    public enum CreationReasonCodeError
    {
        None = 0,
        Success = 1,
        InvalidLogin = 2,
        StatusError = 3,
        NetworkStatusOffline = 4,
        BlockForbidden = 5,
        ExceptionCaught = 6,
        OutOfMemory = 7,
        ReadFailed = 8,
        WriteFailed = 9,
        LoadVersionInvalid = 10,
        FSAMInvalidDataSize = 11,
        FSAMMeterGetAddressFail = 12,
        FSAMMeterGetU64Fail = 13,
        FSAMNullParameter = 14,
        err101 = 101,
        err103 = 103,
        err202 = 202,
        err300 = 300,
        err302 = 302,
        err303 = 303,
        err304 = 304,
        err305 = 305,
        err306 = 306,
        err800 = 800,
        err979 = 979,
        err9999 = 9999,
    }
}
