/*
 * Internal contract exposing the front end's triangle and shape caches, resources, dynamic font,
 * text interaction layer, edit icon and renderer, plus conversion of Float2 paths or x,y pairs to
 * Vector3 and shape lookup by id or by view containment.
 */
using FrontEnd.UnityGL.CachedShapes;
using FrontEnd.UnityGL.Interaction;
using FrontEnd.UnityGL.Triangulation;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Resources;
using UnityEngine;
using GalmeRel;

namespace FrontEnd.UnityGL
{
    internal interface IFrontend
    {
        TriangleCache PolygonCache { get; }
        TriangleCache EllipseCache { get; }
        IResourcesProvider ResourcesProvider { get; }
        Font UnityDynamicFont { get; }
        TextInteractionLayer TextInteractionLayer { get; }
        Texture2D EditDimensionIcon { get; }
        ShapeCache ShapeCache { get; }
        Renderer2D TheRenderer { get; }
        Vector3[] Transform(Float2[] path);
        Vector3 Transform(float x, float y);

        bool ViewContainsShape(IUiAdapterShape shape);
        IUiAdapterShape GetShapeById(long shapeId);
    }
}
