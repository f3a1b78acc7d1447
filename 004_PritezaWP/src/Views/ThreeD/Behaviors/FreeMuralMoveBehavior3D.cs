/*
 * Adapts the generic box-object move behaviour to free murals. Height is taken as requested, the
 * current position is read straight from the mural, and every move or resize becomes a
 * MuralMoveResizeCommand inside a composite.
 */
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Commands;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Utils;

namespace Priteza.WP.Views.ThreeD.Behaviors
{
    public class FreeMuralMoveBehavior3D : BoxObjectMovementBehaviorBase<FreeMural>
    {
        public FreeMuralMoveBehavior3D()
            : base()
        {
        }

        /// <summary>
        /// Height passes through unchanged, so free murals get no height clamping.
        /// </summary>
        protected override Distance GetContainedHeight(BoxObjectPositionInfo objectTransform, Distance requestedHeight)
        {
            return requestedHeight;
        }

        protected override CompositeCommand MakeObjectMoveResizeCommand(Distance3 position, Distance3 scale, Angle zAngle, FreeMural item)
        {
            var info = new BoxObjectPositionInfo()
            {
                Location = position, 
                Rotation = zAngle, 
                Scale = scale
            };

            var composite = new CompositeCommand();
            // Both branches add exactly one command. When the new values equal the current
            // position, the mural's own position object is passed instead of the new info.
            if (info.Equals(item.Position))
            {
                composite.Add(new MuralMoveResizeCommand(item, item.Position));
                return composite;
            }

            composite.Add(new MuralMoveResizeCommand(item, info));
            return composite;
        }

        protected override BoxObjectPositionInfo GetObjectPosition(FreeMural boxObject)
        {
            return boxObject.Position;
        }
    }
}
