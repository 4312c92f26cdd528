// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUIViews
{
    public interface IBackup
    {
        string ArchiveName { get; set; }
        LBVolume TargetVolume { get; }
    }
}
