// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUIMvvmCommon.ViewModel
{
    public enum RestorationTypeEnum
    {
        AllWithConflict,
        ByDate,
        Default,
        SelectedVersion,
    }
}
