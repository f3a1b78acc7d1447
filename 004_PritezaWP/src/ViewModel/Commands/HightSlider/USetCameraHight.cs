/*
 * Puts the 3D camera at an absolute height while keeping its X and Y, and stores that height in
 * JSON under "hight".
 */
using System;
using Newtonsoft.Json.Linq;
using GalmeRel;
using Priteza.WP.DataModel;

namespace Priteza.WP.ViewModel.Commands.HightSlider
{
    public class USetCameraHight : InteractionCommand
    {
        private float _value;

        public USetCameraHight()
        {
        }

        public USetCameraHight(float value)
        {
            _value = value;
        }

        public override void Run(UiCommandContext context)
        {
            // Throws rather than ignoring the request when no 3D view exists.
            if(context.CurrentView3D == null)
            {
                throw new InvalidOperationException("Slider should be hidden when 3D view is not enabled");
            }

            // Only Z is replaced: a location of (3, 4, 1) with a value of 2.5 becomes (3, 4, 2.5).
            context.CurrentView3D.Camera.Location = new Float3(context.CurrentView3D.Camera.Location.XY(), _value);
        }

        protected override void Init(JObject dataObject)
        {
            _value = dataObject["hight"].ToObject<float>();
        }

        protected override JObject SerializeData()
        {
            return new JObject
                   {
                       { "hight", _value }
                   };
        }
    }
}
