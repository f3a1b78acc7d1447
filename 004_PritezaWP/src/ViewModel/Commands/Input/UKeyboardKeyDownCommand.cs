/*
 * Routes a key press to the right action. Undo, redo, copy and paste run when their command is
 * available and neither a create-mode tool nor a top-strip lock blocks them, while Delete runs the
 * delete command and stops there. Every other key, shortcuts included, updates the held modifiers
 * and goes to the target view's input listener. Escape then also deselects, leaves a create-mode
 * tool for the edit tool of the active left-panel tab, turns off pan and ruler modes, and re-sends
 * the wall orthogonal mode to the 2D tool bus.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.ViewModel.Commands.Shared;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD.Helpers;

namespace Priteza.WP.ViewModel.Commands.Input
{
    class UKeyboardKeyDownCommand : InteractionCommand
    {
        private KeyboardEvent _event;

        public UKeyboardKeyDownCommand(KeyboardEvent e)
        {
            _event = e;
        }

        public UKeyboardKeyDownCommand()
        {
        }

        public override void Run(UiCommandContext context)
        {
            // The shortcut checks are separate ifs, not else-ifs, so an event matching several
            // shortcuts runs each matching action and still reaches the listener below.
            if (_event.MatchesShortcut(KeyboardShortcuts.Undo)
                && context.CommandsManager.CanUndo
                && !context.UiState.IsCreateModeToolActive
                && !context.UiState.TopStrip.UndoRedoLocked)
            {
                context.CommandsManager.Undo();
            }

            if (_event.MatchesShortcut(KeyboardShortcuts.Redo)
                && context.CommandsManager.CanRedo
                && !context.UiState.IsCreateModeToolActive
                && !context.UiState.TopStrip.UndoRedoLocked)
            {
                context.CommandsManager.Redo();           
            }

            if (_event.MatchesShortcut(KeyboardShortcuts.Copy)
                && context.Clipboard.CanCopySelection
                && !context.UiState.IsCreateModeToolActive
                && !context.UiState.TopStrip.CopyPasteLocked)
            {
                context.Clipboard.Copy();
            }

            if (_event.MatchesShortcut(KeyboardShortcuts.Paste)
                && context.Clipboard.CanPasteCurrent
                && !context.UiState.IsCreateModeToolActive
                && !context.UiState.TopStrip.CopyPasteLocked)
            {
                context.Clipboard.Paste();
            }

            // Delete returns early, so the listener never sees this event and the held modifiers
            // are not updated.
            if (_event.MatchesShortcut(KeyboardShortcuts.DeleteSelection))
            {
                new UDeleteButtonClick().Run(context);
                return;
            }

            // Held modifiers are taken from each key event, so they reflect the state including
            // this press.
            context.UiState.HeldModifiers = _event.Modifier;
            context.GetInputEventsListener(_event.TargetView).OnKeyDown(_event);
            // Escape handling runs after the listener has already received the key.
            if(_event.Key == Key.Escape)
            {
                context.Framework.SelectionManager.QueueForDeselect();
                // Leaving a create-mode tool reselects the last remembered item of the tab's kind,
                // or the room's last such item when none is remembered, then switches to that
                // kind's edit tool.
                if(context.UiState.IsCreateModeToolActive)
                {
                    context.UiState.Events.Misc.EscapeKeyHandledInCore.Raise(t=>t());
                    if(context.UiState.LeftPanel.ActiveTab == UiState.Tab.Aperture)
                    {
                        context.Framework.SelectionManager.QueueForSelection(context.UiState.Misc.LastSelectedAperture
                                                                                   ?? context.Framework.Room.Apertures.LastOrDefault());
                        UHelper.SetApertureEditModeTool(context);
                    }
                    else if(context.UiState.LeftPanel.ActiveTab == UiState.Tab.WallMural)
                    {
                       UHelper.SwitchFromRegionOrWallDrawingView(context);
                       context.Framework.SelectionManager.QueueForSelection(context.UiState.Misc.LastSelectedWall
                                                                                   ?? context.Framework.Room.Walls.LastOrDefault());
                       UHelper.SetWallEditModeTool(context);
                    }
                    else if(context.UiState.LeftPanel.ActiveTab == UiState.Tab.Sani)
                    {
                        context.Framework.SelectionManager.QueueForSelection(context.UiState.Misc.LastSelectedRoomObject
                                                                                   ?? context.Framework.Room.Objects.LastOrDefault());
                        UHelper.SetRoomObjectEditModeTool(context);
                    }
                    else if(context.UiState.LeftPanel.ActiveTab == UiState.Tab.Tile
                        || context.UiState.LeftPanel.ActiveTab == UiState.Tab.Region
                        || context.UiState.LeftPanel.ActiveTab == UiState.Tab.Joint
                        || context.UiState.LeftPanel.ActiveTab == UiState.Tab.Material)
                    {
                        UHelper.SetRegionEditModeTool(context);
                    }
                    else
                    {
                        // Pressing Escape with a create-mode tool active on any other tab throws.
                        throw new System.NotImplementedException();
                    }
                }

                // Pan and ruler modes are cleared together even if only one was on, and the escape
                // event is raised again, so it can fire twice in one press.
                if (context.UiState.BottomStrip.PanButtonState || context.UiState.BottomStrip.RulerButtonState)
                {
                    UHelper.SetEmptyTool(context);
                    context.UiState.BottomStrip.PanButtonState = false;
                    context.UiState.BottomStrip.RulerButtonState = false;
                    context.UiState.Events.Misc.EscapeKeyHandledInCore.Raise(t => t());
                }

                // Only when a 2D view exists is the current wall orthogonal setting pushed to its
                // tool event bus.
                if (context.CurrentView2D != null)
                {
                    context.CurrentView2D.ToolManager2D.EventBus.PushEvent(
                        new OrthogonalModeChangeEvent(context.UiState.RightPanel.WallTab.WallOrthogonalModeEnabled));
                }
            }
        }

        /// <summary>
        /// A restored event has no target view, because the serializer does not store one.
        /// </summary>
        protected override void Init(JObject dataObject)
        {
            _event = KeyboardEventSerializer.DeserializeKeyboardEvent(dataObject);
        }

        protected override JObject SerializeData()
        {
            return KeyboardEventSerializer.SerializeKeyboardEvent(_event);
        }
    }
}
