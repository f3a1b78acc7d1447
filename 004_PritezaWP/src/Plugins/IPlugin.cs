using System;
using Priteza.WP.Utils;

namespace Priteza.WP.Plugins
{
    /// <summary>
    /// Generic Plugin interface. All plugin dlls must implement this interface as part of WP API contract.
    /// </summary>
    public interface IPlugin
    {
        /// <summary>
        /// Gets the name of the plugin.
        /// </summary>
        string GetPluginName();

        /// <summary>
        /// Invokes the specified method registered previously to the event manager.
        /// </summary>
        /// <param name="methodName">Method name to be invoked.</param>
        /// <param name="parameters">Parameters of the method.</param>
        /// <returns>The result of the invoced method. Null is the method doesn't return a value.</returns>
        object[] Invoke(string methodName, object[] parameters);

        /// <summary>
        /// Subscribes to the specified event using the supplied method as the event handler
        /// </summary>
        /// <typeparam name="T">An Action delegate that is used for the event handler.</typeparam>
        /// <param name="eventName">The event name. One of: UndoRedo, Visibility, Element, SceneElement, ...?</param>
        /// <param name="invocation">An Action delegate that will be invoced once the event is fired.</param>
        void SubscribeToEvent<T>(string eventName, T invocation);

        /// <summary>
        /// Unsubscribes the supplied method from the event handler list for the specified event name.
        /// </summary>
        /// <typeparam name="T">An Action delegate that is used for the event handler.</typeparam>
        /// <param name="eventName">The event name. One of: UndoRedo, Visibility, Element, SceneElement, ...?</param>
        /// <param name="invocation">An Action delegate that is being unsubscribed from the event handlers.</param>
        void UnsubscribeFromEvent<T>(string eventName, T invocation);

        /// <summary>
        /// Called when a plugin instance is initialized.
        /// </summary>
        void PluginStart();

        /// <summary>
        /// Called for every frame if the plugin is running.
        /// </summary>
        void PluginUpdate();
    }
}
