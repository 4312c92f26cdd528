// Working replacement for the product's STUICore library, which is not available (STUICore.RecoveryMedia): written from what the program calls.
using System;

namespace STUICore.RecoveryMedia
{
    // Kind of medium; a rewritable disc carries both rewritable bits (DVDPLUSRW).
    [Flags]
    public enum MediaType
    {
        None = 0,
        NOTHING = None,
        NoMedia = 0x1,
        Dvd = 0x2,
        DvdRw = 0x4,
        DvdPlusRw = 0x8,
        DVDPLUSRW = DvdRw | DvdPlusRw,
        Usb = 0x10
    }
}
