/*
 * Sets the selected item's scale to a stored value through the position info's SetScale, keeping
 * its location and rotation as given by the clone. The result is checked with
 * RectangleSizeConstraint and, if it is accepted, handed to the subclass's resize command and
 * committed. The scale round-trips through JSON under "scale".
 */
using System;
using Newtonsoft.Json.Linq;
using Suo;
using Priteza.WP.Commands;
using Priteza.WP.Serialization;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Constraints;
using GalmeRel.Measurements;
using Priteza.WP.Views.TwoD;

namespace Priteza.WP.ViewModel.Commands.Shared
{
    [ObjMember(Name = "ucommandsetblockscale",
        Type = "USetRectangularObjectScale_")]
    // ReSharper disable once InconsistentNaming
    internal abstract class USetRectangularObjectScale<T>
        : InteractionCommand
        where T : class, IBoxPositionedItem
    {
        public override void Run(UiCommandContext context)
        {
            T selectedItem = context
                .Framework.SelectionManager.GetSelection<T>();

            // Running without a selection of type T is treated as an error.
            if (selectedItem == null)
                throw new InvalidOperationException(
                    "Tried to operate without a selected object");

            BoxObjectPositionInfo positionInfo =
                selectedItem.Position.Clone();


            // The scale goes through SetScale instead of direct assignment, and the constraint
            // below reads the value that SetScale leaves in Scale.
            positionInfo.SetScale(_scale);
            // Only the X and Y parts of location and scale are validated; a true result rejects
            // the edit, and Run then returns without issuing a command.
            bool invalid = RectangleSizeConstraint.ConstrainBlock(
                new RectangularObjectEditInfo(
                    positionInfo.Location.XY(),
                    positionInfo.Scale.XY(),
                    positionInfo.Rotation));
            if (invalid)
                return;

            var changeScaleCommand =
                GetMoveResizeCommand(selectedItem, positionInfo);
            context.CommandsManager.DoAndCommit(changeScaleCommand);
        }

        protected abstract CommandBase GetMoveResizeCommand(
            T boxObject, BoxObjectPositionInfo info);

        #region Implementation details

        /// <summary>
        /// Default value until a constructor argument or Init sets it.
        /// </summary>
        private Distance3 _scale;

        public USetRectangularObjectScale()
        {
        }

        public USetRectangularObjectScale(Distance3 scale)
        {
            _scale = scale;
        }

        protected override void Init(JObject dataObject)
        {
            // Reads the same key that SerializeData writes.
            _scale = dataObject.ReadLength3("scale");
        }

        protected override JObject SerializeData()
        {
            JObject dataObject = new JObject();
            dataObject.WriteLength3("scale", _scale);
            return dataObject;
        }

        #endregion
    }
}
