// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace ShellLib
{
    public interface IFolderFilterSite
    {
        void SetFilter(StfFilter a0);
    }
}
