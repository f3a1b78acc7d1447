/*
 * Resizes a wall to a requested length through the command system, using either the selected wall
 * or a given one. It computes the new end point and drops the request if the wall constraints
 * reject it. It may first join the moved end to another wall's knot found at that point, then
 * commits either an orthogonal move or a plain parameter change. Each step goes through
 * DoAndCommit, so a join and the resize become separate undo entries.
 */
using GalmeRel.Measurements;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Views.TwoD.Constraints.Helpers;

namespace Priteza.WP.Commands
{
  public static class CommandBuildHelper
  {
    public static void TryBuildAndCommitSetWallLengthCommand(Framework framework, Distance length, bool orthogonal = false)
    {
      Wall selectedWall = framework.SelectionManager.GetSelection<Wall>();
      TryBuildAndCommitSetWallLengthCommand(selectedWall, framework, length, orthogonal);
    }

    public static void TryBuildAndCommitSetWallLengthCommand(Wall wall, Framework framework, Distance length, bool orthogonal = false)
    {
      // A null wall is an error rather than a no-op, and this includes an empty selection passed
      // in by the overload above.
      if (wall == null)
      {
        throw new System.InvalidOperationException("Trying to change size for an unselected wall");
      }

      Distance2 endLocation = wall.EndKnotLocationForLength(length);

      // Only change size if new length doesn't trigger constraints.
      if (!Views.TwoD.Constraints.WallConstraint.IsConstrainedWallSize(wall, endLocation, wall.Thickness, framework.Room, orthogonal))
      {
        // Check if the manual resize should join with a wall on the other side.
        var endKnot1 = wall.EndKnot as WallKnot1;
        if (endKnot1 != null)
        {
          WallKnot otherKnot;
          // The wall's own two knots are excluded from the search, so only another knot within the
          // attach epsilon of the new end can be found and joined.
          if (framework.Room.TryGetWallKnotAtLocation(endLocation, new[] { wall.StartKnot, wall.EndKnot }, Settings.WallKnotAttachEpsilon, out otherKnot))
          {
            var otherKnot1 = otherKnot as WallKnot1;
            if (otherKnot1 != null)
            {
              var joinKnotsCommand = new JoinKnotsCommand(endKnot1, otherKnot1, endLocation);
              framework.CommandsAcceptor.DoAndCommit(joinKnotsCommand);
            }
          }
        }

        // The orthogonal helper receives an offset, the new end minus the current end location,
        // while the plain command receives the absolute end point.
        var cmd = orthogonal
          ? OrthoWallMoveHelper.GetOrthogonalMoveCommand(framework.Room, wall.EndKnot, endLocation - wall.EndKnot.Location)
          : (CommandBase)new SetWallParametersCommand(wall, endLocation, wall.Thickness, framework.Room);

        framework.CommandsAcceptor.DoAndCommit(cmd);
      }
    }
  }
}
