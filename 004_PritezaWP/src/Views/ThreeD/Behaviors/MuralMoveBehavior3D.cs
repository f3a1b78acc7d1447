/*
 * Moves and resizes murals within the shared box-object movement behavior. The requested height is
 * accepted without limiting, a mural's position is read from its Position, and each move or resize
 * becomes a composite command that holds one MuralMoveResizeCommand.
 */
using System;
using Priteza.WP.Commands;
using Priteza.WP.Shared.DataModel;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.ThreeD.Behaviors
{
    public class MuralMoveBehavior3D : BoxObjectMovementBehaviorBase<Mural>
    {
        /// <summary>
        /// Returns the requested height unchanged, whatever objectTransform holds.
        /// </summary>
        protected override Distance GetContainedHeight( BoxObjectPositionInfo objectTransform, Distance requestedHeight )
        {
            return requestedHeight;
        }

        protected override CompositeCommand MakeObjectMoveResizeCommand(Distance3 position, Distance3 scale, Angle zAngle,
                                                                        Mural item)
        {
            var positionInfo = new BoxObjectPositionInfo
                               {
                                   Location = position, 
                                   Scale = scale,
                                   Rotation = zAngle
                               };
            
            var cmd = new CompositeCommand();
            
            // When nothing changed, the command is built with the mural's existing Position object
            // rather than the new, equal one.
            if (positionInfo.Equals(item.Position))
            {
                cmd.Add(new MuralMoveResizeCommand(item, item.Position));
                return cmd;
            }
            
            cmd.Add(new MuralMoveResizeCommand(item, positionInfo));
            return cmd;
        }

        protected override BoxObjectPositionInfo GetObjectPosition( Mural boxObject )
        {
            return boxObject.Position;
        }
    }
}
