/*
 * Groups the aperture tab's weak events: six value events, each with a bool partner that enables
 * or disables its input, plus two bool events for the held state of the window and door create
 * buttons.
 */
using System;
using Alpha;
using GalmeRel.Measurements;
using Priteza.WP.Shared.DataModel.Apertures;

namespace Priteza.WP.ViewModel.WeakEvents
{
    public class ApertureTabEvents
    {
        public readonly WeakEvent<Action<bool>> CreateWindowApertureButtonHeldStateChangeEvent = new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action<bool>> CreateDoorApertureButtonHeldStateChangeEvent = new WeakEvent<Action<bool>>();

        /// <summary>
        /// One Distance2 payload carries width and height together, so handlers get both in a
        /// single call instead of through two Distance events.
        /// </summary>
        public readonly WeakEvent<Action<Distance2>> ApertureWidthHeightChangeEvent = new WeakEvent<Action<Distance2>>();

        public readonly WeakEvent<Action<Distance>> ApertureMountinHeightChangeEvent = new WeakEvent<Action<Distance>>();

        public readonly WeakEvent<Action<Distance>> ApertureDistanceChangeEvent = new WeakEvent<Action<Distance>>();

        public readonly WeakEvent<Action<Distance>> ApertureMountingDepthChangeEvent = new WeakEvent<Action<Distance>>();

        public readonly WeakEvent<Action<bool>> ApertureMountingDepthInputStateChangeEvent = new WeakEvent<Action<bool>>();

        /// <summary>
        /// The direction payloads are enums from the shared data model rather than Distance values.
        /// The opening and hinges directions each have their own input-state event.
        /// </summary>
        public readonly WeakEvent<Action<OpeningDirections>> ApertureOpeningDirectionChangeEvent = new WeakEvent<Action<OpeningDirections>>();

        public readonly WeakEvent<Action<HingesDirections>> ApertureHingesDirectionChangeEvent = new WeakEvent<Action<HingesDirections>>();

        public readonly WeakEvent<Action<bool>> ApertureWidthHeightInputStateChangeEvent = new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action<bool>> ApertureMountinHeightInputStateChangeEvent = new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action<bool>> ApertureDistanceInputStateChangeEvent = new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action<bool>> ApertureOpeningDirectionInputStateChangeEvent = new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action<bool>> ApertureHingesDirectionInputStateChangeEvent = new WeakEvent<Action<bool>>();
    }
}
