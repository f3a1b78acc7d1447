/*
 * Builds an Area the way a drawing path is built. MoveTo sets the pen position. Each LineTo,
 * QuadraticTo or CubicTo appends a segment that starts at the pen and then moves the pen to the
 * segment's end. Close appends a straight segment back to the start and locks the builder. Segment
 * calls and Close throw if MoveTo has not been called or once the builder is closed. Build can be
 * called at any time.
 */
using System;
using System.Collections.Generic;

namespace GalmeRel.Shapes2 {
    public class AreaBuilder<TVector> where TVector : IVector<TVector>, IEpsilonEquatable<TVector, float> {
        private readonly List<IBezier<TVector>> _curves = new List<IBezier<TVector>>();
        private bool _closed;
        private TVector _current;
        private bool _hasCurrent;

        public void MoveTo(TVector vector) {
            _hasCurrent = true;
            _current = vector;
        }

        private void ThrowIfClosed() {
            if (_closed)
                throw new InvalidOperationException("area closed");
        }

        private void ThrowIfNoCurrent() {
            if (!_hasCurrent)
                throw new InvalidOperationException("call moveTo first");
        }

        public void LineTo(TVector vector) {
            ThrowIfClosed();
            ThrowIfNoCurrent();
            _curves.Add(new Bezier1<TVector>(_current, vector));
            _current = vector;
        }

        public void QuadraticTo(TVector control, TVector end) {
            ThrowIfClosed();
            ThrowIfNoCurrent();
            // A quadratic curve is stored as a general NBezier with the three points in order:
            // start, control, end.
            _curves.Add(new NBezier<TVector>(new[] { _current, control, end }));
            _current = end;
        }

        public void CubicTo(TVector control1, TVector control2, TVector end) {
            ThrowIfClosed();
            ThrowIfNoCurrent();
            // Bezier3 takes the end point before the two controls, which differs from this
            // method's parameter order.
            _curves.Add(new Bezier3<TVector>(_current, end, control1, control2));
            _current = end;
        }

        public void Close() {
            ThrowIfClosed();
            ThrowIfNoCurrent();
            // With no segments yet, Close does nothing and leaves the builder open.
            if (_curves.Count == 0)
                return;
            // Closes to the start of the very first segment. If MoveTo was called again mid-path,
            // this point differs from the latest MoveTo.
            _curves.Add(new Bezier1<TVector>(_current, _curves[0].CalculatePoint(0f)));
            _hasCurrent = false;
            _closed = true;
        }

        public Area<TVector> Build() {
            // Area copies the list, so calling Build again after further calls gives a separate,
            // larger Area.
            return new Area<TVector>(_curves);
        }
    }
}
