/*
 * Draws a marker for every socket of a room object: a circle with a transparent fill crossed by
 * two diagonal lines. The markers are kept in a dictionary keyed by socket. `DrawSockets` creates
 * the markers and adds their shapes to the layer, `UpdateSockets` moves existing markers, and
 * `RemoveSockets` takes them off the layer and out of the dictionary. `Space` must be set before
 * any of these calls, and a room object's sockets must be drawn before they are updated or
 * removed.
 */
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel.Helpers;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.DataModel;



namespace Priteza.WP.Views.TwoD.Helpers
{
    public class SocketDrawingHelper : SimpleDrawingLayer2D
    {
        /// <summary>
        /// One socket's marker, made of three shapes that share one pen.
        /// </summary>
        class SocketEntity
        {
            private readonly UiAdapterShape<Path> _crossingLineShape1;
            private readonly UiAdapterShape<Path> _crossingLineShape2;
            private readonly UiAdapterShape<Pie> _pieShape;
            private Float2 _position;

            /// <summary>
            /// An eighth of a full turn (π/4); multiples 1/5 and 3/7 are four steps (π) apart, so
            /// each line is a full diameter.
            /// </summary>
            private readonly Angle _oneOfEight = Angle.PI / 4;

            public SocketEntity(Punkt socket)
            {
                var pen = new Pen(Settings.SocketGizmoColor);
                // The fill is fully transparent, so only the pen outline of the circle shows.
                var brush = new Brush(Shared.Colors.WithAlpha(default(Float4),0));
                // Only the circle carries a `SocketTag` with the attach epsilon; both lines carry
                // a `SecondaryItemTag` for the same socket.
                _pieShape = new UiAdapterShape<Pie>(new Pie
                {
                    RadiusX = Settings.SocketGizmoRadius.ToNativeUnits(),
                    RadiusY = Settings.SocketGizmoRadius.ToNativeUnits(),
                    Pen = pen,
                    Brush = brush
                }, ZIndexHint.Gizmo, new SocketTag(socket, Settings.SocketAttachEpsilon, 0));

                _crossingLineShape1 = new UiAdapterShape<Path>(new Path {Pen = pen }, ZIndexHint.Gizmo, new SecondaryItemTag<Punkt>(socket));
                _crossingLineShape2 = new UiAdapterShape<Path>(new Path {Pen = pen }, ZIndexHint.Gizmo, new SecondaryItemTag<Punkt>(socket));
            }

            public void UpdatePosition(Float2 position)
            {
                this._position = position;

                // The radius is recomputed from settings on every call, so it follows the current
                // `SocketGizmoRadius` value.
                var radiusNativeUnits = (Settings.SocketGizmoRadius).ToNativeUnits();

                _pieShape.Shape.Location = _position;

                // The vector (0, r) is rotated by π/4 and by 5π/4 around the origin to give
                // opposite ends of the first diagonal through `position`.
                var startPoint = position + new Float2(0, radiusNativeUnits).RotateAround(Float2.Zero, _oneOfEight * 1);
                var endPoint = position + new Float2(0, radiusNativeUnits).RotateAround(Float2.Zero, _oneOfEight * 5);
                _crossingLineShape1.Shape.Points = new[]
                {
                    startPoint,
                    endPoint
                };

                // Rotations of 3π/4 and 7π/4 give the second diagonal, at right angles to the
                // first, which forms the X.
                startPoint = position + new Float2(0, radiusNativeUnits).RotateAround(Float2.Zero, _oneOfEight * 3);
                endPoint = position + new Float2(0, radiusNativeUnits).RotateAround(Float2.Zero, _oneOfEight * 7);
                _crossingLineShape2.Shape.Points = new[]
                {
                    startPoint,
                    endPoint
                };
            }

            /// <summary>
            /// Yields the circle first, then both lines; drawing and removal both rely on this set
            /// of three.
            /// </summary>
            internal IEnumerable<IUiAdapterShape> GetShapes()
            {
                yield return _pieShape;
                yield return _crossingLineShape1;
                yield return _crossingLineShape2;
            }
        }

        /// <summary>
        /// Keyed by socket; one entry per drawn socket.
        /// </summary>
        private readonly Dictionary<Punkt, SocketEntity> _sockets;

        public SocketDrawingHelper()
        {
            _sockets = new Dictionary<Punkt, SocketEntity>();
            Name = "SocketsDrawingLayer";
        }

        public CoordinateSpace2d Space { get; set; }

        /// <summary>
        /// Only builds and positions the marker; the caller registers it in `_sockets` and on the
        /// layer.
        /// </summary>
        private SocketEntity AddSocket(Punkt socket, Float2 position)
        {
            var entity = new SocketEntity(socket);
            entity.UpdatePosition(position);
            
            return entity;
        }

        public void UpdateSockets(RoomObject roomObject)
        {
            var sockets = roomObject.Data.GetSockets();
            foreach (var socket in sockets)
            {
                // The indexer throws `KeyNotFoundException` for any socket that `DrawSockets` has
                // not registered.
                _sockets[socket].UpdatePosition(Space.Project(socket.GetWorldSocketPosition(roomObject)));
            }
        }

        public void DrawSockets(RoomObject roomObject)
        {
            // The socket list is taken as an array once, before the dictionary and the layer are
            // changed.
            var sockets = roomObject.Data.GetSockets().ToArray();
            foreach (var socket in sockets)
            {
                var sock = AddSocket(socket, Space.Project(socket.GetWorldSocketPosition(roomObject)));
                // `Dictionary.Add` throws `ArgumentException` if this socket is already drawn, so
                // drawing the same object twice without removing it fails.
                _sockets.Add(socket, sock);
                AddItems(sock.GetShapes());
            }
        }

        public void RemoveSockets(RoomObject roomObject)
        {
            var socks = roomObject.Data.GetSockets();
         
            foreach (var socket in socks)
            {
                // The shapes are removed from the layer before the entry is dropped, because the
                // marker is looked up through `_sockets`.
                RemoveItems(_sockets[socket].GetShapes());
                _sockets.Remove(socket);
            }
        }
    }
}
