// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Core
{
    public class ComputerDataCollector
    {
        public ComputerDataCollector() { }
        public string GetKey1() { throw new NotImplementedException(); }
        public string GetLineOfBusiness() { throw new NotImplementedException(); }
        public string GetServiceTag() { throw new NotImplementedException(); }
        public object GetSoftwareRevisionInReleaseXml() { throw new NotImplementedException(); }
        public object GetSystemModel() { throw new NotImplementedException(); }
    }
}
