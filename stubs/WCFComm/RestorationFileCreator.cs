// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUIViews;

namespace WCFComm
{
    public class RestorationFileCreator
    {
        public RestorationFileCreator() { }
        public string CreateFileForRestoration(FileRestorationProfile a0) { throw new NotImplementedException(); }
    }
}
