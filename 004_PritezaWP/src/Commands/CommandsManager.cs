/*
 * Keeps undo and redo history for commands. Do runs a command at once and folds it into a pending
 * current command through Combine. Commit pushes that pending command onto the undo stack as one
 * step, and Discard undoes it instead. Undo and Redo move committed commands between the two
 * stacks and throw while a command is pending. Every call gets a fresh context that wraps the same
 * updates manager.
 */
using System;
using System.Collections.Generic;

namespace Priteza.WP.Commands
{
  public class CommandsManager : ICommandsAcceptor
  {
    private readonly IUpdatesManager _updatesManager;
    private CommandBase _currentCommand;
    private readonly Stack<CommandBase> _redoStack = new Stack<CommandBase>();
    private readonly Stack<CommandBase> _undoStack = new Stack<CommandBase>();

    public CommandsManager(IUpdatesManager updatesManager)
    {
      _updatesManager = updatesManager;
    }

    public bool CanRedo { get { return _redoStack.Count != 0; } }

    public bool CanUndo { get { return _undoStack.Count != 0; } }

    public void Commit()
    {
      if (_currentCommand == null)
        return;

      _undoStack.Push(_currentCommand);
      _currentCommand = null;
      _updatesManager.ChangesCommited = true;
    }

    public void Discard()
    {
      if (_currentCommand != null)
      {
        _currentCommand.Undo(GetCommandContext());
      }
      _currentCommand = null;
    }

    public void Do(CommandBase commandBase)
    {
      // Any new change empties the redo history and marks the changes as uncommitted until Commit
      // runs.
      _redoStack.Clear();
      _updatesManager.ChangesCommited = false;

      commandBase.Do(GetCommandContext());

      // For example, Do(a), Do(b), Commit() leaves one composite of a and b on the undo stack, so
      // a single Undo reverts both.
      if (_currentCommand != null)
      {
        var newCommand = _currentCommand.Combine(commandBase);
        _currentCommand = newCommand;
      }
      else
      {
        _currentCommand = commandBase;
      }
    }

    public void Redo()
    {
      if (_currentCommand != null)
      {
        throw new InvalidOperationException("Must commit before undoing.");
      }

      if (_redoStack.Count == 0)
      {
        throw new InvalidOperationException("Nothing to redo.");
      }

      var command = _redoStack.Pop();
      command.Do(GetCommandContext());
      _undoStack.Push(command);
    }

    public void Undo()
    {
      if (_currentCommand != null)
      {
        throw new InvalidOperationException("Must commit before undoing.");
      }

      if (_undoStack.Count == 0)
      {
        throw new InvalidOperationException("Nothing to undo.");
      }

      var command = _undoStack.Pop();
      command.Undo(GetCommandContext());
      _redoStack.Push(command);
    }

    public void Clear()
    {
      _undoStack.Clear();
      _redoStack.Clear();
      _currentCommand = null;
    }

    private CommandContext GetCommandContext()
    {
      return new CommandContext(_updatesManager);
    }
  }
}
