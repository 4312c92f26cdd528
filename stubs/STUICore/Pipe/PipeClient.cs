// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Pipe
{
    public static class PipeClient
    {
        public static object sendMsg(string a0) { throw new NotImplementedException(); }
    }
}
