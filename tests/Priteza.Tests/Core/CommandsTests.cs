using System.Collections.Generic;
using Priteza.WP.Commands;
using Xunit;

namespace Priteza.Tests.Core
{
    public class CommandsTests
    {
        private class Append : CommandBase
        {
            private readonly List<string> _log;
            private readonly string _name;

            public Append(List<string> log, string name)
            {
                _log = log;
                _name = name;
            }

            public override void Do(CommandContext context) { _log.Add(_name); }
            public override void Undo(CommandContext context) { _log.Add("undo " + _name); }
        }

        [Fact]
        public void UndoAndRedoReplayTheCommittedCommand()
        {
            var log = new List<string>();
            var manager = new CommandsManager(new UpdatesManager());

            manager.Do(new Append(log, "a"));
            manager.Commit();
            manager.Undo();
            Assert.True(manager.CanRedo);
            manager.Redo();

            Assert.Equal(new[] { "a", "undo a", "a" }, log);
            Assert.True(manager.CanUndo);
            Assert.False(manager.CanRedo);
        }

        [Fact]
        public void CompositeRunsInOrderAndUndoesInReverse()
        {
            var log = new List<string>();
            var manager = new CommandsManager(new UpdatesManager());
            var composite = new CompositeCommand();
            composite.Add(new Append(log, "a"));
            composite.Add(new Append(log, "b"));

            manager.Do(composite);
            // A second Do before the commit joins the same undo step.
            manager.Do(new Append(log, "c"));
            manager.Commit();
            manager.Undo();
            manager.Redo();

            Assert.Equal(new[] { "a", "b", "c", "undo c", "undo b", "undo a", "a", "b", "c" }, log);
            Assert.False(manager.CanRedo);
        }
    }
}
