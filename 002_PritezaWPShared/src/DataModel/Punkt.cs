/*
 * Describes a connection point, either a pin or a socket, by a location and two axis vectors, and
 * computes how to move a pin onto a socket. BuildTransform turns each point into a 4x4 matrix
 * whose columns are the location and the location offset by OrtX, OrtZ and their cross product. It
 * then finds the matrix M with M times the pin matrix equal to the socket matrix, solving it row
 * by row with a small Gaussian elimination. GetPinToSocketLocation derives a world position by
 * subtracting the rotated pin offset, measured from the object's centre, from a socket position.
 */
using System;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Shared.DataModel {
    public class Punkt {
        public enum PunktType {
            Pin,
            Socket
        }

        public enum ConnectionType {
            Armature,
            Unknown
        }

        public Punkt(Float3 location, Float3 vectorOrtX, Float3 vectorOrtZ, PunktType connectionPointType,
            int connectionId, ConnectionType type) {
            Location = location;
            OrtX = vectorOrtX;
            OrtZ = vectorOrtZ;
            ConnectionPointType = connectionPointType;
            ConnectionId = connectionId;
            Type = type;
        }

        public Punkt(float coordX, float coordY, float coordZ,
            float v1X, float v1Y, float v1Z,
            float v2X, float v2Y, float v2Z,
            PunktType connectionPointType, int conID, ConnectionType type) : this(new Float3(coordX, coordY, coordZ),
                new Float3(v1X, v1Y, v1Z),
                new Float3(v2X, v2Y, v2Z),
                connectionPointType, conID, type) {}

        public Float3 Location { get; private set; }
        public Float3 OrtX { get; private set; }
        public Float3 OrtZ { get; private set; }
        public PunktType ConnectionPointType { get; private set; }
        public int ConnectionId { get; private set; }
        public ConnectionType Type { get; private set; }

        public static Float4x4 BuildTransform(Punkt pin, Punkt socket) {
            var transform = InternalBuildTransform(pin, socket);
            // The arguments list M's entries column by column, and M's fourth row is replaced by
            // 0, 0, 0, 1, so M's translation column, transform[3], [7] and [11], appears as the
            // last group of four.
            return new Float4x4(transform[0], transform[4], transform[8], 0,
                transform[1], transform[5], transform[9], 0,
                transform[2], transform[6], transform[10], 0,
                transform[3], transform[7], transform[11], 1);
        }

        public static bool IsSocketPinCompatible(Punkt socket, Punkt pin) {
            // Only the two axis vectors are compared, using Float3's == operator; the locations
            // play no part.
            return socket.OrtX == pin.OrtX && socket.OrtZ == pin.OrtZ;
        }

        /// <summary>
        /// Row-major 4x4 matrix whose columns are the homogeneous points L, L+OrtX, L+OrtZ and
        /// L+(OrtX × OrtZ).
        /// </summary>
        private static float[] BuildU(Punkt p) {
            var result = new float[16];
            Float3 firstVector = p.Location;
            Float3 secondVector = p.OrtX;
            Float3 thirdVector = p.OrtZ;
            // The cross product keeps the four columns independent when OrtX and OrtZ are not
            // parallel. If they are parallel, the cross product is zero and the matrix is
            // singular.
            Float3 fourthVector = Float3.Cross(secondVector, thirdVector);

            Float3 tmpVector1 = firstVector + secondVector;
            Float3 tmpVector2 = firstVector + thirdVector;
            Float3 tmpVector3 = firstVector + fourthVector;

            result[0] = firstVector.X;
            result[1] = tmpVector1.X;
            result[2] = tmpVector2.X;
            result[3] = tmpVector3.X;

            result[4] = firstVector.Y;
            result[5] = tmpVector1.Y;
            result[6] = tmpVector2.Y;
            result[7] = tmpVector3.Y;

            result[8] = firstVector.Z;
            result[9] = tmpVector1.Z;
            result[10] = tmpVector2.Z;
            result[11] = tmpVector3.Z;

            // A bottom row of ones makes each column a point rather than a direction, so the
            // solved matrix carries translation as well as rotation.
            result[12] = 1;
            result[13] = 1;
            result[14] = 1;
            result[15] = 1;

            return result;
        }

        /// <summary>
        /// Solves a·x = b for a row-major 4x4 matrix a and writes the answer into x, leaving a and
        /// b unchanged because it works on copies.
        /// </summary>
        private static bool Gauss(float[] a, float[] b, float[] x) {
            int j;

            var RN = new int[4];
            float max;

            var ga = new float[16];
            var gb = new float[4];
            var y = new float[4];

            int i = 0;
            for (; i < 4; i++)
                RN[i] = i;

            i = 0;
            for (; i < 16; i++)
                ga[i] = a[i];

            i = 0;
            for (; i < 4; i++)
                x[i] = b[i];

            int k = 0;
            // For each step k it searches row k for the largest remaining entry and swaps that
            // column into place. RN records every swap so the unknowns can be put back in order at
            // the end.
            for (; k < 4; k++) {
                max = 0;
                int m = k;
                j = k;
                for (; j < 4; j++)
                    if (Math.Abs(ga[k*4 + j]) > max) {
                        max = Math.Abs(ga[k*4 + j]);
                        m = j;
                    }

                i = RN[k];
                RN[k] = RN[m];
                RN[m] = i;

                i = 0;
                for (; i < 4; i++) {
                    max = ga[i*4 + k];
                    ga[i*4 + k] = ga[i*4 + m];
                    ga[i*4 + m] = max;
                }

                // If the remaining row is all zero, m stays equal to k and these divisions are by
                // zero, which yields infinities or NaN rather than an exception.
                j = k + 1;
                for (; j < 4; j++)
                    ga[k*4 + j] /= ga[k*5];
                x[k] /= ga[k*5];

                i = k + 1;
                for (; i < 4; i++) {
                    j = k + 1;
                    for (; j < 4; j++)
                        ga[i*4 + j] -= ga[k*4 + j]*ga[i*4 + k];
                    x[i] -= x[k]*ga[i*4 + k];
                }
            }

            int n = 3;
            // Back substitution works on the normalised upper triangle, whose diagonal is
            // implicitly 1.
            for (; n >= 0; n--) {
                max = x[n];
                j = n + 1;
                for (; j < 4; j++)
                    max -= (ga[n*4 + j]*y[j]);
                y[n] = max;
            }

            i = 0;
            // This undoes the column swaps: y[i] is the value of the original unknown RN[i].
            for (; i < 4; i++)
                x[RN[i]] = y[i];

            return true;
        }

        /// <summary>
        /// Solving pinU-transposed·x = row i of socketU gives row i of M, so that M·pinU = socketU.
        /// Example: a pin at the origin and a socket at (5,0,0), both with OrtX (1,0,0) and OrtZ
        /// (0,0,1), give the identity plus a translation, so row 0 of M is 1, 0, 0, 5.
        /// </summary>
        private static float[] InternalBuildTransform(Punkt pin, Punkt socket) {
            int i, j;

            float[] pinU = BuildU(pin);
            float[] socketU = BuildU(socket);

            var gauss_b = new float[4];
            var gauss_x = new float[4];
            var tempu = new float[16];
            var invU = new float[16];

            i = 0;
            for (; i < 4; i++)
                for (j = 0; j < 4; j++)
                    tempu[i*4 + j] = pinU[j*4 + i];
            i = 0;
            for (; i < 4; i++) {
                j = 0;
                for (; j < 4; j++)
                    gauss_b[j] = socketU[i*4 + j];
                Gauss(tempu, gauss_b, gauss_x);
                j = 0;
                for (; j < 4; j++)
                    invU[i*4 + j] = gauss_x[j];
            }

            return invU;
        }

        /// <summary>
        /// Location is shifted by half the object's scale so that it is measured from the object's
        /// centre, rotated about Z by the socket object's rotation, and then subtracted from the
        /// socket's world position. Example: with no rotation, Location (1,0,0), scale (2,2,2) and
        /// a socket at (10,0,0) give (10,1,1) in native units.
        /// </summary>
        public Distance3 GetPinToSocketLocation(Distance3 pinRoomObjectScale, Distance3 worldSocketPosition,
            Angle socketRoomObjectRotation) {
            Float3 localCenter = Location - pinRoomObjectScale.ToNativeUnits()/2;
            Float3 resultLocation = localCenter.RotateAround(Float3.UnitZ, socketRoomObjectRotation);
            return worldSocketPosition - Distance3.FromNativeUnits(resultLocation);
        }
    }
}
