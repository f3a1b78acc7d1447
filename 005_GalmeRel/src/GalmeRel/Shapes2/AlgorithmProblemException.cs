/*
 * Base class for geometry-algorithm exceptions whose Message is rebuilt on every read. It combines
 * the stored epsilon, printed in round-trip "r" form so the exact float can be pasted back, with
 * text each subclass supplies through MakeEntitiesConstructionCodeImpl.
 */
using System;

namespace GalmeRel.Shapes2 {
    public abstract class AlgorithmProblemException : Exception {
        public readonly float Epsilon;

        public override string Message
            => MakeEntitiesConstructionCode();

        protected AlgorithmProblemException(float epsilon) {
            Epsilon = epsilon;
        }

        protected AlgorithmProblemException(float epsilon, Exception exception) : base(string.Empty, exception) {
            Epsilon = epsilon;
        }

        /// <summary>
        /// Epsilon is not assigned here, so it keeps its default of zero.
        /// </summary>
        protected AlgorithmProblemException(string message) : base(message) {
        }

        public string MakeEntitiesConstructionCode() {
            return $"Algorithm problem exception occured. var epsilon = {Epsilon.ToString("r")}; " + MakeEntitiesConstructionCodeImpl();
        }

        protected abstract string MakeEntitiesConstructionCodeImpl();
    }
}
