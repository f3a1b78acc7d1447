/*
 * Filters a room object's Punkts by connection point type, giving either all sockets or only the
 * first pin.
 */
using System.Collections.Generic;
using System.Linq;

using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.DataModel
{
    public static class RoomObjectDataExtensions
    {
        public static IEnumerable<Punkt> GetSockets(this RoomObjectData ro)
        {
            // Deferred query that reads ro.Punkts each time it is enumerated, so later changes to
            // that collection show up in the result.
            var socket = from punkt in ro.Punkts
                         where punkt.ConnectionPointType == Punkt.PunktType.Socket
                         select punkt;
            return socket;
        }

        public static Punkt GetPin(this RoomObjectData ro)
        {
            var socket = from punkt in ro.Punkts
                         where punkt.ConnectionPointType == Punkt.PunktType.Pin
                         select punkt;
            // Takes the first pin in Punkts order, or the default value when there is none.
            return socket.FirstOrDefault();
        }
    }
}
