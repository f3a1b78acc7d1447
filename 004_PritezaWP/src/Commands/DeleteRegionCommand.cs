using GalmeRel;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Commands
{
  /// <summary>
  /// Deleting a normal region puts an empty region at the same z-index, so the face keeps a
  /// placeholder in that slot.
  /// </summary>
  internal class DeleteRegionCommand : CommandBase
  {
    private readonly ConstructionFace _face;
    private readonly bool _background;
    private readonly SurfaceRegion _region;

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
        var emptyBackground = new EmptyRegion(originalBackground.OriginalArea.Clone(), originalBackground.Transform.Clone());
        _face.BackgroundRegion = emptyBackground;
        context.UpdatesManager.ConstructionFace.NotifyInvalidated(_face);
      }
      else
      {
        // An empty region is removed outright, since replacing it would only swap one placeholder
        // for another.
        if(_region is EmptyRegion)
        {
          _face.RemoveRegion(_region);
        }
        else
        {
          var emptyRegion = new EmptyRegion(_region.OriginalArea.Clone(), _region.Transform.Clone());
          // The index is read before removal, while the region is still in the face.
          var index = _face.GetRegionZIndex(_region);
          _face.RemoveRegion(_region);
          _face.AddRegion(emptyRegion, index);
        }
        context.UpdatesManager.ConstructionFace.NotifyInvalidated(_face);
      }
    }

    public override void Undo(CommandContext context)
    {
      if (_background)
      {
        context.UpdatesManager.ConstructionFace.NotifyInvalidated(_face);
      }
      else
      {
        // Undo re-adds the region with -1 and does not remove the placeholder put in by Do.
        _face.AddRegion(_region, -1);
        context.UpdatesManager.ConstructionFace.NotifyInvalidated(_face);
      }
    }
  }
}
