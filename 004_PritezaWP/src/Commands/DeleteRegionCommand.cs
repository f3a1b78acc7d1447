/*
 * Deletes a surface region from a construction face as an undoable command. A background is
 * replaced by an empty region built from cloned area and transform, and the original is kept for
 * Undo. A normal region is swapped for such an empty placeholder at the same z-index, unless it is
 * already empty, in which case it is only removed. Undo reverses whichever path Do took, and every
 * path invalidates the face.
 */
using GalmeRel;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Commands
{
  internal class DeleteRegionCommand : CommandBase
  {
    private readonly ConstructionFace _face;
    private readonly bool _background;
    private readonly SurfaceRegion _region;
    private SurfaceRegion _originalBackground;
    private EmptyRegion _emptyRegion;
    private long _index;

    public DeleteRegionCommand(ConstructionFace face, SurfaceRegion region, bool background)
    {
      _face = face;
      _region = region;
      _background = background;
    }

    public override void Do(CommandContext context)
    {
      if (_background)
      {
        var originalBackground = _face.BackgroundRegion;
        _originalBackground = originalBackground;
        var emptyBackground = new EmptyRegion(originalBackground.OriginalArea.Clone(), originalBackground.Transform.Clone());
        _face.BackgroundRegion = emptyBackground;
        context.UpdatesManager.ConstructionFace.NotifyInvalidated(_face);
      }
      else
      {
        // Deleting an already empty region leaves no placeholder, so _emptyRegion stays null and
        // Undo takes the append branch.
        if(_region is EmptyRegion)
        {
          _face.RemoveRegion(_region);
        }
        else
        {
          var emptyRegion = new EmptyRegion(_region.OriginalArea.Clone(), _region.Transform.Clone());
          // The z-index is read before removal so that the placeholder takes the same stacking
          // slot. For example, a region at index 2 is replaced by a placeholder at index 2.
          var index = _face.GetRegionZIndex(_region);
          _face.RemoveRegion(_region);
          _face.AddRegion(emptyRegion, index);
          _emptyRegion = emptyRegion;
          _index = index;
        }
        context.UpdatesManager.ConstructionFace.NotifyInvalidated(_face);
      }
    }

    public override void Undo(CommandContext context)
    {
      if (_background)
      {
        _face.BackgroundRegion = _originalBackground;
        context.UpdatesManager.ConstructionFace.NotifyInvalidated(_face);
      }
      else
      {
        // Undo removes the placeholder put in by Do and re-adds the region at its original z-index.
        if (_emptyRegion != null)
        {
          _face.RemoveRegion(_emptyRegion);
          _face.AddRegion(_region, _index);
        }
        else
        {
          _face.AddRegion(_region, -1);
        }
        context.UpdatesManager.ConstructionFace.NotifyInvalidated(_face);
      }
    }
  }
}
