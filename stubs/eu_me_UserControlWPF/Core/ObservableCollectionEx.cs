// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace eu_me_UserControlWPF.Core
{
    public class ObservableCollectionEx<T> : ObservableCollection<T>
    {
    }
}
