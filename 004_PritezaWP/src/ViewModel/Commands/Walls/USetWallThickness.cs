/*
 * Changes the thickness of the selected wall while keeping its end knot where it is. The wall
 * constraint check runs first with the same end location, thickness and orthogonal mode. If it
 * reports the size as constrained, the command does nothing; otherwise a SetWallParametersCommand
 * is committed. The thickness round-trips under the "thickness" key.
 */
using Newtonsoft.Json.Linq;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Commands;
using Priteza.WP.ViewModel.Commands.CopyPaste;
using Priteza.WP.Views.TwoD;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Constraints;
using Priteza.WP.Serialization;

namespace Priteza.WP.ViewModel.Commands.Walls
{
    class USetWallThickness : InteractionCommand
    {
        private Distance _thickness;

        public USetWallThickness(Distance thickness)
        {
            _thickness = thickness;
        }

        public USetWallThickness()
        {
        }

        public override void Run(UiCommandContext context)
        {
            Wall wall = context.Framework.SelectionManager.GetSelection<Wall>();
            // Having no selected wall throws rather than being skipped.
            if (wall == null)
                throw new System.InvalidOperationException("Trying to change size for an unselected wall");

            if (WallConstraint.IsConstrainedWallSize(wall, wall.EndKnot.Location, _thickness, context.Framework.Room,
                    context.UiState.RightPanel.WallTab.WallOrthogonalModeEnabled))
                return;

            // The end location given is the wall's current one, so the thickness is the only new
            // value passed in.
            SetWallParametersCommand command = new SetWallParametersCommand(wall, wall.EndKnot.Location, _thickness,
                context.Framework.Room);
            context.Framework.CommandsAcceptor.DoAndCommit(command);
        }

        protected override void Init(JObject dataObject)
        {
            _thickness = dataObject.ReadLength("thickness");
        }

        protected override Newtonsoft.Json.Linq.JObject SerializeData()
        {
            JObject dataObject = new JObject();

            dataObject.WriteLength("thickness", _thickness);

            return dataObject;
        }
    }
}
