// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUIViews
{
    public class LBVolume
    {
        public LBVolume() { }
        public LBMedia Media { get; set; }
        public string MountPoint { get; set; }
        public string VolumeID { get; set; }
        public string VolumeSN { get; set; }
    }
}
