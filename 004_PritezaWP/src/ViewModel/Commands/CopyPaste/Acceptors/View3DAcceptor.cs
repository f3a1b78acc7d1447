/*
 * Copy-paste acceptor for the 3D view. It combines the object cases of the floor and wall
 * acceptors, where mural blocks, apertures and room objects become create tools, with the material
 * cases of the region acceptor, where tiled and textured regions become assign tools. Copy never
 * marks entries content-only, and pasting needs the current view to be a 3D view.
 */
using System;
using System.Linq;
using Priteza.WP.DataModel.Apertures;
using Priteza.WP.Serialization;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Apertures;
using Priteza.WP.Shared.DataModel.Tiles;
using Priteza.WP.Shared.WebProtocol.Grouts;
using GalmeRel.Measurements;
using Priteza.WP.Views;
using Priteza.WP.Views.ThreeD;
using Priteza.WP.Views.TwoD.FloorView;
using Priteza.WP.Views.TwoD.WallDrawingView;
using Priteza.WP.Views.TwoD.WallView;

namespace Priteza.WP.ViewModel.Commands.CopyPaste.Acceptors
{
    public class View3DAcceptor : ICopyPasteAcceptor
    {
        public View3DAcceptor()
        {
        }

        /// <summary>
        /// Listed types are compared by exact runtime type in CanAcceptCurrent after its tab check.
        /// </summary>
        private Type[] AcceptedTypes => new[]
        {
            typeof(Mural),
            typeof(Aperture),
            typeof(RoomObject),
            typeof(TiledSurfaceRegion),
            typeof(TexturedSurfaceRegion),
            typeof(Block)
        };

        public void Paste(UiCommandContext activeContext, ClipboardData copiedObject)
        {
            var view = activeContext.CurrentView as ViewBase<View3D>;
            if (view == null)
                throw new InvalidOperationException("Pasting an object to 3d view acceptor without 3d view!");

            if (copiedObject.ClipboardObject is Mural mural)
            {
                UHelper.SetBlockCreateTool(activeContext, new PredefinedBlockFactory(mural));
                return;
            }

            if (copiedObject.ClipboardObject is Aperture aperture)
            {
                // The aperture is rebuilt from its catalog entry, found by manufacturer id and
                // order number, so the create tool gets a freshly loaded instance.
                var item = AperturesDatabase.Instance.GetItem(aperture.Data.Metadata.ManufacturerId, aperture.Data.Metadata.OrderNumber);
                var cap = ApertureSerializer.LoadAperture(item.Cap);
                UHelper.SetApertureCreateModeTool(activeContext, cap);
                return;
            }

            if (copiedObject.ClipboardObject is RoomObject roomObject)
            {
                // Cloned so the create tool works on its own copy of the data.
                UHelper.SetRoomObjectCreateTool(activeContext, roomObject.Data.Clone());
                return;
            }

            if (copiedObject.ClipboardObject is TiledSurfaceRegion tiledRegion)
            {
                // Tile or Material assigns a clone of the tiling schema, Joint assigns grout
                // metadata and colour, and any other tab returns with no tool change.
                if (activeContext.UiState.LeftPanel.ActiveTab == UiState.Tab.Tile ||
                    activeContext.UiState.LeftPanel.ActiveTab == UiState.Tab.Material)
                {
                    UHelper.SetRegionAssignTool(activeContext,
                        new TiledRegionFactory(tiledRegion.TilingSchema.Clone()));
                }
                if (activeContext.UiState.LeftPanel.ActiveTab == UiState.Tab.Joint)
                {
                    UHelper.SetJointColorAssignTool(activeContext,
                        new GroutInfo(tiledRegion.Grout.Metadata, tiledRegion.Grout.Color));
                }
                return;
            }

            if (copiedObject.ClipboardObject is TexturedSurfaceRegion texturedRegion)
            {
                // Unlike a tiled region, a textured region sets the assign tool whatever tab is
                // active, with a default texture offset.
                UHelper.SetRegionAssignTool(activeContext,
                    new TexturedRegionFactory(texturedRegion.MaterialInfo, texturedRegion.WorldTextureSize, default(Distance2), texturedRegion.TexturingAngle));
                return;
            }

            throw new NotImplementedException($"Unsupported pasted object!");
        }

        public ClipboardData Copy(IView view, Room room, UiState activeContext, object sourceObject, object copiedObject) =>
            new ClipboardData(copiedObject, false);

        public bool CanAcceptCurrent(object @object, UiState state)
        {
            // In the Region tab these types are refused before the list is consulted; in other
            // tabs the answer comes from the exact-type list alone.
            if (@object.GetType() == typeof(TiledSurfaceRegion) ||
                @object.GetType() == typeof(EmptyRegion) ||
                @object.GetType() == typeof(TexturedRegionFactory))
            {
                if (state.LeftPanel.ActiveTab == UiState.Tab.Region)
                {
                    return false;
                }
            }

            return AcceptedTypes.Contains(@object.GetType());
        }
    }
}
