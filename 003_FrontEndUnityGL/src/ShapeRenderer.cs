/*
 * Turns UI shapes into world-space render primitives for a Unity front end, or frees their
 * resources when they are removed. ShapeRenderer is a visitor whose Mode setter picks an inner
 * visitor: AddOrUpdateVisitor for Added or Updated, RemoveVisitor for Removed. Every Accept call
 * is forwarded to that inner visitor, so Mode must be set before the first Accept.
 * AddOrUpdateVisitor breaks each shape kind into triangles, quads, glyph quads or textured images,
 * maps their points through the owner's Transform, and passes the list to the owner's ShapeCache
 * as an added or updated entry. Polygon, area and ellipse bodies come from the owner's
 * PolygonCache and EllipseCache, which are fed through AddOrUpdate before their triangles are
 * read.
 */
using Alpha;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Priteza.Geom2D.Shapes.Tools;
using Priteza.Geom2D.Triangulation;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Drawing.Shapes.Helpers;
using Priteza.WP.Resources;
using Priteza.WP.Utils;
using Priteza.WP.Views.TwoD;
using FrontEnd.UnityGL.CachedShapes;
using FrontEnd.UnityGL.CachedShapes.Shapes;
using FrontEnd.UnityGL.Interaction.Core;
using System.Linq;
using GalmeRel;
using GalmeRel.Triangulation;

namespace FrontEnd.UnityGL
{
    /// <summary>
    /// Holds no per-shape data of its own; it only routes each shape to the visitor chosen by the
    /// last Mode assignment.
    /// </summary>
    internal class ShapeRenderer : IUiAdapterShapesVisitor
    {
        #region DECLARATIONS
        /// <summary>
        /// Handed to the AddOrUpdateVisitor it creates, which reads the owner's caches, Transform,
        /// font, icon and resource provider.
        /// </summary>
        private readonly IFrontend _owner;
        #endregion
        #region FIELDS
        /// <summary>
        /// Null until Mode is first assigned, so any Accept call before that fails with a
        /// NullReferenceException.
        /// </summary>
        private IUiAdapterShapesVisitor _currentShapeOperator;
        private ChangeType _mode;
        #endregion

        #region CONSTRUCTORS
        public ShapeRenderer(IFrontend owner)
        {
            _owner = owner;
        }
        #endregion

        #region PROPERTIES
        public ChangeType Mode
        {
            get
            {
                return _mode;
            }
            // A new inner visitor is built on every assignment, even when the value is unchanged.
            // For example, setting Updated yields an AddOrUpdateVisitor with Mode Updated, whose
            // cache calls then go to ShapeUpdated. Any other value throws after _mode is already
            // stored, so _mode holds the rejected value while the previous visitor stays active.
            set
            {
                _mode = value;
                if (_mode == ChangeType.Added || _mode == ChangeType.Updated)
                {
                    _currentShapeOperator = new AddOrUpdateVisitor
                    {
                        Mode = _mode,
                        Owner = _owner
                    };
                }
                else if (_mode == ChangeType.Removed)
                {
                    _currentShapeOperator = new RemoveVisitor();
                }
                else
                    throw new InvalidOperationException("Shape mode not set correctly");

            }
        }
        #endregion

        /// <summary>
        /// Each Accept overload only forwards the shape, and the overload picked on the inner
        /// visitor follows the argument's static type.
        /// </summary>
        public void Accept(IUiAdapterShape<Path> path)
        {
            _currentShapeOperator.Accept(path);
        }

        public void Accept(IUiAdapterShape<LineShape> line)
        {
            _currentShapeOperator.Accept(line);
        }

        public void Accept(IUiAdapterShape<TheGridShape> grid)
        {
            _currentShapeOperator.Accept(grid);
        }

        public void Accept(EmptyShape emptyShape)
        {
            _currentShapeOperator.Accept(emptyShape);
        }

        public void Accept(IUiAdapterShape<Text> text)
        {
            _currentShapeOperator.Accept(text);
        }

        public void Accept(IUiAdapterShape<Image> image)
        {
            _currentShapeOperator.Accept(image);
        }

        public void Accept(IUiAdapterShape<Pie> ellipse)
        {
            _currentShapeOperator.Accept(ellipse);
        }

        public void Accept(IUiAdapterShape<PolygonShape> polygon)
        {
            _currentShapeOperator.Accept(polygon);
        }

        public void Accept(IUiAdapterShape<AreaShape> area)
        {
            _currentShapeOperator.Accept(area);
        }

        /// <summary>
        /// Converts a shape into cached primitives and stores them under that shape. Mode is copied
        /// in by ShapeRenderer and decides between ShapeAdded and ShapeUpdated for every call
        /// except the image-download callback, which always reports Updated.
        /// </summary>
        private class AddOrUpdateVisitor : IUiAdapterShapesVisitor
        {
            #region FIELDS
            public ChangeType Mode;
            public IFrontend Owner;
            #endregion

            /// <summary>
            /// The branch is chosen by vertex count. Three points become one CachedTriangle and
            /// four become one CachedQuad, each with its outline stored inside it. Five or more are
            /// triangulated by PolygonCache and outlined as separate quads. For example, a 5-point
            /// path takes the first branch and a 4-point path the last.
            /// </summary>
            public void Accept(IUiAdapterShape<PolygonShape> polygon)
            {
                var brush = polygon.Shape.Brush.Color.ToColor();
                var pen = polygon.Shape.Pen.Color.ToColor();

                // The check runs before any cache work, so a rejected polygon leaves no partial
                // entry.
                if (polygon.Shape.Path.Length < 3)
                    throw new InvalidOperationException("Polygon length is less then 3");
                if (polygon.Shape.Path.Length > 4)
                {
                    // The polygon is registered first so that GetBodyTriangles below returns
                    // triangles for its current path.
                    Owner.PolygonCache.AddOrUpdate(polygon);

                    var cachedShapes = new List<ICachedShape>();

                    var triangles = Owner.PolygonCache.GetBodyTriangles(polygon);

                    // Points equal to an earlier one are dropped before outlining, for instance a
                    // last point that repeats the first. The body triangles still come from the
                    // cache, not from this array.
                    Float2[] distinctPath = polygon.Shape.Path.Distinct().ToArray();

                    var vertices = distinctPath.TrySnapToPixel(polygon.Shape.Pen.Width);

                    if (polygon.Shape.Pen.Width > 0)
                    {
                        // Each point array the outliner returns is transformed and stored as its
                        // own pen-coloured quad. These quads enter the list before the body
                        // triangles.
                        var outline = ShapeOutliner.OutlinePolygon(vertices, 0.5f, polygon.Shape.Pen.Width);

                        var worldOutline = outline.SelectArray(points => Owner.Transform(points));
                        foreach (var quadPath in worldOutline)
                        {
                            var cachedQuad = new CachedQuad(quadPath, pen);
                            cachedShapes.Add(cachedQuad);
                        }

                    }

                    foreach (var triangle in triangles)
                    {
                        // Every body triangle is snapped and transformed on its own and filled
                        // with the brush colour.
                        var tri = new Float2[] { triangle.P1, triangle.P2, triangle.P3 };
                        var vertices1 = tri.TrySnapToPixel(polygon.Shape.Pen.Width);

                        var worldTriangle = Owner.Transform(vertices1);
                        var cachedTriangle = new CachedTriangle(worldTriangle, brush);
                        cachedShapes.Add(cachedTriangle);
                    }

                    AddOrUpdateCache(polygon, cachedShapes);
                }
                else if (polygon.Shape.Path.Length == 3)
                {
                    // This branch snaps the path as given, with no Distinct step, so repeated
                    // points are kept.
                    var vertices = polygon.Shape.Path.TrySnapToPixel(polygon.Shape.Pen.Width);
                    var world = Owner.Transform(vertices);

                    CachedTriangle cachedShape;
                    if ((polygon.Shape.Pen.Width > 0))
                    {
                        var outline = ShapeOutliner.OutlinePolygon(vertices, 0.5f, polygon.Shape.Pen.Width);

                        var worldOutline = outline.SelectArray(points => Owner.Transform(points));
                        // Body and outline go into one CachedTriangle, so the shape gets a single
                        // cache entry.
                        cachedShape = new CachedTriangle(world, worldOutline, brush, pen);
                    }
                    else
                    {
                        cachedShape = new CachedTriangle(world, brush);
                    }

                    AddOrUpdateCache(polygon, cachedShape);
                }
                else if (polygon.Shape.Path.Length == 4)
                {
                    var vertices = polygon.Shape.Path.TrySnapToPixel(polygon.Shape.Pen.Width);
                    var world = Owner.Transform(vertices);
                    CachedQuad cachedShape;
                    if (polygon.Shape.Pen.Width > 0)
                    {
                        var outline = ShapeOutliner.OutlinePolygon(vertices, 0.5f, polygon.Shape.Pen.Width);

                        var worldOutline = outline.SelectArray(points => Owner.Transform(points));
                        cachedShape = new CachedQuad(world, worldOutline, brush, pen);
                    }
                    else
                    {
                        cachedShape = new CachedQuad(world, brush);
                    }

                    AddOrUpdateCache(polygon, cachedShape);
                }
            }



            /// <summary>
            /// The ellipse is registered before its triangles are read. Body triangles use the
            /// brush colour and outline triangles the pen colour. The two lists are concatenated
            /// with body first, and no pen-width check applies here.
            /// </summary>
            public void Accept(IUiAdapterShape<Pie> ellipse)
            {
                Owner.EllipseCache.AddOrUpdate(ellipse);
                var brush = ellipse.Shape.Brush.Color.ToColor();
                var outline = ellipse.Shape.Pen.Color.ToColor();

                var bodyCached = new List<ICachedShape>();
                foreach (var triangle in Owner.EllipseCache.GetBodyTriangles(ellipse))
                {
                    var worldTriangle = Owner.Transform(new Float2[] { triangle.P1, triangle.P2, triangle.P3 });
                    bodyCached.Add(new CachedTriangle(worldTriangle, brush));
                }
                var outlineCached = new List<ICachedShape>();
                foreach (var triangle in Owner.EllipseCache.GetOutlineTriangles(ellipse))
                {
                    var worldTriangle = Owner.Transform(new Float2[] { triangle.P1, triangle.P2, triangle.P3 });
                    outlineCached.Add(new CachedTriangle(worldTriangle, outline));
                }


                AddOrUpdateCache(ellipse, bodyCached.Concat(outlineCached));
            }

            /// <summary>
            /// Only the first two snapped points are used, outlined as a single line quad of pen
            /// width. A path with fewer than two points makes the indexing throw.
            /// </summary>
            public void Accept(IUiAdapterShape<Path> path)
            {
                var pen = path.Shape.Pen.Color.ToColor();
                var vertices = path.Shape.Points.TrySnapToPixel(path.Shape.Pen.Width);

                var outline = ShapeOutliner.OutlineLine(vertices[0], vertices[1], path.Shape.Pen.Width);

                var worldPath = Owner.Transform(outline);
                var cachedQuad = new CachedQuad(worldPath, pen);

                AddOrUpdateCache(path, cachedQuad);
            }

            public void Accept(IUiAdapterShape<Image> image)
            {
                IDownloadToken token;

                // The four UV corners are matched index by index to the rectangle points below, so
                // reordering either changes how the texture is sampled.
                var uv = new[]
                         {
                             new Vector3(1, 1),
                             new Vector3(1, 0),
                             new Vector3(0, 0),
                             new Vector3(0, 1)
                         };

                var cache = View2DImageResourceMonitor.Instance;
                var rect = PolygonBuilder.MakeRectangle(image.Shape.Location, image.Shape.Scale.X, image.Shape.Scale.Y, image.Shape.Rotation);
                var worldPoints = Owner.Transform(rect);
                // The first time an image is seen, a texture load starts and its token is kept in
                // the monitor. Later visits reuse that token, so updates do not restart the load.
                if (!cache.ContainsToken(image))
                {
                    token = Owner.ResourcesProvider.StartLoadingTexture(image.Shape.Texture);
                    cache.AddToken(image, token);
                    // The delegate is first declared as null so that the lambda can refer to
                    // itself and unsubscribe after one run.
                    Action downloadFinished = null;
                    downloadFinished = () =>
                                       {
                                           // Once the shape has left the view, the finished
                                           // download changes nothing. The handler stays
                                           // subscribed in that case because it returns before
                                           // unsubscribing.
                                           if (!Owner.ViewContainsShape(image))
                                               return;

                                           // Relies on the CachedImage stored by the synchronous
                                           // call at the end of this method. It rebuilds that
                                           // image with the loaded texture and reports it as
                                           // Updated, whatever Mode was when loading began.
                                           var shape = Owner.ShapeCache.GetCachedShapes(image).First();
                                           var img = (CachedImage)shape;
                                           var changedShape = new CachedImage(img.Path, img.UV, ((CoreTexture)token.Result).Image, img.Brush);

                                           AddOrUpdateCache(image, changedShape, ChangeType.Updated);
                                           token.DownloadFinished -= downloadFinished;
                                       };
                    token.DownloadFinished += downloadFinished;

                }
                else
                {
                    token = cache.GetToken(image);
                }

                // Until the download finishes, the image is cached with a null texture and a white
                // brush. The callback above swaps in the texture later.
                Texture2D texture = null;

                if (token.IsDownloaded)
                {
                    texture = ((CoreTexture)token.Result).Image;
                }

                var cachedImage = new CachedImage(worldPoints, uv, texture, UnityEngine.Color.white);

                AddOrUpdateCache(image, cachedImage);
            }

            /// <summary>
            /// Text is built in two passes. The first measures total advance and the tallest glyph.
            /// The second places one textured quad per character around the anchor, and an editable
            /// text also gets an icon and an interaction hitbox.
            /// </summary>
            public void Accept(IUiAdapterShape<Text> text)
            {
                var textChars = new List<CharacterInfo>();
                float textWidth = 0;
                float textSize = 0;

                string txt = text.Shape.TheText;
                for (int i = 0; i < txt.Length; i++)
                {
                    var letter = txt[i];
                    CharacterInfo info;
                    Font dynamicFont = Owner.UnityDynamicFont;
                    // A glyph missing from the font texture is requested at the shape's size and
                    // then queried again. The result of the second query is not checked.
                    if (!dynamicFont.GetCharacterInfo(letter, out info, text.Shape.Size))
                    {
                        dynamicFont.RequestCharactersInTexture(letter.ToString(CultureInfo.InvariantCulture), text.Shape.Size);
                        dynamicFont.GetCharacterInfo(letter, out info, text.Shape.Size);
                    }


                    // Width is the sum of raw advances. KerningMultiplier only affects xOffset
                    // later, so centring uses the unscaled width. Three glyphs of advance 10 give
                    // textWidth 30, and with multiplier 1.2 their origins fall at 0, 12 and 24.
                    textWidth += info.advance;

                    // Abs keeps textSize positive whatever the sign of glyphHeight, so the max
                    // below compares magnitudes.
                    int glyphHeight = Math.Abs(info.glyphHeight);

                    if (textSize < glyphHeight)
                        textSize = glyphHeight;

                    textChars.Add(info);
                }

                var cachedTextShape = new List<ICachedShape>();

                float xOffset = 0;
                for (int i = 0; i < textChars.Count; i++)
                {
                    var charInfo = textChars[i];
                    // The estimate is the glyph's font size divided by 4.3. For size 43 it is 10:
                    // half of it is added to the anchor's half-height, and all of it is subtracted
                    // from the glyph's Y.
                    float fontSizeEstimation = charInfo.size / 4.3f;

                    // Converts the shape's base point from its own BasePointPosition to the middle
                    // of a box of half-width textWidth/2. The result depends on the glyph only
                    // through fontSizeEstimation.
                    var translated = AnchorPointHelper.CalculateAnchorPointForAnchorPoint(text.Shape.BasePointPosition, text.Shape.BasePoint, textWidth / 2, textSize / 2 + fontSizeEstimation / 2, BasePointPosition.Middle);

                    // X advances by the running offset, and Y drops by the glyph's maxY plus the
                    // estimate so that glyphs share a baseline.
                    var charPosition = new Float2(translated.X + xOffset, translated.Y - charInfo.maxY - fontSizeEstimation);

                    // All four corners rotate around the shape's BasePoint, not the glyph's own
                    // centre, so the whole string turns as one block.
                    var topRight = new Float2(charPosition.X + charInfo.glyphWidth, charPosition.Y + charInfo.glyphHeight).RotateAround(text.Shape.BasePoint, text.Shape.Rotation);
                    var bottomRight = new Float2(charPosition.X + charInfo.glyphWidth, charPosition.Y).RotateAround(text.Shape.BasePoint, text.Shape.Rotation);
                    var bottomLeft = new Float2(charPosition.X, charPosition.Y).RotateAround(text.Shape.BasePoint, text.Shape.Rotation);
                    var topLeft = new Float2(charPosition.X, charPosition.Y + charInfo.glyphHeight).RotateAround(text.Shape.BasePoint, text.Shape.Rotation);

                    var path = new Vector3[4];

                    path[0] = Owner.Transform(bottomLeft.X, bottomLeft.Y);
                    path[1] = Owner.Transform(bottomRight.X, bottomRight.Y);
                    path[2] = Owner.Transform(topRight.X, topRight.Y);
                    path[3] = Owner.Transform(topLeft.X, topLeft.Y);

                    var uv = new Vector3[4];
                    // UVs pair index by index with the path order bottomLeft, bottomRight,
                    // topRight, topLeft. Changing either order flips or mirrors the glyph.
                    uv[0] = charInfo.uvTopLeft;
                    uv[1] = charInfo.uvTopRight;
                    uv[2] = charInfo.uvBottomRight;
                    uv[3] = charInfo.uvBottomLeft;

                    xOffset += charInfo.advance * text.Shape.KerningMultiplier;

                    var brush = text.Shape.Brush.Color.ToColor();

                    // Marks each glyph's place in the run. For "abc" this gives Begin, Middle,
                    // End, and a single character gives OneChar. An empty string produces no
                    // glyphs at all.
                    BatchStatus status;
                    if (textChars.Count == 1)
                        status = BatchStatus.OneChar;
                    else if (i == 0)
                        status = BatchStatus.Begin;
                    else if (i == (textChars.Count - 1))
                        status = BatchStatus.End;
                    else
                        status = BatchStatus.Middle;

                    var cachedShape = new CachedText(
                                                     path,
                                                     uv,
                                                     Owner.UnityDynamicFont.material,
                                                     brush,
                                                     status
                    );

                    cachedTextShape.Add(cachedShape);
                }

                #region EDIT BOX
                if (text.Shape.IsEditable)
                {
                    // Same anchor conversion as the glyphs, but it targets Left and takes the
                    // estimate from the tallest glyph height instead of each glyph's size.
                    var textResult = AnchorPointHelper.CalculateAnchorPointForAnchorPoint(text.Shape.BasePointPosition, text.Shape.BasePoint, textWidth / 2, textSize / 2 + textSize / 4.3f / 2, BasePointPosition.Left);

                    // Builds a box of extent textSize around a point set textWidth/2 + textSize/2
                    // + 3 to the left of the converted anchor. That box is where the edit icon is
                    // placed.
                    var imageRect = BoundingBoxN.Inflate(new Float2(textResult.X - textWidth / 2 - textSize / 2 - 3, textResult.Y), new Float2(textSize, textSize));

                    var polygon = imageRect.GetPolygon();

                    var uv = new[]
                             {
                                 new Vector3(1, 1),
                                 new Vector3(1, 0),
                                 new Vector3(0, 0),
                                 new Vector3(0, 1)
                             };

                    // The icon corners rotate around the same BasePoint as the glyphs, so icon and
                    // text stay aligned.
                    var worldPos = Owner.Transform(polygon.SelectArray(point =>
                        point.RotateAround(text.Shape.BasePoint, text.Shape.Rotation)));

                    cachedTextShape.Add(new CachedImage(worldPos, uv, Owner.EditDimensionIcon, text.Shape.Brush.Color.ToColor()));

                    // The hitbox spans the text width plus one textSize for the icon, and its
                    // rotation is passed in radians.
                    var topLeft = new Float2(textResult.X - textSize / 2, textResult.Y);

                    var cachedTextSize = new Float2(textWidth + textSize, textSize);

                    // The interaction layer is updated or added in step with the cache. Any other
                    // Mode throws here, before anything is cached.
                    if (Mode == ChangeType.Updated)
                        Owner.TextInteractionLayer.UpdateTextShape(text, topLeft, cachedTextSize,
                                                                   text.Shape.BasePoint, text.Shape.Rotation.ToRadians(), Priteza.WP.Settings.AdditionalDimensionHitboxScale);
                    else if (Mode == ChangeType.Added)
                        Owner.TextInteractionLayer.AddTextShape(text, topLeft, cachedTextSize,
                                                                text.Shape.BasePoint, text.Shape.Rotation.ToRadians(), Priteza.WP.Settings.AdditionalDimensionHitboxScale);
                    else // removed
                        throw new InvalidOperationException("This shape shouldn't be here actually.");
                }
                #endregion

                // All glyph quads, plus the icon for editable text, are stored as one entry for
                // the text shape.
                AddOrUpdateCache(text, cachedTextShape);
            }

            public void Accept(IUiAdapterShape<TheGridShape> grid)
            {
                // The grid is built from the current screen size, passed height first and then
                // width.
                var gridShape = new CachedGrid(grid.Shape, Screen.height, Screen.width);
                AddOrUpdateCache(grid, gridShape);
            }

            public void Accept(EmptyShape emptyShape)
            {
                // A placeholder is stored so the empty shape still has a cache entry.
                var emptyCachedShape = new EmptyCachedShape();
                AddOrUpdateCache(emptyShape, emptyCachedShape);
            }

            public void Accept(IUiAdapterShape<LineShape> line)
            {
                // Line shapes are not converted. Adding or updating one through this visitor
                // always throws.
                throw new InvalidOperationException();
            }

            public void Accept(IUiAdapterShape<AreaShape> areaShape)
            {
                // An empty area is removed from ShapeCache, not cached, and nothing is added to
                // PolygonCache.
                if (areaShape.Shape.Area.IsEmpty())
                {
                    Owner.ShapeCache.ShapeRemoved(areaShape);
                    return;
                }

                Owner.PolygonCache.AddOrUpdate(areaShape);
                var brush = areaShape.Shape.Brush.Color.ToColor();
                var pen = areaShape.Shape.Pen.Color.ToColor();

                var triangles = Owner.PolygonCache.GetBodyTriangles(areaShape);

                // Select is deferred, so snapping and Transform run only when ShapeCache
                // enumerates the result, not at this point.
                var bodyVertexPoints = triangles.Select(t =>
                                                        Owner.Transform(t.Path.TrySnapToPixel(areaShape.Shape.Pen.Width)));
                var bodyTriangles = bodyVertexPoints.Select(t =>
                                                            (ICachedShape)new CachedTriangle(t, brush));

                if (areaShape.Shape.Pen.Width > 0)
                {
                    var outlines = new List<ICachedShape>();
                    var resultTriangles = new List<Float2[]>();
                    // The area is split into rings, which may nest, and every ring is outlined in
                    // turn.
                    RingCollection ringCollection = areaShape.Shape.Area.ShapeToRings(5d);

                    BuildRecursiveRingOutline(ringCollection, areaShape.Shape.Pen.Width, resultTriangles);

                    // Each outline point array is snapped, transformed and stored as a
                    // pen-coloured quad after the body triangles.
                    for (int i = 0; i < resultTriangles.Count; i++)
                    {
                        outlines.Add(new CachedQuad(Owner.Transform(resultTriangles[i].TrySnapToPixel(areaShape.Shape.Pen.Width)), pen));
                    }

                    bodyTriangles = bodyTriangles.Concat(outlines);
                }

                AddOrUpdateCache(areaShape, bodyTriangles);
            }

            /// <summary>
            /// Wraps a single primitive. This overload takes an explicit mode, which lets the image
            /// callback force Updated.
            /// </summary>
            private void AddOrUpdateCache(IUiAdapterShape shape, ICachedShape cachedShape, ChangeType mode)
            {
                AddOrUpdateCache(shape, new[] { cachedShape }, mode);
            }

            private void AddOrUpdateCache(IUiAdapterShape shape, ICachedShape cachedShape)
            {
                AddOrUpdateCache(shape, new[] { cachedShape }, Mode);
            }

            /// <summary>
            /// Walks the rings depth-first: each ring's outline is added first, then those of its
            /// inner rings. Everything goes into the one list the caller passed in.
            /// </summary>
            private void BuildRecursiveRingOutline(RingCollection rings, float outlineWidth, List<Float2[]> resultTriangles)
            {
                foreach (Ring ring in rings)
                {
                    var points = ring.Points.ToWebPlannerPointCollection();

                    var outlinedTriangles = ShapeOutliner.OutlinePolygon(points, 0.5f, outlineWidth);

                    resultTriangles.AddRange(outlinedTriangles);

                    BuildRecursiveRingOutline(ring.InnerRings, outlineWidth, resultTriangles);
                }
            }


            private void AddOrUpdateCache(IUiAdapterShape shape, IEnumerable<ICachedShape> cachedShapes)
            {
                AddOrUpdateCache(shape, cachedShapes, Mode);
            }

            /// <summary>
            /// Added maps to ShapeAdded and Updated to ShapeUpdated. Any other mode throws without
            /// touching the cache.
            /// </summary>
            private void AddOrUpdateCache(IUiAdapterShape shape, IEnumerable<ICachedShape> cachedShapes, ChangeType mode)
            {
                if (mode == ChangeType.Added)                
                    Owner.ShapeCache.ShapeAdded(shape, cachedShapes);
                else if (mode == ChangeType.Updated)                
                    Owner.ShapeCache.ShapeUpdated(shape, cachedShapes);
                else // remove                
                    throw new InvalidOperationException("This shape shouldn't be here actually.");
            }
        }

        /// <summary>
        /// Of all shape kinds, only images have work done here. Every other Accept is empty.
        /// </summary>
        private class RemoveVisitor : IUiAdapterShapesVisitor
        {
            public void Accept(IUiAdapterShape<Pie> ellipse)
            {
            }

            public void Accept(IUiAdapterShape<Image> image)
            {
                // The texture token is released only if one was registered, so removing an image
                // that was never loaded does nothing.
                if (View2DImageResourceMonitor.Instance.ContainsToken(image))
                    View2DImageResourceMonitor.Instance.ReleaseToken(image);
            }

            public void Accept(IUiAdapterShape<Text> text)
            {

            }

            public void Accept(EmptyShape emptyShape)
            {
            }

            public void Accept(IUiAdapterShape<TheGridShape> grid)
            {
            }

            public void Accept(IUiAdapterShape<LineShape> line)
            {
            }

            public void Accept(IUiAdapterShape<Path> path)
            {
            }

            public void Accept(IUiAdapterShape<PolygonShape> polygon)
            {
            }

            public void Accept(IUiAdapterShape<AreaShape> polygon)
            {
            }
        }

    }
}
