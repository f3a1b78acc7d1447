using System.Collections.Generic;

namespace Priteza.WP.Plugins
{
    /// <summary>
    /// Keeps the registered plug-ins by their names. Registering a second plug-in under a name
    /// already taken replaces the first.
    /// </summary>
    public class PluginManager : IPluginManager
    {
        private readonly Dictionary<string, IPlugin> _plugins = new Dictionary<string, IPlugin>();

        public IPlugin GetPlugin(string name)
        {
            IPlugin plugin;
            return _plugins.TryGetValue(name, out plugin) ? plugin : null;
        }

        public void RegisterPlugin(IPlugin plugin)
        {
            _plugins[plugin.GetPluginName()] = plugin;
        }

        public bool PluginLoadedAndAvailable(string name)
        {
            return _plugins.ContainsKey(name);
        }
    }
}
