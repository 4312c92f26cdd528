// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUIMvvmCommon.View;

namespace eu_me_UserControlWPF.Core
{
    public class NodeInformationHelper
    {
        public Dictionary<ItemViewModel, List<ItemViewModel>> LibraryMSList { get; set; }
        public static NodeInformationHelper GetInstance { get; set; }
    }
}
