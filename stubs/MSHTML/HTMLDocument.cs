// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace MSHTML
{
    public class HTMLDocument
    {
        public object createElement(string a0) { throw new NotImplementedException(); }
        public IHTMLElement getElementById(string a0) { throw new NotImplementedException(); }
        public IHTMLElementCollection all { get; set; }
        public IHTMLElement documentElement { get; set; }
    }
}
