/*
 * Places the selected item from a stored point that is treated as a corner. Half of the item's
 * scale, rotated by the item's rotation, is added to that point to get the center location, which
 * is what the position info holds. The new position is checked with RectangleSizeConstraint, and
 * only when it passes is it handed to the subclass's move command and committed. The point
 * round-trips through JSON under "location".
 */
using System;
using Newtonsoft.Json.Linq;
using Suo;
using Priteza.WP.Commands;
using Priteza.WP.Serialization;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD;
using Priteza.WP.Views.TwoD.Constraints;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.ViewModel.Commands.Shared
{
    [ObjMember(Name = "ucommandsetblockxy", 
        Type = "USetRectangularObjectLocation_")]
    // ReSharper disable once InconsistentNaming
    internal abstract class USetRectangularObjectLocation<T>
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

            // The scale is rotated about Z by the item's rotation, so the half-extent offset
            // follows the item's orientation.
            Distance3 scale =
                selectedItem.Position.Scale.RotateAround(Float3.UnitZ,
                    selectedItem.Position.Rotation);
            // With _location (100,50,0) and a rotated scale of (40,20,10), the stored center is
            // (120,60,5).
            positionInfo.Location = new Distance3(
                _location.X + scale.X / 2,
                _location.Y + scale.Y / 2,
                _location.Z + scale.Z / 2);

            // A true result means the edit is rejected; the command then returns silently and
            // issues no command.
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
        /// Stays at its default when the parameterless constructor is used, until Init fills it.
        /// </summary>
        private Distance3 _location;

        public USetRectangularObjectLocation()
        {
        }

        public USetRectangularObjectLocation(Distance3 location)
        {
            _location = location;
        }

        protected override void Init(JObject dataObject)
        {
            // Reads the same key that SerializeData writes.
            _location = dataObject.ReadLength3("location");
        }

        protected override JObject SerializeData()
        {
            JObject dataObject = new JObject();
            dataObject.WriteLength3("location", _location);
            return dataObject;
        }

        #endregion
    }
}
