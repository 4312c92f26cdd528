// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using WCFComm;

namespace STUIViews
{
    public class PositionChangedEventArgs
    {
        public byte ResponseCode { get; set; }
        public float newPosition { get; set; }
    }
}
