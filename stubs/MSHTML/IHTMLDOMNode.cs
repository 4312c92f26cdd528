// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace MSHTML
{
    public class IHTMLDOMNode
    {
        public void appendChild(IHTMLDOMNode a0) { }
    }
}
