// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Core
{
    public enum CreationReasonCodeError
    {
        BlockForbidden,
        ExceptionCaught,
        FSAMInvalidDataSize,
        FSAMMeterGetAddressFail,
        FSAMMeterGetU64Fail,
        FSAMNullParameter,
        InvalidLogin,
        LoadVersionInvalid,
        NetworkStatusOffline,
        None,
        OutOfMemory,
        ReadFailed,
        StatusError,
        Success,
        WriteFailed,
        err101,
        err103,
        err202,
        err300,
        err302,
        err303,
        err304,
        err305,
        err306,
        err800,
        err979,
        err9999,
    }
}
