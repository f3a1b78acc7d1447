/*
 * Keeps a highlight overlay in the 3D view in step with the current selection. On activation it
 * maps each selectable datamodel type to a highlight helper, subscribes to selection changes and
 * to invalidation and removal updates, and then highlights whatever is already selected. A
 * selection change puts the helper's drawing layer into slot 0 of a composite layer, but only when
 * the selected type differs from the one recorded in _type. Invalidations re-highlight the item
 * only if it is the current selection, and removals clear the slot. GetToolOverlay hands out that
 * one composite layer, whose content these handlers swap.
 */
using System;
using System.Collections.Generic;
using Alpha;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Utils;
using Priteza.WP.Views.ThreeD.Behaviors.Helpers;
using Priteza.WP.Views.ThreeD.Helpers;
using Priteza.WP.Views.ThreeD.Scene;
using Priteza.WP.Views.ThreeD.Scene.Components;
using GalmeRel;

namespace Priteza.WP.Views.ThreeD.Behaviors
{
    public class EntityHighlightBehavior3D : ToolBehaviorBase3D
    {
        /// <summary>
        /// Composite layer with a single used slot, index 0, holding the drawing layer of the
        /// helper for the current selection's type.
        /// </summary>
        private class ToolDrawingLayer : CompositeDrawingLayer3D
        {
            public ToolDrawingLayer()
            {
            }

            /// <summary>
            /// Declared with new, so it hides the base member of the same name. It replaces
            /// whatever layer slot 0 held before.
            /// </summary>
            public new void SetHighlightLayer(IDrawingLayer<SceneObject> manipulatorLayer)
            {
                base[0] = manipulatorLayer;
            }

            public void RemoveHighlightLayer()
            {
                // A null slot leaves the overlay showing no highlight.
                base[0] = null;
            }
        }

        private readonly ToolDrawingLayer _drawingLayer;
        /// <summary>
        /// Runtime type of the selection whose helper layer is in slot 0, or null after clearing;
        /// lets same-type selection changes skip replacing the layer.
        /// </summary>
        private Type _type;

        /// <summary>
        /// Keyed by exact runtime type, because lookups use GetType(). An unregistered type,
        /// including an unlisted subclass, makes the indexer throw KeyNotFoundException.
        /// </summary>
        protected readonly Dictionary<Type,ISelectableHighlightHelper3D> Helpers = new Dictionary<Type,ISelectableHighlightHelper3D>();

        public EntityHighlightBehavior3D()
        {
            _drawingLayer = new ToolDrawingLayer();
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            // New helpers are built and added on every activation. Dictionary.Add throws on a key
            // that is already present, so Helpers must be empty when this runs.
            var roomObjectHelper = new RoomObjectHighlightHelper3D();
            var muralHelper = new MuralHighlightHelper3D();
            var freeMuralHelper = new FreeMuralHighlightHelper3D();
            var apertureHelper = new ApertureHighlightHelper3D();
            var wallHiglightHelper = new WallHighlightHelper3D();
            var regionHelper = new RegionHighlightHelper3D(Context.View);
            var roofBevelHelper = new RoofBevelHighlightHelper3D(Context.View);

            Helpers.Add(typeof(Wall), wallHiglightHelper);
            Helpers.Add(typeof(Block), muralHelper);
            Helpers.Add(typeof(FreeMural), freeMuralHelper);
            Helpers.Add(typeof(Aperture), apertureHelper);
            Helpers.Add(typeof(RoomObject), roomObjectHelper);
            // The three region types share one helper instance, so they also share its drawing
            // layer.
            Helpers.Add(typeof(EmptyRegion),regionHelper);
            Helpers.Add(typeof(TiledSurfaceRegion), regionHelper);
            Helpers.Add(typeof(TexturedSurfaceRegion), regionHelper);
            Helpers.Add(typeof(RoofBevel), roofBevelHelper);

            Context.SelectionManager.SelectionChanged.SubscribeTo(this, TryChangeHighlightObject);

            Context.UpdatesManager.Mural.Invalidated.SubscribeTo(this, TryRefreshHighlighObject);
            Context.UpdatesManager.Mural.Removed.SubscribeTo(this, RemoveHighglightObject);

            Context.UpdatesManager.RoomObject.Invalidated.SubscribeTo(this, TryRefreshHighlighObject);
            Context.UpdatesManager.RoomObject.Removed.SubscribeTo(this, RemoveHighglightObject);

            Context.UpdatesManager.Aperture.Invalidated.SubscribeTo(this, TryRefreshHighlighObject);
            Context.UpdatesManager.Aperture.Removed.SubscribeTo(this, RemoveHighglightObject);

            Context.UpdatesManager.Wall.Invalidated.SubscribeTo(this, TryRefreshHighlighObject);
            Context.UpdatesManager.Wall.Removed.SubscribeTo(this, RemoveHighglightObject);

            Context.UpdatesManager.Region.Invalidated.SubscribeTo(this, TryRefreshHighlighObject);
            Context.UpdatesManager.Region.Removed.SubscribeTo(this, RemoveHighglightObject);

            Context.UpdatesManager.RoofBevel.Invalidated.SubscribeTo(this, TryRefreshHighlighObject);
            Context.UpdatesManager.RoofBevel.Removed.SubscribeTo(this, RemoveHighglightObject);

            // Construction face updates carry no selectable item, so the selected SurfaceRegion is
            // refreshed instead. TryRefreshHighlighObject returns early for null or for an item
            // that is not the current selection.
            Context.UpdatesManager.ConstructionFace.Invalidated.SubscribeTo(this, t => TryRefreshHighlighObject(Context.Framework.SelectionManager.GetSelection<SurfaceRegion>()));

            // Initial sync, so an object selected before activation is highlighted at once.
            TryChangeHighlightObject();
        }

        private void TryChangeHighlightObject()
        {
            var selection = Context.Framework.SelectionManager.GetSelection<IPickableItem>();

            if (selection != null)
            {
                var selectionType = selection.GetType();
                // The helper is looked up before the bound-object check, so an unregistered type
                // throws here first.
                var highlightHelper = Helpers[selectionType];
                var sceneSelection = Context.View.FindBoundObject(selection);

                if (sceneSelection == null)
                {
                    throw new InvalidOperationException("Trying to select object without datamodel");
                }
                // Selecting another object of the same type keeps the installed layer, and only
                // HighlightSelected below updates it.
                if (selectionType != _type)
                {
                    _drawingLayer.SetHighlightLayer(highlightHelper.GetDrawingLayer());
                    _type = selectionType;
                }

                highlightHelper.HighlightSelected(sceneSelection);
            }
            else
            {
                // With no selection, slot 0 is emptied and _type is reset, so the next selection
                // installs its layer again.
                _drawingLayer.RemoveHighlightLayer();
                _type = null;
            }
        }

        private void TryRefreshHighlighObject(IPickableItem item)
        {
            if (item == null)
            {
                return;
            }

            IPickableItem selectedObject = Context.Framework.SelectionManager.GetSelection<IPickableItem>();

            // Identity check: updates to any object other than the selected one are ignored.
            if (!ReferenceEquals(selectedObject, item))
            {
                return;
            }

            var itemType = item.GetType();
            var highlightHelper = Helpers[itemType];
            var sceneSelection = Context.View.FindBoundObject(item);

            highlightHelper.HighlightSelected(sceneSelection);
        }

        private void RemoveHighglightObject(IPickableItem item)
        {
            // Only clears the overlay and never changes the selection. Resetting _type makes the
            // next selection reinstall its helper layer.
            if (ReferenceEquals(item, Context.Framework.SelectionManager.Selection))
            {
                _drawingLayer.RemoveHighlightLayer();
                _type = null;
            }
        }

        public override IDrawingLayer<SceneObject> GetToolOverlay()
        {
            // Always the same composite instance; only its slot 0 changes.
            return _drawingLayer;
        }
    }
}
