// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Core
{
    public class VolumeDataEx
    {
        public VolumeDataEx() { }
        public void Initialize(string a0) { }
        public string VolumeID { get; set; }
        public uint VolumeSN { get; set; }
    }
}
