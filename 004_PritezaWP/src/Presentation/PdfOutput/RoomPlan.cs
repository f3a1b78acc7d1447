/*
 * Renders a 2D room view onto a PDFjet page. The constructor measures the bounds of all visible
 * shapes and derives one uniform scale plus horizontal and vertical offsets that fit and centre
 * the drawing inside the page borders. DrawRoom then sends every visible shape, sorted by a fixed
 * layer order, through the nested visitor. The visitor turns each shape kind into PDF paths,
 * Bézier arcs, text lines or images using that shared scale and those offsets. Because image
 * textures may download asynchronously, the done callback runs only after shape traversal has
 * finished and every pending image has been drawn.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PDFjet.NET;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Measurements;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Resources;
using Priteza.WP.Shared;
using Priteza.WP.Shared.Geometry;
using Priteza.WP.Utils;
using Priteza.WP.Views.TwoD;
using Priteza.WP.Views.TwoD.Universal.WallFloor;
using Point = PDFjet.NET.Point;
using Path = PDFjet.NET.Path;
using Priteza.Geom2D.Shapes.Tools;
using Priteza.Geom2D.Triangulation;
using Priteza.Geom2D.Shapes;
using GalmeRel._2d;
using GalmeRel._2d.Priteza.Geom2D;
using Priteza.WP.Presentation.PdfOutput;

namespace Priteza.WP.Presentation.PdfOutput {
    #region Room
    public class RoomPlan {
        readonly ResourceDownloadManager _downloadManager;
        readonly float _hoffset;
        readonly float _scaleFactor;
        readonly float _voffset;
        readonly Page _page;
        readonly PDF _pdf;
        readonly IView2D _view;
        public RoomPlan(PDF pdf, Page page, ResourceDownloadManager downloadManager, int width, int height, IView2D view) {
            _page = page;
            _downloadManager = downloadManager;
            _view = view;
            _pdf = pdf;

            // Visiting every visible shape with the bounds calculator yields the rectangle that
            // the whole drawing must fit into.
            var m = new ShapeBoundsCalculator();
            foreach (var sh in view.VisibleShapes) {
                sh.Visit(m);
            }

            var dist = m.Distance2Rectangle;

            var dim = dist.GetDimensions();
            // Usable width and height are the page size minus both borders, each converted from
            // centimetres to screen pixels.
            var w = width - Settings.PdfLeftBorder.ToCM() * Settings.ScreenPixelsPerCm - Settings.PdfRightBorder.ToCM() * Settings.ScreenPixelsPerCm;
            var h = height - Settings.PdfTopBorder.ToCM() * Settings.ScreenPixelsPerCm - Settings.PdfBottomBorder.ToCM() * Settings.ScreenPixelsPerCm;
            // Taking the smaller ratio keeps the aspect ratio and fits both axes; e.g. w=1000,
            // h=500 with a 20×5 drawing gives min(50, 100) = 50.
            _scaleFactor = MathF.Min(w / dim.X.ToNativeUnits(), h / dim.Y.ToNativeUnits());
            // The offset centres the scaled drawing in the leftover space, cancels the drawing's
            // minimum coordinate and adds the border; in the 50× example the horizontal slack is
            // (1000 − 20·50)/2 = 0 and the vertical slack is (500 − 5·50)/2 = 125.
            _hoffset = ((w - dim.X.ToNativeUnits() * _scaleFactor) / 2.0F) - dist.Minimum.X.ToNativeUnits() * _scaleFactor + Settings.PdfLeftBorder.ToCM() * Settings.ScreenPixelsPerCm;
            _voffset = ((h - dim.Y.ToNativeUnits() * _scaleFactor) / 2.0F) - dist.Minimum.Y.ToNativeUnits() * _scaleFactor + Settings.PdfTopBorder.ToCM() * Settings.ScreenPixelsPerCm;
        }


        public void DrawRoom(Action onDone) {
            _page.SetPenWidth(5f);
            _page.SetBrushColor(3487288);

            // onDone is not called here directly; the iterator calls it once traversal is flagged
            // complete and no image is still pending.
            var si = new ShapeIterator(_downloadManager, _pdf, _page, _scaleFactor, _hoffset, _voffset, () => onDone());
            // OrderBy is stable, so shapes with the same layer keep their original order, and
            // lower layers are drawn first and end up underneath.
            var orderedVisibleShapes = _view.VisibleShapes.OrderBy(t => GetDrawOrder(t.ZIndexHint));
            foreach (var shN in orderedVisibleShapes) {
                shN.Visit(si);
            }

            // Setting this after the loop either finishes immediately when no image is pending, or
            // leaves the final image handler to call onDone.
            si.ShapeProcessingComplete = true;
        }

        /// <summary>
        /// Maps a layer hint to a paint order, from room objects at 1 up to dimensions at 10, so
        /// dimensions are painted last and sit on top. Any hint not listed gets 0 and is drawn
        /// before everything else.
        /// </summary>
        private int GetDrawOrder(ZIndexHint zIndexHint)
        {
            switch (zIndexHint)
            {
                case ZIndexHint.RoomObject:
                    return 1;
                case ZIndexHint.Wall:
                    return 2;
                case ZIndexHint.RoofBevel:
                    return 3;
                case ZIndexHint.Aperture:
                    return 4;
                case ZIndexHint.Gizmo:
                    return 5;
                case ZIndexHint.Grid:
                    return 6;
                case ZIndexHint.Mural:
                    return 7;
                case ZIndexHint.Region:
                    return 8;
                case ZIndexHint.Tile:
                    return 9;
                case ZIndexHint.Dimension:
                    return 10;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Visitor that converts each adapter shape into PDF drawing calls. Every point is mapped
        /// with page = model × _scaleFactor + offset.
        /// </summary>
        private class ShapeIterator : IUiAdapterShapesVisitor {
            private readonly ResourceDownloadManager _downloadManager;
            private readonly Font _f1;
            private readonly Action _onDone;
            private readonly float _hoffset;
            private readonly Page _page;
            private readonly PDF _pdf;
            /// <summary>
            /// Counts image downloads that have been started but not yet drawn; completion requires
            /// this to reach zero.
            /// </summary>
            private int _queueLength;
            private readonly float _scaleFactor;
            private bool _shapeProcessingComplete;
            private readonly float _voffset;

            public ShapeIterator(ResourceDownloadManager downloadManager, PDF pdf, Page page, float scaleFactor, float hoffset, float voffset, Action onDone) {
                _pdf = pdf;
                _page = page;
                _onDone = onDone;
                _downloadManager = downloadManager;
                // One embedded regular font instance is reused for all text; its size is reset
                // before each text shape is drawn.
                _f1 = new Font(_pdf, new MemoryStream(PdfJet.OpenSansFonts.Regular), true);
                _scaleFactor = scaleFactor;
                _hoffset = hoffset;
                _voffset = voffset;
            }

            /// <summary>
            /// Write-only trigger: it records that traversal has ended and calls onDone right away
            /// if nothing is queued.
            /// </summary>
            public bool ShapeProcessingComplete {
                set {
                    _shapeProcessingComplete = value;
                    if (_queueLength <= 0)
                        _onDone();
                }
            }

            public void Accept(IUiAdapterShape<AreaShape> polygon) {
                // Converts the area into outer rings, each carrying its inner rings, and
                // triangulates them for filling.
                RingCollection rings = RingTools.ShapeToRings(polygon.Shape.Area, 5.0);
                var triangulate = Priteza.Geom2D.Triangulation.Triangulation.Triangulate(rings);

                // A brush colour equal to Float4.Zero means no fill, so triangulation output is
                // then used only for the outlines drawn below.
                if (polygon.Shape.Brush.Color != Float4.Zero) {
                    int color = polygon.Shape.Brush.Color.ToArgb(true);
                    foreach (var triangle in triangulate) {
                        var point0 = triangulate.Points[triangle.P1].ToWebPlannerPoint();
                        var point1 = triangulate.Points[triangle.P2].ToWebPlannerPoint();
                        var point2 = triangulate.Points[triangle.P3].ToWebPlannerPoint();

                        // Each triangle is filled separately. Its three edges are also stroked in
                        // the fill colour at width 1, so edges shared between neighbouring
                        // triangles are painted too.
                        DrawPath(new List<Float2>() { point0, point1, point2 }, color, true, false);

                        DrawLine(point0, point1, color, 1f);
                        DrawLine(point0, point2, color, 1f);
                        DrawLine(point2, point1, color, 1f);
                    }
                }
                // Outer ring outlines are drawn closed in the pen colour, after any fill, so they
                // stay visible on top of it.
                List<Float2[]> edgeRingPoints = rings.ToWebPlannerRingPointCollection();

                foreach (var ring in edgeRingPoints) {
                    DrawPath(ring, polygon.Shape.Pen.Color.ToArgb(true),false, true);
                }

                // Inner rings (holes) are outlined the same way, collected from every outer ring.
                foreach (var ring in rings) {
                    List<Float2[]> innerRingPoints = ring.InnerRings.ToWebPlannerRingPointCollection();
                    foreach (var innerRing in innerRingPoints) {
                        DrawPath(innerRing, polygon.Shape.Pen.Color.ToArgb(true), false, true);
                    }
                }

            }

            public void Accept(IUiAdapterShape<PolygonShape> polygon) {
                // The fill uses the brush colour's ARGB; the outline below uses only the pen's RGB
                // together with the pen width, scaled inside DrawPath.
                if (polygon.Shape.Brush.Color != Float4.Zero)
                    DrawPath(polygon.Shape.Path, polygon.Shape.Brush.Color.ToArgb(true), true);
                DrawPath(polygon.Shape.Path, polygon.Shape.Pen.Color.RGB().ToArgb(), false, true, polygon.Shape.Pen.Width);
            }

            public void Accept(IUiAdapterShape<Pie> pie) {
                // Pies set page-level pen and brush state directly instead of using a Path object,
                // so these settings persist on the page afterwards.
                _page.SetPenWidth(pie.Shape.Pen.Width * _scaleFactor);
                _page.SetPenColor(pie.Shape.Pen.Color.ToArgb(false));
                _page.SetBrushColor(pie.Shape.Brush.Color.ToArgb(false));

                float cx = pie.Shape.Location.X * _scaleFactor + _hoffset;
                float cy = pie.Shape.Location.Y * _scaleFactor + _voffset;

                var points = new List<Point>();
                var start = pie.Shape.StartDegree;
                var end = pie.Shape.EndDegree;
                // The sweep is split into 90° segments, each drawn as one cubic Bézier. A
                // remainder over 1° adds a segment. For example, 200° gives 2 full segments plus
                // 20° (3 curves), while 90.5° stays as 1 curve that spans the whole 90.5°.
                var delta = end - start;
                var nCurves = (int)(delta.ToDegrees() / 90f);
                var remainder = delta.ToDegrees() % 90f;
                if (remainder > 1f)
                    nCurves++;
                for (int i = 0; i < nCurves; i++) {
                    var s = start + Angle.FromDegrees(90) * i;
                    // For the last segment, e is whatever sweep remains from s to the end; for
                    // every earlier segment it is overwritten with 90°.
                    var e = end - s;
                    if (i < nCurves - 1)
                        e = Angle.FromDegrees(90);

                    var m = s + e;
                    float rx = pie.Shape.RadiusX;
                    float ry = pie.Shape.RadiusY;
                    // The segment start point is UnitY negated and rotated by the start angle,
                    // stretched by the X and Y radii and then scaled to page units.
                    var v0 = -(Float2.UnitY.Rotate(s));
                    v0 = new Float2(v0.X * rx, v0.Y * ry) * _scaleFactor;
                    // The tangents are the start vector turned clockwise and the end vector turned
                    // counter-clockwise, giving the Bézier handle directions.
                    var ort0 = v0.CwOrt();
                    var v1 = -(Float2.UnitY.Rotate(m));
                    v1 = new Float2(v1.X * rx, v1.Y * ry) * _scaleFactor;
                    var ort1 = v1.CcwOrt();
                    // 0.551784 is close to the usual cubic-Bézier handle factor for a quarter
                    // ellipse. It is scaled linearly by the segment's share of 90°, so a 20°
                    // segment uses 0.551784 × 20/90 ≈ 0.1226.
                    var coef = .551784f * (e.ToDegrees() / 90f);
                    // Each segment adds its start point, two control points (flagged true) and its
                    // end point. Each start repeats the previous segment's end.
                    points.Add(new Point(cx + v0.X, cy + v0.Y));
                    points.Add(new Point(cx + v0.X + ort0.X * coef, cy + v0.Y + ort0.Y * coef, true));
                    points.Add(new Point(cx + v1.X + ort1.X * coef, cy + v1.Y + ort1.Y * coef, true));
                    points.Add(new Point(cx + v1.X, cy + v1.Y));
                }
                // Only a fully opaque brush produces a filled wedge, closed through the centre.
                // Any other alpha strokes just the arc.
                if (pie.Shape.Brush.Color.A == 1f) {
                    points.Add(new Point(cx, cy));
                    _page.DrawPath(points, Operation.FILL);
                }
                else
                    _page.DrawPath(points, Operation.STROKE);
            }

            public void Accept(IUiAdapterShape<Priteza.WP.Drawing.Shapes.Path> path) {
                DrawPath(path.Shape.Points, path.Shape.Pen.Color.RGB().ToArgb(), width: path.Shape.Pen.Width);
            }

            public void Accept(IUiAdapterShape<Priteza.WP.Drawing.Shapes.Image> image) {
                // The counter is raised before loading starts, so traversal cannot finish with
                // onDone while this image is still outstanding.
                _queueLength++;
                var imageTexture = image.Shape.Texture;
                var lastRightPanelPreviewDownloadToken = _downloadManager.MakeResourceProvider().StartLoadingTexture(imageTexture);
                // The handler is declared before it is assigned so the lambda can refer to itself
                // and unsubscribe after it runs.
                Action invokeTextureEvent = null;
                invokeTextureEvent = () => {
                    var tex = lastRightPanelPreviewDownloadToken.Result as ITexture;
                    // Location is the image centre, so half the scale is subtracted to get the
                    // top-left corner before mapping it to page coordinates.
                    var loc = ((image.Shape.Location - image.Shape.Scale * .5f) * _scaleFactor) + new Float2(_hoffset, _voffset);
                    var size = (image.Shape.Scale * _scaleFactor);
                    // Rotation is truncated to whole degrees.
                    DrawImage(tex.GetPngTexture(), loc, size, (int)image.Shape.Rotation.ToDegrees());

                    _queueLength--;
                    lastRightPanelPreviewDownloadToken.DownloadFinished -= invokeTextureEvent;
                    // onDone fires here only for the last image to finish, and only after
                    // traversal has already been flagged complete.
                    if (_queueLength <= 0 && _shapeProcessingComplete)
                        _onDone();
                };
                // Textures that are already downloaded are drawn synchronously; otherwise drawing
                // waits for the DownloadFinished event.
                if (lastRightPanelPreviewDownloadToken.IsDownloaded)
                    invokeTextureEvent();
                else
                    lastRightPanelPreviewDownloadToken.DownloadFinished += invokeTextureEvent;
            }

            /// <summary>
            /// Line shapes produce no output in this renderer.
            /// </summary>
            public void Accept(IUiAdapterShape<LineShape> line) {
            }

            public void Accept(IUiAdapterShape<Priteza.WP.Drawing.Shapes.Text> text) {
                // Font size is the shape size times 10 times the page scale, so text grows and
                // shrinks with the drawing.
                _f1.SetSize(text.Shape.Size * 10 * _scaleFactor);
                var tl = new TextLine(_f1);
                tl.SetText(text.Shape.TheText);
                var hsize = tl.GetWidth();
                var vsize = (float)tl.GetHeight();
                // The measured width and height are halved and converted back to drawing units.
                // The shape's base point is then re-expressed as a bottom-left anchor, which is
                // the position the text line is placed from.
                Float2 adjusted = AnchorPointHelper.CalculateAnchorPointForAnchorPoint(text.Shape.BasePointPosition, text.Shape.BasePoint, hsize / (2 * _scaleFactor), vsize / (2 * _scaleFactor), BasePointPosition.BottomLeft);
                // The anchor is rotated around the base point so rotated text still pivots on its
                // base point.
                Float2 pos = adjusted.RotateAround(text.Shape.BasePoint, text.Shape.Rotation);
                tl.SetPosition(pos.X * _scaleFactor + _hoffset, pos.Y * _scaleFactor + _voffset);
                // The text direction receives the rotation in degrees with its sign flipped.
                tl.SetTextDirection(-(int)text.Shape.Rotation.ToDegrees());
                tl.DrawOn(_page);
            }

            /// <summary>
            /// Grid shapes and empty shapes produce no output.
            /// </summary>
            public void Accept(IUiAdapterShape<TheGridShape> grid) {
            }

            public void Accept(EmptyShape emptyShape) {
            }

            /// <summary>
            /// Endpoints are mapped to page coordinates, but the width is passed as given, without
            /// multiplying by _scaleFactor.
            /// </summary>
            public void DrawLine(Float2 p0, Float2 p1, int color, float width) {
                var line = new Path();
                line.SetColor(color);
                line.SetWidth(width);
                line.Add(ToPoint(p0 * _scaleFactor + new Float2(_hoffset, _voffset)));
                line.Add(ToPoint(p1 * _scaleFactor + new Float2(_hoffset, _voffset)));
                line.DrawOn(_page);
            }

            private Point ToPoint(Float2 value) {
                return new Point(value.X, value.Y);
            }

            private void DrawText(Font f1, string text, Float2 p0, int angle) {
                var tl = new TextLine(f1);
                tl.SetTextDirection(-angle);
                tl.SetText(text);
                var hsize = tl.GetWidth();
                tl.SetPosition(p0.X * _scaleFactor + _hoffset - tl.GetWidth() * .5f, p0.Y * _scaleFactor + _voffset);
                tl.DrawOn(_page);
            }

            /// <summary>
            /// Only the centre is mapped to page coordinates; the radius is used as given, in page
            /// units. The outline is built from four quarter curves and stroked.
            /// </summary>
            private void DrawCircle(Float2 point, float radius) {
                float cx = point.X * _scaleFactor + _hoffset;
                float cy = point.Y * _scaleFactor + _voffset;

                var pt = new List<Point>();
                var pts0 = Path.GetCurvePoints(cx, cy, radius, radius, 0);
                var pts1 = Path.GetCurvePoints(cx, cy, radius, radius, 1);
                var pts2 = Path.GetCurvePoints(cx, cy, radius, radius, 2);
                var pts3 = Path.GetCurvePoints(cx, cy, radius, radius, 3);

                pt.AddRange(pts0);
                pts1.RemoveAt(0); // discards the first point given that it's the same as the last point in the previous curve
                pt.AddRange(pts1);
                pts2.RemoveAt(0);
                pt.AddRange(pts2);
                pts3.RemoveAt(0);
                pt.AddRange(pts3);

                _page.DrawPath(pt, Operation.STROKE);
            }

            /// <summary>
            /// Same as DrawCircle but with separate horizontal and vertical radii, also in page
            /// units.
            /// </summary>
            private void DrawEllipse(Float2 point, float hradius, float vradius) {
                float cx = point.X * _scaleFactor + _hoffset;
                float cy = point.Y * _scaleFactor + _voffset;

                var pt = new List<Point>();
                var pts0 = Path.GetCurvePoints(cx, cy, hradius, vradius, 0);
                var pts1 = Path.GetCurvePoints(cx, cy, hradius, vradius, 1);
                var pts2 = Path.GetCurvePoints(cx, cy, hradius, vradius, 2);
                var pts3 = Path.GetCurvePoints(cx, cy, hradius, vradius, 3);

                pt.AddRange(pts0);
                pts1.RemoveAt(0); // discards the first point given that it's the same as the last point in the previous curve
                pt.AddRange(pts1);
                pts2.RemoveAt(0);
                pt.AddRange(pts2);
                pts3.RemoveAt(0);
                pt.AddRange(pts3);

                _page.DrawPath(pt, Operation.STROKE);
            }


            /// <summary>
            /// List overload used for triangle fills; it sets no width, so the path keeps PDFjet's
            /// default.
            /// </summary>
            private void DrawPath(List<Float2> path, int color, bool fill = false, bool close = false) {
                var pdfpath = new Path();
                pdfpath.SetColor(color);
                pdfpath.SetFillShape(fill);
                pdfpath.SetClosePath(close);
                for (int i = 0; i < path.Count; i++) {
                    Point pt = new Point(path[i].X * _scaleFactor + _hoffset, path[i].Y * _scaleFactor + _voffset);
                    pdfpath.Add(pt);
                }
                pdfpath.DrawOn(_page);
            }

            /// <summary>
            /// Array overload whose width, 0.3 by default, is multiplied by _scaleFactor like the
            /// coordinates.
            /// </summary>
            private void DrawPath(Float2[] path, int color, bool fill = false, bool close = false, float width = 0.3f) {
                var pdfpath = new Path();
                pdfpath.SetColor(color);
                pdfpath.SetFillShape(fill);
                pdfpath.SetClosePath(close);
                pdfpath.SetWidth(width * _scaleFactor);

                for (int i = 0; i < path.Length; i++) {
                    Point pt = new Point(path[i].X * _scaleFactor + _hoffset, path[i].Y * _scaleFactor + _voffset);
                    pdfpath.Add(pt);
                }
                pdfpath.DrawOn(_page);
            }


            /// <summary>
            /// Position must already be in page coordinates; the size vector is passed as the
            /// image's X and Y scale.
            /// </summary>
            private void DrawImage(Stream imagePngStream, Float2 position, Float2 size, int degreesAngle) {
                int angl = degreesAngle;
                var im = new PDFjet.NET.Image(_pdf, imagePngStream, ImageType.PNG);
                im.SetLocation(position.X, position.Y);
                im.SetRotate(angl);
                im.SetScale(size.X, size.Y);
                im.DrawOn(_page);
            }
        }
    }
    #endregion
}
