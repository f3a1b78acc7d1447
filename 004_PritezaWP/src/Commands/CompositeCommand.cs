using System.Collections.Generic;

namespace Priteza.WP.Commands
{
    /// <summary>
    /// Several commands as one undo step: Do runs them in the order they were added, Undo reverts
    /// them in reverse order.
    /// </summary>
    public class CompositeCommand : CommandBase
    {
        private readonly List<CommandBase> _commands = new List<CommandBase>();

        public void Add(CommandBase command)
        {
            _commands.Add(command);
        }

        public override void Do(CommandContext context)
        {
            foreach (var command in _commands)
            {
                command.Do(context);
            }
        }

        public override void Undo(CommandContext context)
        {
            for (int i = _commands.Count - 1; i >= 0; i--)
            {
                _commands[i].Undo(context);
            }
        }
    }
}
