/*
 * Builds a PDF of the current room for a given paper size and passes the resulting stream to a
 * callback. It drops the DPI to 40 and sizes a wall multi-view and a plan view to the paper in
 * pixels. It then queues the room plan, wall plan and part list on a PdfRoomOutput and starts
 * compiling, before putting the DPI back.
 */
using Priteza.WP.Commands;
using System.IO;
using Priteza.WP.Views.TwoD.Output;
using GalmeRel;
using Priteza.WP.Presentation.PdfOutput;
using GalmeRel.Measurements;
using System;

namespace Priteza.WP.ViewModel.Commands.SaveUI
{
    class USaveFloorPlan : InteractionCommand
    {
        private readonly Action<MemoryStream> _onDone;
        private Distance2 _paperSize;

        public USaveFloorPlan()
        {
        }

        public USaveFloorPlan(Distance2 paperSize, Action<MemoryStream> onDone)
        {
            _onDone = onDone;
            _paperSize = paperSize;
        }

        public override void Run(UiCommandContext context)
        {
            CreatePdf(context);
        }

        void CreatePdf(UiCommandContext context)
        {
            float previousDpi = Settings.ScreenPixelsPerInch;
            Settings.SetDpi(40f);

            // The paper size in centimeters is multiplied by the current pixels per centimeter;
            // for example, 21 cm at 15 px/cm gives 315 pixels.
            float raspX = _paperSize.X.ToCM() * Settings.ScreenPixelsPerCm;
            float raspY = _paperSize.Y.ToCM() * Settings.ScreenPixelsPerCm;
            var itemsHelper = new ItemsTableHelper();

            // Every object in the room is added to the items table helper, which the wall
            // multi-view then receives.
            foreach (var obj in context.Framework.Room.Objects)
            {
                itemsHelper.AddItem(obj);
            }

            var wallMultiView = new WallMultiView(context.Framework, context.UiState.UiAdapter, itemsHelper);
            wallMultiView.PixelSize = new Float2(raspX, raspY);
            wallMultiView.WorkArea = BoundingBoxN.FromPoints(new Float2(0, 0), wallMultiView.PixelSize);

            var floorView = new PlanView(context.Framework, context.UiState.UiAdapter);
            floorView.PixelSize = new Float2(raspX, raspY);
            floorView.WorkArea = BoundingBoxN.FromPoints(new Float2(0, 0), floorView.PixelSize);

            var catalog = context.UiState.TileCatalogService;
            var resources = context.Framework.ResourceDownloadManager;
            // The paper size is passed in whole millimeters. The int cast drops any fraction, so
            // 210.9 mm becomes 210.
            var task = new PdfRoomOutput(catalog, resources, context.Framework.Room, (int)_paperSize.X.ToMM(), (int)_paperSize.Y.ToMM(), floorView, wallMultiView);
            task.EnqueueRoomPlan();
            task.EnqueueWallPlan();
            task.EnqueuePartList();

            task.Compile(data =>
            {
                _onDone(data);
            });

            Settings.SetDpi(previousDpi); //so floor view and other regular views stay as they were before
        }
    }
}
