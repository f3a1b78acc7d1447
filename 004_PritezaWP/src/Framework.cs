using Priteza.WP.Animations;
using Priteza.WP.Commands;
using Priteza.WP.Plugins;
using Priteza.WP.Resources;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views;

namespace Priteza.WP
{
    /// <summary>
    /// The application root: the room being edited and the services every view, tool and command
    /// reaches through it. It starts with an empty room; callers swap in a new one by setting Room.
    /// </summary>
    public class Framework
    {
        private readonly IPluginManager _pluginManager;

        public Framework(CommandsManager commandsManager, UpdatesManager updatesManager, IResourceFetcher fetcher, IPluginManager pluginManager)
        {
            _pluginManager = pluginManager;
            CommandsAcceptor = commandsManager;
            UpdatesManager = updatesManager;
            TimeProvider = SystemDateTimeNowProvider.Instance;
            Animator = new Animator(TimeProvider);
            SelectionManager = new SelectionManager(updatesManager);
            ResourceDownloadManager = new ResourceDownloadManager(fetcher);
            Room = new Room(Settings.DefaultWallHeight);
        }

        public Room Room { get; set; }

        public ISelectionManager SelectionManager { get; private set; }

        public IUpdatesManager UpdatesManager { get; private set; }

        public ICommandsAcceptor CommandsAcceptor { get; private set; }

        public Animator Animator { get; private set; }

        public ResourceDownloadManager ResourceDownloadManager { get; private set; }

        public ITimeProvider TimeProvider { get; private set; }
    }
}
