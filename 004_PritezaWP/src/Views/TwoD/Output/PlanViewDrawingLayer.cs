using Alpha;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Drawing.Shapes.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.Universal.WallFloor;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD.FloorView;
using Priteza.WP.Shared.DataModel.Bindings;
using Priteza.WP.Views.TwoD.Dimensions.Modifiers;
using Priteza.WP.Views.TwoD.Dimensions;

namespace Priteza.WP.Views.TwoD.Output
{
    /// <summary>
    /// Plan drawing variant. Walls and opening arcs use the construction colors and the PDF stroke
    /// thickness.
    /// </summary>
    class PlanViewDrawingLayer : FloorViewDrawingLayer<PlanView>
    {
        public PlanViewDrawingLayer(PlanView owner, ToleranceSet toleranceSet, string name) : 
            base(owner, toleranceSet, name)
        {
        }
        public override void AddAperture(Aperture aperture)
        {
            // When an opening has an arc, the arc is restyled with the wall fill and stroke so it
            // matches the walls.
            var container = ApertureDrawer.GetApertureShapeContainer(aperture, Owner).ToUIShapeContainer();

            if (container.Arc != null)
            {
                container.Arc.Shape.Brush = new Brush(Settings.ConstructionFillColor);
                container.Arc.Shape.Pen = new Pen(Settings.ConstructionStrokeColor, Settings.PdfViewWallStrokeThickness.ToNativeUnits());
            }

            container.AddPrimaryShapeTags(new InteractiveItemTag<Aperture>(aperture));
            // The pick height is the vertical middle of the opening: bottom Z plus half the Z
            // scale.
            container.AddPrimaryShapeTags(new PickableShapeTag(aperture, ToleranceSet.AperturePickTolerance, (aperture.Position.Location.Z + aperture.Position.Scale.Z / 2f).ToNativeUnits()));
            container.AddSecondaryShapeTags(new SecondaryItemTag<Aperture>(aperture));

            AddItems(container.GetAllShapes());

            ApertureShapes.Add(aperture, container);
        }

        public override void AddRoomObject(RoomObject roomObject)
        {
            var image = new Image()
        {
            Texture = roomObject.Data.TopPreviewDescriptor
        };
            // The top-view preview image covers the object's footprint in millimetres and turns
            // with the object's rotation.
            image.Scale = roomObject.GetDimensions().XY().ToMM();
            image.Location = roomObject.Position.Location.XY().ToMM();
            image.Rotation = roomObject.Position.Rotation;

            var imageShape = new UiAdapterShape<Image>(
                image,
                ZIndexHint.RoomObject,
                new InteractiveItemTag<RoomObject>(roomObject)
            );
            imageShape.Tags.Add(new PickableShapeTag(roomObject, ToleranceSet.RoomObjectPickTolerance, (roomObject.Position.Location.Z + roomObject.Position.Scale.Z / 2f).ToNativeUnits()));

            RoomObjectImages.Add(roomObject, imageShape);
            AddItem(imageShape);
        }

        public override void AddWall(Wall wall)
        {
            var polygon = new PolygonShape()
                          {
                              Path = GetWallPolygon(wall),
                              Brush = new Brush(Settings.ConstructionFillColor),
                              Pen = new Pen(Settings.ConstructionStrokeColor, Settings.PdfViewWallStrokeThickness.ToNativeUnits())
                          };

            var wallShape = new UiAdapterShape<PolygonShape>(
                polygon,
                ZIndexHint.Wall,
                new InteractiveItemTag<Wall>(wall)
            )
            {
                Tags =
                    {
                        new PickableShapeTag(wall, ToleranceSet.WallPickTolerance, 0f)
                    }
            };

            WallPolygons.Add(wall, wallShape);
            AddItem(wallShape);
        }
    }
}
