/*
 * Holds a shape as an ordered list of Bezier segments, copied from the given sequence so later
 * changes to that source do not alter the area.
 */
using System.Collections.Generic;

namespace GalmeRel.Shapes2 {
    public class Area<TVector> : IShape<TVector> where TVector : IVector<TVector> {
        private readonly List<IBezier<TVector>> _beziers;

        public Area(IEnumerable<IBezier<TVector>> beziers) {
            _beziers = new List<IBezier<TVector>>(beziers);
        }

        public IEnumerable<IBezier<TVector>> GetSegments() {
            return _beziers;
        }
    }
}
