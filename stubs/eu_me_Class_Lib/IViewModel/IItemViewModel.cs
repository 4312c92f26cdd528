// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using System.IO;

namespace eu_me_Class_Lib.IViewModel
{
    public interface IItemViewModel
    {
        void DoDefaultPreSelectionItem(object a0);
        void GetSelectedItems(ref List<FileSystemInfo> a0, ref List<FileSystemInfo> a1);
    }
}
