using System;

namespace Alpha
{
    /// <summary>
    /// Runs the given action when disposed, so a using block can end whatever was started.
    /// The action runs once; later Dispose calls do nothing.
    /// </summary>
    public class LambdaDisposable : IDisposable
    {
        private Action _onDispose;

        public LambdaDisposable(Action onDispose)
        {
            _onDispose = onDispose;
        }

        public void Dispose()
        {
            var onDispose = _onDispose;
            _onDispose = null;
            onDispose?.Invoke();
        }
    }
}
