/*
 * A process-wide set of switches reached through the static Flags instance. Every Skip property
 * starts false, and because they are mutable, any code can change them for all readers.
 */
namespace Priteza.WP
{
    public class Global
    {
        public static Global Flags = new Global();
        public bool SkipGlass { get; set; }
        public bool SkipDoubleSideFrame { get; set; }
        public bool SkipRubberSealant { get; set; }
        public bool SkipSingleProfile { get; set; }
        public bool SkipHandles { get; set; }
        public bool SkipFloor { get; set; }
        public bool SkipCeiling { get; set; }
        public bool SkipWalls { get; set; }
        public bool SkipBlocks { get; set; }
        public bool SkipApertures { get; set; }
        public bool SkipRoomObjects { get; set; }
        public bool SkipWallApertureHoles { get; set; }
    }
}
