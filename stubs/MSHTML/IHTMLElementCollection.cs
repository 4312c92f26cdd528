// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace MSHTML
{
    public interface IHTMLElementCollection
    {
        object item(object a0, int a1);
        object tags(string a0);
    }
}
