// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STCommonData.GenericPatterns
{
    public static class Singleton<T>
    {
        public static T Instance { get; set; }
    }
}
