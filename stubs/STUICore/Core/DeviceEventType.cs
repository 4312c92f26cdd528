// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Core
{
    public enum DeviceEventType
    {
        Added,
        Arrival,
        Connected,
        DEVICE_ADDED,
        DEVICE_REMOVED,
        DevNodeRemoved,
        DevNodesChanged,
        DeviceRemovalComplete,
        Insert,
        Insertion,
        Removal,
        Removed,
    }
}
