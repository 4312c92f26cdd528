// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUIViews
{
    public class ObservableCollectionEx<T> : eu_me_UserControlWPF.Core.ObservableCollectionEx<T>
    {
    }
}
