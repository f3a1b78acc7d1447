/*
 * Supplies, for each kind of wall-view object, the edit behaviors a tool installs: one move/resize
 * behavior each for murals, apertures and room objects, and none for walls. The first three
 * methods are iterators, so each enumeration creates a new behavior instance.
 */
#region Usings

using System.Collections.Generic;
using System.Linq;
using Alpha;
using Priteza.Geom2D.Shapes;
using Priteza.Geom2D.Shapes.Tools;
using Priteza.WP.Commands;
using Priteza.WP.DataModel;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Utils;
using Priteza.WP.Utils.Logging;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.ThreeD;
using Priteza.WP.Views.TwoD.Constraints;
using Priteza.WP.Views.TwoD.Dimensions;
using Priteza.WP.Views.TwoD.Dimensions.Helpers;
using Priteza.WP.Views.TwoD.Dimensions.Modifiers;
using Priteza.WP.Views.TwoD.FloorView.Behaviors.Helpers;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.Snapping;
using Priteza.WP.Views.TwoD.Snapping.Factories;
using Priteza.WP.Views.TwoD.Universal.WallFloor;
using Priteza.WP.Views.TwoD.WallView.Behaviors.Helpers;
using GalmeRel.Measurements;

#endregion

namespace Priteza.WP.Views.TwoD.WallView.Behaviors.Helpers
{
    internal static class ToolReplaceHelper
    {
        public static IEnumerable<ToolBehaviorBase2D<WallView>> GetBlockEditBehaviors() { yield return new MuralMoveResizeBehavior();}

        public static IEnumerable<ToolBehaviorBase2D<WallView>> GetApertureEditBehaviors() { yield return new ApertureMoveResizeBehavior(); }

        public static IEnumerable<ToolBehaviorBase2D<WallView>> GetRoomObjectEditBehaviors() { yield return new RoomObjectMoveResizeBehavior();}		
        /// <summary>
        /// Walls get an empty sequence, so no wall-view edit behavior is ever created for them.
        /// </summary>
        public static IEnumerable<ToolBehaviorBase2D<WallView>> GetWallEditBehaviors() { return Enumerable.Empty<ToolBehaviorBase2D<WallView>>();}
    }
}
