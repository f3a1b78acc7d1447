/*
 * An IDisposable whose Dispose does nothing, for places that require one.
 */
using System;

namespace Alpha
{
    public class DummyDisposable : IDisposable
    {
        public DummyDisposable()
        {
        }

        public void Dispose()
        {
        }
    }
}
