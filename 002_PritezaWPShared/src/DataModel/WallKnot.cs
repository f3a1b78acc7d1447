/*
 * Defines the points that join walls. WallKnot1 refers to one wall, WallKnot2 to a previous and a
 * next wall, and a visitor tells the two apart through Accept. Cloning either kind copies only the
 * location and leaves the wall references for the caller to link, as Wall.Clone does.
 */
using System.Diagnostics;
using Alpha;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Shared.DataModel
{
    [DebuggerDisplay("AT: {Location}")]
    public abstract class WallKnot : IPickableItem
    {
        public Distance2 Location;

        public override string ToString()
        {
            // Prints only the location, matching the debugger display.
            return Location.ToString();
        }

        #region IPickableItem Members

        public abstract IPickableItem Clone();
        public bool IsSelectable { get { return true; } }
        #endregion

        public abstract void Accept(IWallknotVisitor visitor);

    }

    public class WallKnot1 : WallKnot
    {
        /// <summary>
        /// Wall.Clone sets this to the wall whose start knot this is.
        /// </summary>
        public Wall Wall;

        public override void Accept(IWallknotVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override IPickableItem Clone()
        {
            return new WallKnot1
                       {
                           Location = Location
                       };
        }
    }

    public class WallKnot2 : WallKnot
    {
        public Wall NextWall;
        public Wall PreviousWall;

        public override void Accept(IWallknotVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override IPickableItem Clone()
        {
            return new WallKnot2
                       {
                           Location = Location
                       };
        }
    }
}
