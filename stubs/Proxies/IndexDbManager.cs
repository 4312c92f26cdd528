// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace Proxies
{
    public static class IndexDbManager
    {
        public static bool CreateDatabase() { throw new NotImplementedException(); }
        public static bool UpdateDevicesTables() { throw new NotImplementedException(); }
    }
}
