/*
 * Applies a typed wall length in one of two ways. While the wall create tool is active, the length
 * goes as an event to the current view's tool event bus and steers the wall being drawn. Otherwise
 * CommandBuildHelper tries to build and commit a set-length command using the current orthogonal
 * mode. The length round-trips under the "length" key.
 */
using Newtonsoft.Json.Linq;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Commands;
using Priteza.WP.ViewModel.Commands.CopyPaste;
using Priteza.WP.Views.TwoD;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Constraints;
using Priteza.WP.Serialization;

namespace Priteza.WP.ViewModel.Commands.Walls
{
    public class USetWallLength : InteractionCommand
    {
        private Distance _length;

        public USetWallLength(Distance length)
        {
            _length = length;
        }

        public USetWallLength()
        {
        }

        public override void Run(UiCommandContext context)
        {
            if (context.UiState.IsCreateModeToolActive)
            {
                // This path uses CurrentView and its ToolManager, not the CurrentView2D used by
                // the other wall commands.
                context.CurrentView.ToolManager.EventBus.PushEvent(new WallLengthInputChangeEvent(_length));
            }
            else
            {
                CommandBuildHelper.TryBuildAndCommitSetWallLengthCommand(
                    context.Framework,
                    _length,
                    context.UiState.RightPanel.WallTab.WallOrthogonalModeEnabled);
            }
        }

        protected override void Init(JObject dataObject)
        {
            _length = dataObject.ReadLength("length");
        }

        protected override Newtonsoft.Json.Linq.JObject SerializeData()
        {
            JObject dataObject = new JObject();

            dataObject.WriteLength("length", _length);

            return dataObject;
        }

    }
}
