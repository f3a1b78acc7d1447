/*
 * Defines the undoable command contract: Do applies a change, Undo reverses it, and Combine merges
 * two commands into one composite so that they undo together.
 */
namespace Priteza.WP.Commands
{
  public abstract class CommandBase
  {
    protected CommandBase() { }

    public abstract void Do(CommandContext context);
    public abstract void Undo(CommandContext context);

    public virtual CommandBase Combine(CommandBase combineWith)
    {
      var compositeCommand = new CompositeCommand();
      compositeCommand.Add(this);
      compositeCommand.Add(combineWith);
      return compositeCommand;
    }
  }
}
