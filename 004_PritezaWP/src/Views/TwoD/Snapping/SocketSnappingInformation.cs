/*
 * Turns each socket of a room object into a point snapping primitive at the socket weight. Sockets
 * are projected into the given 2D space, and all of them share one FeedbackBase.
 */
using System.Collections.Generic;
using GalmeRel;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.DataModel;

namespace Priteza.WP.Views.TwoD.Snapping
{
    class SocketSnappingInformation : ISnappingInformation
    {
        private readonly RoomObject _roomObject;
        private readonly CoordinateSpace2d _space;

        public SocketSnappingInformation(RoomObject roomObject, CoordinateSpace2d space)
        {
            _roomObject = roomObject;
            _space = space;
        }

        public IEnumerable<ISnappingPrimitive> GetSnappingPrimitives(ViewInformation viewPort)
        {
            var feedback = new FeedbackBase();

            foreach (var socket in _roomObject.Data.GetSockets())
            {
                // The socket's world position is computed for this room object and projected with
                // the stored space, and this happens again on each enumeration.
                yield return new Primitives.PointSnappingPrimitive(_space.Project(socket.GetWorldSocketPosition(_roomObject)), feedback.OnSnapped, feedback, SnappingWeights.Socket);
            }
        }
    }
}
