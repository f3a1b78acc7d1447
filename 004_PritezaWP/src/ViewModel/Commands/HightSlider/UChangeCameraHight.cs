/*
 * Raises or lowers the 3D camera by a multiple of the scroll navigation speed and round-trips that
 * multiple through JSON under "factor".
 */
using Newtonsoft.Json.Linq;
using GalmeRel;
using Priteza.WP.DataModel;

namespace Priteza.WP.ViewModel.Commands.HightSlider
{
    public class UChangeCameraHight : InteractionCommand
    {
        private int _factor;

        public UChangeCameraHight(int factor)
        {
            _factor = factor;
        }

        public UChangeCameraHight()
        {
        }

        public override void Run(UiCommandContext context)
        {
            // Only Z changes: a factor of -2 lowers the camera by twice
            // MouseScrollNavigationSpeed3D, and a factor of 0, as left by the parameterless
            // constructor, leaves it in place.
            context.CurrentView3D.Camera.Location += Settings.MouseScrollNavigationSpeed3D*_factor*Float3.UnitZ;
        }

        protected override void Init(JObject dataObject)
        {
            _factor = dataObject["factor"].ToObject<int>();
        }

        protected override JObject SerializeData()
        {
            return new JObject
                   {
                       { "factor", _factor },
                   };
        }
    }
}
