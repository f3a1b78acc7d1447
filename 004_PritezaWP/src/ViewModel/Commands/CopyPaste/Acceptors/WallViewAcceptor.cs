/*
 * Copy-paste acceptor for the wall view, following the same rules as the floor view acceptor.
 * Copies are never content-only, only exactly listed types are accepted, and pasting turns a mural
 * block, aperture or room object into the matching create tool while a wall view is current.
 */
using System;
using System.Linq;
using Priteza.WP.DataModel.Apertures;
using Priteza.WP.Serialization;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Apertures;
using Priteza.WP.Views;
using Priteza.WP.Views.ThreeD;
using Priteza.WP.Views.TwoD.FloorView;
using Priteza.WP.Views.TwoD.WallDrawingView;
using Priteza.WP.Views.TwoD.WallView;

namespace Priteza.WP.ViewModel.Commands.CopyPaste.Acceptors
{
    public class WallViewAcceptor : ICopyPasteAcceptor
    {
        public WallViewAcceptor()
        {
        }

        /// <summary>
        /// Rebuilt on each access and matched by exact type, so the UiState passed to
        /// CanAcceptCurrent has no effect.
        /// </summary>
        private Type[] AcceptedTypes => new[]
        {
            typeof(Mural),
            typeof(Aperture),
            typeof(RoomObject),
            typeof(Block)
        };

        public ClipboardData Copy(IView view, Room room, UiState activeContext, object sourceObject, object copiedObject) => 
            new ClipboardData(copiedObject, false);

        public bool CanAcceptCurrent(object @object, UiState state) => AcceptedTypes.Contains(@object.GetType());

        public void Paste(UiCommandContext activeContext, ClipboardData copiedObject)
        {
            var view = activeContext.CurrentView as ViewBase<WallView>;
            if (view == null)
                throw new InvalidOperationException("Pasting an object to wall view acceptor without wall view!");

            if (copiedObject.ClipboardObject is Mural mural)
            {
                UHelper.SetBlockCreateTool(activeContext, new PredefinedBlockFactory(mural));
                return;
            }

            if (copiedObject.ClipboardObject is Aperture aperture)
            {
                // The create tool receives an aperture freshly loaded from the catalog entry with
                // the copied one's manufacturer id and order number.
                var item = AperturesDatabase.Instance.GetItem(aperture.Data.Metadata.ManufacturerId, aperture.Data.Metadata.OrderNumber);
                var cap = ApertureSerializer.LoadAperture(item.Cap);
                UHelper.SetApertureCreateModeTool(activeContext, cap);
                return;
            }

            if (copiedObject.ClipboardObject is RoomObject roomObject)
            {
                // Cloning keeps the create tool's data separate from the copied object's data.
                UHelper.SetRoomObjectCreateTool(activeContext, roomObject.Data.Clone());
                return;
            }

            // A Block is a Mural, so the first branch takes it; only unlisted types get here.
            throw new NotImplementedException($"Unsupported pasted object!");
        }
    }
}
