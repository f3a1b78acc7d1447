/*
 * Moves the starting point offset of the selected tiled surface region by one step in a fixed
 * direction and commits the change as a SetRegionOffsetPointCommand. The abstract base holds the
 * direction vector and the step length. It reads and writes them under the keys "vector" and
 * "step" so the command can be stored and rebuilt. Each of the four subclasses only fixes a unit
 * vector.
 */
using System;
using Newtonsoft.Json.Linq;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Commands;
using Priteza.WP.Serialization;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Views.TwoD;

namespace Priteza.WP.ViewModel.Commands.Tiles
{
    abstract class UStepTilingKeyPoint : InteractionCommand
    {
        private Distance _step;
        private Float2 _vector;

        protected UStepTilingKeyPoint() { }

        protected UStepTilingKeyPoint(Float2 vector, Distance step)
        {
            _step = step;

            _vector = vector;
        }

        /// <summary>
        /// The keys must match those SerializeData writes, so that a stored command comes back with
        /// the same direction and step.
        /// </summary>
        protected override void Init(JObject dataObject)
        {
            _vector = dataObject.ReadFloat2("vector");
            _step = dataObject.ReadLength("step");
        }

        protected override JObject SerializeData()
        {
            JObject dataObject = new JObject();

            dataObject.WriteFloat2("vector", _vector);
            dataObject.WriteLength("step", _step);

            return dataObject;
        }

        public override void Run(UiCommandContext context)
        {
            var surfaceRegion = context.Framework.SelectionManager.GetSelection<TiledSurfaceRegion>();

            // Running with no tiled region selected throws rather than doing nothing.
            if (surfaceRegion == null)
                throw new InvalidOperationException("Trying to step offset for non-tiled region");

            // The new offset is the old one plus direction times step. With a 10 mm step, Right
            // adds 10 mm to x and Up subtracts 10 mm from y. The face that owns the region is
            // looked up among all faces of all constructions in the room.
            var offsetIsChangedCommand = new SetRegionOffsetPointCommand(context.Framework.Room.GetAllConstructions().GetAllFaces().GetRegionOwner(surfaceRegion),
                                                                         surfaceRegion, surfaceRegion.StartingPointOffset + _vector * _step);

            context.Framework.CommandsAcceptor.DoAndCommit(offsetIsChangedCommand);
        }
    }

    class UStepTilingKeyPointUp : UStepTilingKeyPoint
    {
        public UStepTilingKeyPointUp() { }

        public UStepTilingKeyPointUp(Distance step) : base(new Float2(0f, -1f), step) { }
    }

    class UStepTilingKeyPointDown : UStepTilingKeyPoint
    {
        public UStepTilingKeyPointDown() { }

        public UStepTilingKeyPointDown(Distance step) : base(new Float2(0f, 1f), step) { }
    }

    class UStepTilingKeyPointLeft : UStepTilingKeyPoint
    {
        public UStepTilingKeyPointLeft() { }

        public UStepTilingKeyPointLeft(Distance step) : base(new Float2(-1f, 0f), step) { }
    }

    class UStepTilingKeyPointRight : UStepTilingKeyPoint
    {
        public UStepTilingKeyPointRight() { }

        public UStepTilingKeyPointRight(Distance step) : base(new Float2(1f, 0f), step) { }
    }
}
