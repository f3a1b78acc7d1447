/*
 * Runs a command and commits it immediately, so it forms its own undo step.
 */
namespace Priteza.WP.Commands
{
  public static class CommandsManagerExtensions
  {
    public static void DoAndCommit(this ICommandsAcceptor acceptor, CommandBase command)
    {
      acceptor.Do(command);
      acceptor.Commit();
    }
  }
}
