// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.RecoveryMedia
{
    public enum MediaType
    {
        DVDPLUSRW,
        DvdPlusRw,
        DvdRw,
        NOTHING,
        NoMedia,
        None,
    }
}
