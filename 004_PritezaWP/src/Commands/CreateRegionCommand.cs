/*
 * Adds a surface region to a construction face, either as its background or as an extra region, as
 * an undoable command. For a background, Do remembers the old background before replacing it;
 * otherwise it appends the region. Undo reverses whichever case applies, and both paths invalidate
 * the face through the updates manager.
 */
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Commands
{
  public class CreateRegionCommand : CommandBase
  {
    private readonly bool _background;
    private readonly ConstructionFace _face;
    private readonly SurfaceRegion _region;
    /// <summary>
    /// Set by Do, and stays null when the face had no background.
    /// </summary>
    private SurfaceRegion _previousBackground;

    public CreateRegionCommand(SurfaceRegion region, ConstructionFace face, bool background)
    {
      _region = region;
      _face = face;
      _background = background;
    }

    public override void Do(CommandContext context)
    {
      if (_background)
      {
        _previousBackground = _face.BackgroundRegion;
        _face.BackgroundRegion = _region;
        context.UpdatesManager.ConstructionFace.NotifyInvalidated(_face);
      }
      else
      {
        _face.AddRegion(_region, -1);
        context.UpdatesManager.Region.NotifyAdded(_region);
        context.UpdatesManager.ConstructionFace.NotifyInvalidated(_face);
      }
    }

    public override void Undo(CommandContext context)
    {
      if (_background)
      {
        // Undo restores the earlier background; if there was none, it puts an empty region with the
        // same area and transform in its place.
        if (_previousBackground != null)
        {
          _face.BackgroundRegion = _previousBackground;
        }
        else
        {
          // At this point the face's background is the region set by Do, so the empty placeholder
          // copies that region's area and transform.
          var originalBackground = _face.BackgroundRegion;
          var emptyBackground = new EmptyRegion(originalBackground.OriginalArea, originalBackground.Transform);
          _face.BackgroundRegion = emptyBackground;
        }
        context.UpdatesManager.ConstructionFace.NotifyInvalidated(_face);
      }
      else
      {
        _face.RemoveRegion(_region);
        context.UpdatesManager.Region.NotifyRemoved(_region);
        context.UpdatesManager.ConstructionFace.NotifyInvalidated(_face);
      }
    }
  }
}
