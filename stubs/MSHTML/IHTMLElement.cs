// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace MSHTML
{
    public interface IHTMLElement
    {
        event EventHandler onclick;
        string innerHTML { get; }
    }
}
