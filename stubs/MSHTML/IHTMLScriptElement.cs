// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace MSHTML
{
    public class IHTMLScriptElement : IHTMLDOMNode
    {
        public string text { get; set; }
        public string type { get; set; }
    }
}
