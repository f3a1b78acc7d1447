/*
 * Undoable command that binds a child to a parent within a room. Do adds a binding created once in
 * the constructor, returns early when the child is already bound directly to this parent, and
 * throws when the child already has some other parent binding. Undo removes that same binding
 * instance. Both invalidate child and parent through the updates manager.
 */
using System;
using Priteza.WP.DataModel;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Bindings;
using Priteza.WP.Shared.DataModel.Helpers;

namespace Priteza.WP.Commands
{
  public class BindToCommand : CommandBase
  {
    private readonly BindingChild _child;
    private readonly BindingParent _parent;
    private readonly Room _room;
    private readonly Binding _newBinding;

    public BindToCommand(Room room, BindingParent parent, BindingChild child)
    {
      _room = room;
      _parent = parent;
      _child = child;
      // Because the binding is built once, Undo removes exactly the instance Do added.
      _newBinding = new Binding(_parent, _child);
    }

    public override void Do(CommandContext context)
    {
      // This early return also skips the invalidation calls, since nothing changed.
      if (_child.DataModelChild.IsBoundToDirect(_parent.DataModelParent, _room))
        return;

      Binding oldBinding;

      // Any existing parent binding is an error, because one child may not have two parents.
      if (_child.DataModelChild.TryGetParentBinding(_room, out oldBinding))
      {
        throw new InvalidOperationException("This object is already bound! Multiple bindings are conceptually not supported right now");
      }
      else
      {
        _room.AddBinding(_newBinding);
      }

      // Both ends of the binding are invalidated, since a binding affects parent and child alike.
      context.UpdatesManager.InvalidateObject(_child.DataModelChild);
      context.UpdatesManager.InvalidateObject(_parent.DataModelParent);
    }

    public override void Undo(CommandContext context)
    {
      if (_newBinding != null)
      {
        _room.Bindings.Remove(_newBinding);
      }

      context.UpdatesManager.InvalidateObject(_child.DataModelChild);
      context.UpdatesManager.InvalidateObject(_parent.DataModelParent);
    }
  }
}
