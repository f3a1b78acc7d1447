/*
 * Undoable reordering of a surface region within a construction face. The region's z-index is read
 * at construction; Do re-adds the region with -1 and Undo re-adds it at the stored index. Both
 * then invalidate the face.
 */
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Commands
{
  /// <summary>
  /// Should be used to bring a SurfaceRegion to the front of a ConstructionFace.
  /// </summary>
  public class BringRegionToFrontCommand : CommandBase
  {
    private readonly ConstructionFace _face;
    private readonly SurfaceRegion _region;
    private readonly long _zIndex;

    public BringRegionToFrontCommand(ConstructionFace face, SurfaceRegion region)
    {
      _face = face;
      _region = region;
      // The index is captured at construction, not in Do, so Undo restores the order as it was
      // when the command was created.
      _zIndex = _face.GetRegionZIndex(region);
    }

    public override void Do(CommandContext context)
    {
      // The region is removed before being added again, so the face never holds it twice.
      _face.RemoveRegion(_region);
      _face.AddRegion(_region, -1);

      context.UpdatesManager.ConstructionFace.NotifyInvalidated(_face);
    }

    public override void Undo(CommandContext context)
    {
      _face.RemoveRegion(_region);
      _face.AddRegion(_region, _zIndex);

      context.UpdatesManager.ConstructionFace.NotifyInvalidated(_face);
    }
  }
}
