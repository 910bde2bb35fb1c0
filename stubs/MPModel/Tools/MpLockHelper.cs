// Stand-in for MPModel's MpLockHelper (the outside MPModel library can't be had here).
using System;
using System.Threading;

namespace MPModel.Tools
{
    /// <summary>
    /// Get takes the lock; disposing what it returns releases it.
    /// </summary>
    public class MpLockHelper
    {
        private readonly object _sync = new object();

        public IDisposable Get()
        {
            Monitor.Enter(_sync);
            return new Holder(_sync);
        }

        private sealed class Holder : IDisposable
        {
            private object _sync;

            public Holder(object sync)
            {
                _sync = sync;
            }

            public void Dispose()
            {
                if (_sync == null) return;
                Monitor.Exit(_sync);
                _sync = null;
            }
        }
    }
}
