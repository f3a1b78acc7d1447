/*
 * Sets the wall height through a SetWallHeightCommand built for the whole room rather than for a
 * selected wall, and commits it through the commands manager. The height is stored under the
 * "height" key so that Init can rebuild the command.
 */
using Newtonsoft.Json.Linq;
using Priteza.WP.Commands;
using Priteza.WP.ViewModel.Commands.CopyPaste;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Views.TwoD;
using Priteza.WP.ViewModel.Commands.CopyPaste.Acceptors;
using Priteza.WP.Serialization;

namespace Priteza.WP.ViewModel.Commands.Walls
{
    class USetWallHeight : InteractionCommand
    {
        private Distance _height;

        public USetWallHeight(Distance height)
        {
            _height = height;
        }

        public USetWallHeight()
        {
        }

        public override void Run(UiCommandContext context)
        {
            var command = new SetWallHeightCommand(context.Framework.Room, _height);
            context.CommandsManager.DoAndCommit(command);
        }

        protected override void Init(JObject dataObject)
        {
            // Must use the same key that SerializeData writes.
            _height = dataObject.ReadLength("height");
        }

        protected override Newtonsoft.Json.Linq.JObject SerializeData()
        {
            JObject dataObject = new JObject();

            dataObject.WriteLength("height", _height);

            return dataObject;
        }
    }
}
