using Alpha;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Apertures;
using Priteza.WP.Shared.DataModel.Constructions;
using Priteza.WP.Shared.DataModel.Murals;
using Priteza.WP.Shared.DataModel.RoofBevels;
using Priteza.WP.Shared.DataModel.RoofBevels.ComplexUiDataChanges;
using Priteza.WP.Shared.DataModel.Rooms;
using Priteza.WP.Shared.DataModel.Rooms.RoomObjects;
using Priteza.WP.Shared.DataModel.Rooms.RoomObjects.GizmoUiData;
using Priteza.WP.Shared.DataModel.WallKnots;

namespace Priteza.WP.Commands.Updates
{
}
