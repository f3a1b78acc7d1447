/*
 * Numbers the aperture kinds, with none as zero and explicit values 1 through 20. The kinds cover
 * hollows, frames, standard and constructive windows and doors, shaped windows such as round or
 * triangular ones, and holes.
 */
namespace Priteza.WP.Shared.DataModel.Apertures
{
    public enum ApertureTypes
    {
        none = 0,

        Hollow = 1,

        FreeHollow = 2,

        FrameAperture = 3,

        StandardAperture = 4,

        StandardWindow = 5,

        StandardDoor = 6,

        DoubleDoor = 7,

        RoundWindow = 8,

        DoubleWindow = 9,

        TopRoundedWindow = 10,

        TopRoundedWindowEx = 11,

        TopRoundedDoubleWindow = 12,

        TriangularWindow = 13,

        TriangularWindowLeft = 14,

        TriangularWindowRight = 15,

        SemicircleWindow = 16,

        Hole = 17,

        RoomObjectHole = 18,

        ConstructiveWindow = 19,

        ConstructiveDoor = 20
    }
}
