using Alpha;
using GalmeRel;
using Priteza.WP.Drawing.Serialization;
using Priteza.WP.Views.TwoD;

namespace Priteza.WP.Drawing.Shapes
{
    /// <summary>
    ///     Provides common members of shapes.
    /// </summary>
    public interface IUiAdapterShape : ITrackable<IUiAdapterShape>
    {
        /// <summary>
        ///     Gets the shape.
        /// </summary>
        IShape Shape
        {
            get;
        }

        /// <summary>
        ///     Gets or sets the Z-index of the shape for its z-ordering relative to
        ///     other shapes.
        /// </summary>
        int ZIndex
        {
            get; set;
        }

        /// <summary>
        ///     Gets or sets a value that indicates how should this shape be drawn relative
        ///     to other shapes.
        /// </summary>
        ZIndexHint ZIndexHint
        {
            get; set;
        }

        /// <summary>
        ///     Gets the tags of the shape.
        /// </summary>
        ShapeTags Tags
        {
            get;
        }

        /// <summary>
        ///     Accepts a visitor of shapes.
        /// </summary>
        /// <param name="visitor">The visitor.</param>
        void Visit(IUiAdapterShapesVisitor visitor);

        /// <summary>
        /// Must be called by a view if a shape should be removed from its change notifiers.
        /// </summary>
        void UnsubscribeFromChangeNotifiers();

        /// <summary>
        /// Must be called by a view if a shape is being used by multiple views that have been interacted with
        /// in an unsynchronized way.
        /// </summary>
        void Touch();
    }

    /// <summary>
    ///     Provides a common interface of extended shapes.
    /// </summary>
    /// <typeparam name="TShape">The underlying shape type.</typeparam>
    public interface IUiAdapterShape<TShape>
        : IUiAdapterShape
        where TShape : IShape
    {
        /// <summary>
        ///     Gets the shape.
        /// </summary>
        new TShape Shape
        {
            get;
        }
    }   

    /// <summary>
    /// Anchor of a shape relative to its bounds, in a 3x3 grid.
    /// </summary>
    public enum BasePointPosition
    {
        TopLeft,

        Top,

        TopRight,

        Left,

        Middle,

        Right,

        BottomLeft,

        Bottom,

        BottomRight,
    }

    /// <summary>
    /// Describes the z-index of a shape that can be used to indicate
    /// where a shape should be drawn relative to other shapes.
    /// </summary>
    public enum ZIndexHint
    {
        /// <summary>
        /// The z-index of a shape has not been set. Others are free
        /// to choose a hint of their choice.
        /// </summary>
        None = 0,

        /// <summary>
        /// The shape should be drawn in a way that it is visible from
        /// beneath a gizmo's highlight but not from beneath gizmo
        /// itself.
        /// </summary>
        Dimension,

        /// <summary>
        /// The shape should be drawn in a way that it is visible from
        /// other elements, including gizmos, unless those are not in
        /// a highlighted state.
        /// </summary>
        HighlightedGizmo,

        /// <summary>
        /// The shape should be drawn in a way that it is visible from
        /// other elements, unless those are not in a highlighted state.
        /// </summary>
        Gizmo,

        /// <summary>
        /// The shape should be drawn in a way that it is visible from
        /// beneath snapping bodies but not from beneath snapping lines.
        /// </summary>
        SnappingLine,

        /// <summary>
        /// The shape should be drawn in a way that it is visible from
        /// beneath elements in a project but not from beneath snapping
        /// lines.
        /// </summary>
        SnappingBody,

        /// <summary>
        /// The shape should be drawn in a way that it is visible from
        /// beneath snapping lines and only that.
        /// </summary>
        Tile,

        /// <summary>
        /// The highlight of a region.
        /// </summary>
        RegionHighlight,

        /// <summary>
        /// The shape should be drawn in a way that it is visible from
        /// other elements if those are not in a highlighted state. This
        /// z-index hint is very similar to z-index hint <see cref="Gizmo"/>
        /// that is acutally a region is a certain kind of gizmo. However
        /// both are seperated because other gizmo's are only displayed
        /// when the user hovers above the gizmo's highlight. Regions
        /// however are visible even when the user does not point at the
        /// region's highlight. Therefore visibility priorities needed
        /// to be separated.
        /// </summary>
        Region,

        /// <summary>
        /// The highlight of a room object.
        /// </summary>
        RoomObjectHighlight,

        /// <summary>
        /// The shape should be drawn in a way that it is visible from
        /// other elements if those are not in a highlighted state. This
        /// z-index hint is very similar to z-index hint <see cref="Gizmo"/>
        /// and <see cref="Region"/> that are also types of gizmos.
        /// However regions are only displayed when the user does not
        /// point above the RoomObject's highlight. However RoomObject's
        /// also draw their label even outside of their highlight.
        /// Therefore visibility priorities needed to be separated.
        /// </summary>
        RoomObject,

        /// <summary>
        /// The highlight of an aperture.
        /// </summary>
        ApertureHighlight,

        /// <summary>
        /// An aperture.
        /// </summary>
        Aperture,

        /// <summary>
        /// The highlight of a mural.
        /// </summary>
        MuralHighlight,

        /// <summary>
        /// A mural.
        /// </summary>
        Mural,

        /// <summary>
        /// The highlight of a wall.
        /// </summary>
        WallHightlight,

        /// <summary>
        /// A wall.
        /// </summary>
        Wall,

        /// <summary>
        /// The highlight of a roof bevel.
        /// </summary>
        RoofBevelHightlight,

        /// <summary>
        /// A roof bevel.
        /// </summary>
        RoofBevel,

        /// <summary>
        /// The tiling of floors and walls.
        /// </summary>
        FloorWallTiling,

        /// <summary>
        /// The grid.
        /// </summary>
        Grid
    }

    /// <summary>
    /// Bounds are in pixel space, while the hit-test tolerance is in millimetres.
    /// </summary>
    public interface IShape : IChangeNotifier
    {
        /// <summary>
        ///     Calculates and returns a bounding rectangle of the shape in pixel
        ///     space.
        /// </summary>
        /// <returns>
        ///     A bounding rectangle of the shape, aligned to the given world
        ///     coordinate system, given in pixel space.
        /// </returns>
        BoundingBoxN<Float2> GetBoundingRect();

        /// <summary>
        ///     Calculates whether this shape contains a mouse pointer.
        /// </summary>
        /// <param name="point">The position of a mouse pointer in 2D space.</param>
        /// <param name="tolerance">A tolerance value in mm.</param>
        /// <returns>True if this shape contains a mouse pointer.</returns>
        bool ContainsPoint(Float2 point, float tolerance);
    }

    /// <summary>
    /// Fill and stroke for shapes that have both.
    /// </summary>
    public interface IFilledShape
    {
        Brush Brush
        {
            get;
        }

        Pen Pen
        {
            get;
        }
    }
}
