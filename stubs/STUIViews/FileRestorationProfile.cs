// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUIMvvmCommon.ViewModel;

namespace STUIViews
{
    public class FileRestorationProfile
    {
        public FileRestorationProfile() { }
        public List<FileRestorationProfile> SplitByArchivePath() { throw new NotImplementedException(); }
        public RestorationTypeEnum RestorationType { get; set; }
        public string TargetPath { get; set; }
        public List<IFileVersion> VersionsToRestore { get; set; }
    }
}
