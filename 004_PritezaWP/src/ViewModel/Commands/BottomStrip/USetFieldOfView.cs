/*
 * Sets the 3D camera's field-of-view angle, clamped to the range held in Settings, and stores that
 * angle under the "fov" key shared by Init and SerializeData.
 */
using Newtonsoft.Json.Linq;
using GalmeRel.Measurements;
using Priteza.WP.Serialization;

namespace Priteza.WP.ViewModel.Commands.BottomStrip
{
    /// <summary>
    /// Command for modifying the field of view angle
    /// </summary>
    internal class USetFieldOfView : InteractionCommand
    {
        private Angle _fieldOfView;

        public USetFieldOfView(Angle fov)
        {
            _fieldOfView = fov;
        }

        /// <summary>
        /// Leaves the angle at its default until Init reads it from the data object.
        /// </summary>
        public USetFieldOfView()
        {
            
        }

        public override void Run(UiCommandContext context)
        {
            // The clamped result is written back into the field, so a later SerializeData stores
            // the bounded angle rather than the requested one.
            if (_fieldOfView > Settings.MaximumFieldOfView)
            {
                _fieldOfView = Settings.MaximumFieldOfView;
            }
            if (_fieldOfView < Settings.MinimumFieldOfView)
            {
                _fieldOfView = Settings.MinimumFieldOfView;
            }

            context.CurrentView3D.Camera.FieldOfView = _fieldOfView;
        }

        protected override void Init(JObject dataObject)
            => _fieldOfView = dataObject.ReadAngle("fov");

        protected override JObject SerializeData()
        {
            var result = new JObject();
            result.WriteAngle("fov", _fieldOfView);
            return result;
        }
    }
}
