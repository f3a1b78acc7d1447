/*
 * Builds a T-shaped room with preset dimensions and opens it through the room-creation helper. The
 * presets are metric or imperial depending on the output units.
 */
using Priteza.WP.Commands;
using Priteza.WP.DataModel.Helpers;
using GalmeRel.Measurements;

namespace Priteza.WP.ViewModel.Commands.RoomOperations
{
    class USetTShapeRoom : InteractionCommand
    {
        public USetTShapeRoom()
        {
        }

        public override void Run(UiCommandContext context)
        {
            bool imp = Priteza.WP.Settings.OutputUnits == Settings.Units.Imperial;
            // Imperial presets are whole feet written in millimeters; for example, 4267.2 mm is 14
            // × 304.8 mm.
            var mRoomWidth = imp ? 4267.2f : 4000f; // width in millimeters
            var mRoomHeight = imp ? 1219.2f : 1500f;// height in millimeters
            var mRoomBottomPart = imp ? 1524f : 1400f;// bottom part in millimeters
            var mRoomMiddlePart = imp ? 1828.8f : 1500f;//middle part
            var mRoomRightPart = imp ? 1219.2f : 1000f;//right  part
            // The arguments go in the order width, bottom, height, right, middle, which is not the
            // order the variables are declared in.
            RoomCreationHelper.CreateRoom(context, RoomsMaker.MakeTShapeRoom(
                Distance.FromMM( mRoomWidth),
                Distance.FromMM( mRoomBottomPart),
                Distance.FromMM( mRoomHeight),
                Distance.FromMM( mRoomRightPart),
                Distance.FromMM( mRoomMiddlePart)));
        }
    }
}
