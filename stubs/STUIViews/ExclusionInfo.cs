// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using System.Windows;

namespace STUIViews
{
    public class ExclusionInfo
    {
        public bool IsAudios { get; set; }
        public bool IsPictures { get; set; }
        public bool IsSize { get; set; }
        public bool IsVideos { get; set; }
        public ValueType Size { get; set; }
    }
}
