/*
 * Replaces the selected item's rotation with a stored angle and keeps its location and scale. The
 * result is checked with RectangleSizeConstraint and, if it is accepted, handed to the subclass's
 * move command and committed. The angle is stored under the JSON key "location", and the
 * constructor parameter has the same name; both still hold the rotation.
 */
using System;
using Newtonsoft.Json.Linq;
using Suo;
using Priteza.WP.Commands;
using Priteza.WP.Serialization;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD;
using Priteza.WP.Views.TwoD.Constraints;
using GalmeRel.Measurements;

namespace Priteza.WP.ViewModel.Commands.Shared
{
    [ObjMember(Name = "ucommandsetblocklocation", 
        Type = "USetRectangularObjectRotation_")]
    // ReSharper disable once InconsistentNaming
    internal abstract class USetRectangularObjectRotation<T>
        : InteractionCommand
        where T : class, IBoxPositionedItem
    {
        public override void Run(UiCommandContext context)
        {
            T selectedItem = context.Framework.SelectionManager
                .GetSelection<T>();
            if (selectedItem == null)
                throw new InvalidOperationException(
                    "Tried to operate without a selected block");

            BoxObjectPositionInfo positionInfo =
                selectedItem.Position.Clone();
            // Only the rotation changes; the stored location is kept as it was, so the item turns
            // in place around that point as the model defines it.
            positionInfo.Rotation = _rotation;

            // A true result rejects the edit, and Run then returns without issuing a command.
            bool invalid = RectangleSizeConstraint.ConstrainBlock(
                new RectangularObjectEditInfo(
                    positionInfo.Location.XY(),
                    positionInfo.Scale.XY(),
                    positionInfo.Rotation));
            if (invalid)
                return;

            var changePositionCommand =
                GetMoveResizeCommand(selectedItem, positionInfo);
            context.CommandsManager.DoAndCommit(changePositionCommand);
        }

        protected abstract CommandBase GetMoveResizeCommand(
            T boxObject, BoxObjectPositionInfo info);

        #region Implementation details

        /// <summary>
        /// Default angle until a constructor argument or Init sets it.
        /// </summary>
        private Angle _rotation;

        public USetRectangularObjectRotation()
        {
        }

        public USetRectangularObjectRotation(Angle location)
        {
            _rotation = location;
        }

        protected override void Init(JObject dataObject)
        {
            // Reads the same "location" key that SerializeData writes with WriteAngle.
            _rotation = dataObject.ReadAngle("location");
        }

        protected override JObject SerializeData()
        {
            JObject dataObject = new JObject();
            dataObject.WriteAngle("location", _rotation);
            return dataObject;
        }

        #endregion
    }
}
