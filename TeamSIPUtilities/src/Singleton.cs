using System;

namespace TeamSIPUtilities
{
    /// <summary>
    /// One lazily created instance of T per process, made through T's private constructor.
    /// </summary>
    public static class Singleton<T> where T : class
    {
        private static readonly Lazy<T> instance = new Lazy<T>(() => (T)Activator.CreateInstance(typeof(T), true));

        public static T Instance
        {
            get { return instance.Value; }
        }
    }
}
