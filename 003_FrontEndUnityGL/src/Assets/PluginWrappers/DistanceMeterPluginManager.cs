using System;
using System.Collections.Generic;

namespace Assets.PluginWrappers
{
    /// <summary>
    /// The wrapper of the native distance meter plug-in (a Bluetooth laser meter). The plug-in
    /// reports its readings by event name ("DistanceRecieved" carries a Distance); without the
    /// device nothing is raised.
    /// </summary>
    public static class DistanceMeterPluginManager
    {
        private static readonly Dictionary<string, List<Delegate>> _handlers = new Dictionary<string, List<Delegate>>();

        public static void SubscribeToEvent<T>(string eventName, Action<T> handler)
        {
            List<Delegate> handlers;
            if (!_handlers.TryGetValue(eventName, out handlers))
            {
                handlers = new List<Delegate>();
                _handlers.Add(eventName, handlers);
            }
            handlers.Add(handler);
        }

        /// <summary>
        /// Called by the plug-in side with a reading; goes to the handlers of that event and type.
        /// </summary>
        public static void RaiseEvent<T>(string eventName, T value)
        {
            List<Delegate> handlers;
            if (!_handlers.TryGetValue(eventName, out handlers))
                return;
            foreach (var handler in handlers.ToArray())
            {
                var typed = handler as Action<T>;
                if (typed != null)
                    typed(value);
            }
        }
    }
}
