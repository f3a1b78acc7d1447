using System.Collections.Generic;
using GalmeRel;

namespace Priteza.WP.Views.ThreeD.Scene.Components
{
    /// <summary>
    /// Captures the surroundings for reflective materials inside ReflectionProbeBox, which is
    /// centred at the object's position plus BoundingBoxOffset. Ignored objects are left out of
    /// the capture.
    /// </summary>
    public class ReflectionProbeComponent : ComponentBase
    {
        public enum ReflectionProbeType
        {
            /// <summary>Captures one object's surroundings (mirrors, chrome).</summary>
            Object,
            /// <summary>Captures the whole room.</summary>
            Environment
        }

        private readonly List<long> _ignoredObjects = new List<long>();
        private Float3 _boundingBoxOffset;
        private ReflectionProbeType _probeType = ReflectionProbeType.Object;
        private BoundingBoxN<Float3> _reflectionProbeBox;

        public Float3 BoundingBoxOffset
        {
            get { return _boundingBoxOffset; }
            set
            {
                _boundingBoxOffset = value;
                Touch();
            }
        }

        public IEnumerable<long> IgnoredObjects
        {
            get { return _ignoredObjects; }
        }

        public ReflectionProbeType ProbeType
        {
            get { return _probeType; }
            set
            {
                _probeType = value;
                Touch();
            }
        }

        public BoundingBoxN<Float3> ReflectionProbeBox
        {
            get { return _reflectionProbeBox; }
            set
            {
                _reflectionProbeBox = value;
                Touch();
            }
        }

        public void AddIgnoredObject(long sceneObjectId)
        {
            if (!_ignoredObjects.Contains(sceneObjectId))
            {
                _ignoredObjects.Add(sceneObjectId);
            }
        }

        public override void Accept(IComponentVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
