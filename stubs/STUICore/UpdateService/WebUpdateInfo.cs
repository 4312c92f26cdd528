// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.UpdateService
{
    public class WebUpdateInfo
    {
        public bool IsUpdateAvailable { get; set; }
        public string VersionDescriptionUrl { get; set; }
        public string VersionNumber { get; set; }
    }
}
