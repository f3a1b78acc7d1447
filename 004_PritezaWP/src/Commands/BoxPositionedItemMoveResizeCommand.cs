/*
 * Base for undoable move and resize commands on box-positioned items. The constructor snapshots
 * the item's position. Do rounds the new scale, applies the new position and calls OnDone; Undo
 * restores the snapshot and calls OnUndone. Combine merges a later command on the same item into
 * this one, keeping the first old position and the latest new one, so the merged command undoes
 * back to the first position.
 */
using GalmeRel.Measurements;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Commands
{
  /// <summary>
  /// Should be used to move/resize an IBoxPositionedItem.
  /// </summary>
  public abstract class BoxPositionedItemMoveResizeCommand<T> : CommandBase where T : class, IBoxPositionedItem
  {
    private readonly T _item;
    private readonly BoxObjectPositionInfo _oldInfo;
    private BoxObjectPositionInfo _newInfo;

    #region Abstract implementations

    protected abstract void OnDone(CommandContext context);

    protected abstract void OnUndone(CommandContext context);

    #endregion
    
    protected BoxPositionedItemMoveResizeCommand(T item, BoxObjectPositionInfo newInfo)
    {
      _item = item;
      // The snapshot is taken with Clone at construction, before Do changes the item.
      _oldInfo = item.Position.Clone();
      _newInfo = newInfo;
    }

    public T Item
    {
      get { return _item; }
    }

    public BoxObjectPositionInfo NewInfo
    {
      get { return _newInfo; }
    }

    public BoxObjectPositionInfo OldInfo
    {
      get { return _oldInfo; }
    }

    #region Overrides of CommandBase

    public override CommandBase Combine(CommandBase combineWith)
    {
      var command = combineWith as BoxPositionedItemMoveResizeCommand<T>;

      // Merging requires the very same item instance. For any other command the base Combine
      // decides.
      if (command != null && ReferenceEquals(command._item, _item))
      {
        _newInfo = command._newInfo;
        return this;
      }

      return base.Combine(combineWith);
    }

    public override void Do(CommandContext context)
    {
      // Scale is rounded with a 0.1 mm step before applying. This modifies the NewInfo object that
      // was passed in.
      _newInfo.Scale = _newInfo.Scale.Round(Distance.FromMM(0.1f));

      // The item receives the NewInfo object itself, so the item and the command share it after
      // Do.
      _item.Position = _newInfo;
      OnDone(context);
    }

    public override void Undo(CommandContext context)
    {
      _item.Position = _oldInfo;
      OnUndone(context);
    }

    #endregion
  }
}
