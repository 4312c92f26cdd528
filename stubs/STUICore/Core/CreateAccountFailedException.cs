// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Core
{
    public class CreateAccountFailedException : Exception
    {
        public Dictionary<string, object> Data { get; set; }
    }
}
