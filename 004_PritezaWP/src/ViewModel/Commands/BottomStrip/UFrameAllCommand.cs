using Newtonsoft.Json.Linq;
using Priteza.WP.Views.TwoD.Universal.WallFloor;

// ReSharper disable once CheckNamespace
namespace Priteza.WP.ViewModel.Commands.BottomStrip
{
    /// <summary>
    /// This command is called when the automatic framing is activated so that the view contents are fitting to the
    /// view bounds.
    /// </summary>
    internal class UFrameAllCommand : InteractionCommand
    {
        /// <summary>
        /// Stays false when built with the parameterless constructor unless Init reads it from
        /// serialized data.
        /// </summary>
        private bool _animate;

        public UFrameAllCommand(bool animate)
        {
            _animate = animate;
        }

        public UFrameAllCommand()
        {
        }

        /// <summary>
        /// The 1.2 factor is passed as a framing margin around the view contents.
        /// </summary>
        public override void Run(UiCommandContext context)
            => ZoomOffsetHelper.FrameAll(context.CurrentView2D, context.Framework.Animator, _animate, 1.2f);

        protected override void Init(JObject dataObject)
            => _animate = dataObject["animate"].ToObject<bool>();

        /// <summary>
        /// The flag is written as a string, and Init reads it back through ToObject of bool, so
        /// both sides must agree on this format.
        /// </summary>
        protected override JObject SerializeData()
            => new JObject
            {
                ["animate"] = _animate.ToString(),
            };
    }
}
