namespace Priteza.WP.Plugins
{
    /// <summary>
    /// Generic plugin manager which acts as a broker between the WP application and a set of IPlugin instances.
    /// All the plugin loads and enumerates the domain and eventually make connection between the dynamically loaded plugins through the IPlugin interface.
    /// </summary>
    public interface IPluginManager
    {
        /// <summary>
        /// Gets the plugin by its name.
        /// </summary>
        /// <param name="name">The name of the plugin.</param>
        /// <returns>A plugin instance or null if the plugin is not found.</returns>
        IPlugin GetPlugin(string name);

        /// <summary>
        /// Registers the plugin in the plugin manager loaded plugins list. By registering the plugin the plugin manager assign itself as the plugin manager of the supplied plugin.
        /// </summary>
        /// <param name="plugin">The plugin instance to be registered.</param>
        void RegisterPlugin(IPlugin plugin);

        /// <summary>
        /// Check if the given plugin is already loaded.
        /// </summary>
        /// <param name="name">The name of the plugin.</param>
        bool PluginLoadedAndAvailable(string name);
    }
}
