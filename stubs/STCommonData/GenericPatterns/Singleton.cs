// Working replacement for the product's STCommonData library, which is not available (STCommonData.GenericPatterns): written from what the program calls.
namespace STCommonData.GenericPatterns
{
    using System;

    /// <summary>
    /// The one instance of T, created on first use
    /// </summary>
    public static class Singleton<T>
        where T : class
    {
        private static readonly Lazy<T> Lazy = new Lazy<T>(() => (T)Activator.CreateInstance(typeof(T), true));

        public static T Instance
        {
            get { return Lazy.Value; }
        }
    }
}
