/*
 * Holds what one room is made of: separate lists of apertures, bindings, murals, objects, roof
 * bevels, walls and indicators, plus one floor, one ceiling and the wall height. The list
 * references never change, but callers fill and edit their contents.
 */
using System.Collections.Generic;
using Priteza.WP.Shared.DataModel.Bindings;
using Priteza.WP.Shared.DataModel.Indicators;
using Priteza.WP.Shared.WebProtocol;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Shared.DataModel
{
    public class Room
    {
        public readonly List<Aperture> Apertures = new List<Aperture>();
        public readonly List<Binding> Bindings = new List<Binding>();
        public readonly List<Mural> Murals = new List<Mural>();
        public readonly List<RoomObject> Objects = new List<RoomObject>();
        public readonly List<RoofBevel> RoofBevels = new List<RoofBevel>();
        public readonly List<Wall> Walls = new List<Wall>();

        public readonly List<IIndicator> Indicators = new List<IIndicator>();
        public Ceiling Ceiling = new Ceiling();
        public Floor Floor = new Floor();
        public Distance WallHeight;

        public Room(Distance wallHeight)
        {
            WallHeight = wallHeight;
        }
    }
}
