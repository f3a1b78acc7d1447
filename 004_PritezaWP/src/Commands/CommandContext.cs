/*
 * Carries the updates manager that commands use to report model changes.
 */
namespace Priteza.WP.Commands
{
  public class CommandContext
  {
    public CommandContext(IUpdatesManager updatesManager)
    {
      UpdatesManager = updatesManager;
    }

    public IUpdatesManager UpdatesManager { get; set; }
  }
}
