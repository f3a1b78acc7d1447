/*
 * Maps each registered command type to a fixed integer id so that commands can be written to JSON
 * and rebuilt from it. The static constructor fills one shared registry before any command is
 * used. It then uses reflection to stop if any non-abstract subclass in the assembly has no id.
 * Serialize writes the id of the runtime type together with whatever the subclass puts in
 * SerializeData. Deserialize reads that id back, creates a fresh instance through the registered
 * parameterless constructor and passes the data to Init, while subclasses supply Run to act on a
 * UiCommandContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;
using Newtonsoft.Json.Linq;
using Priteza.WP.ViewModel.Commands;
using Priteza.WP.ViewModel.Commands.BottomStrip;
using Priteza.WP.ViewModel.Commands.Input;
using Priteza.WP.ViewModel.Commands.Sidebrowser;
using Priteza.WP.ViewModel.Commands.TopStrip;
using Priteza.WP.ViewModel.Commands.Walls;
using Priteza.WP.ViewModel.Commands.LeftPanel;
using Priteza.WP.ViewModel.Commands.Materials;
using Priteza.WP.ViewModel.Commands.RightPanel.Sani;
using Priteza.WP.ViewModel.Commands.RightPanel.Shared;
using Priteza.WP.ViewModel.Commands.Shared;
using Priteza.WP.ViewModel.Commands.Sani;
using Priteza.WP.ViewModel.Commands.Apertures;
using Priteza.WP.ViewModel.Commands.Murals;
using Priteza.WP.ViewModel.Commands.Region;
using Priteza.WP.ViewModel.Commands.HightSlider;
using Priteza.WP.ViewModel.Commands.Joints;
using Priteza.WP.ViewModel.Commands.Tiles;
using Priteza.WP.ViewModel.Commands.RoofBevels;
using Priteza.WP.ViewModel.Commands.RoomOperations;
using Priteza.WP.ViewModel.Commands.SaveUI;
using Priteza.WP.ViewModel.Commands.HelpUI;
using Priteza.WP.ViewModel.Commands.CoreSettings;

namespace Priteza.WP.ViewModel
{
	/// <summary>
	/// Base for interactions that can be stored as JSON and rebuilt; a subclass holding state must
	/// override Init and SerializeData as a matching pair so its data survives the round trip.
	/// </summary>
	public abstract class InteractionCommand
	{
		/// <summary>
		/// Shared by all subclasses and filled only in the static constructor, so it is complete
		/// before any instance or static member is reached.
		/// </summary>
		protected static readonly RegisteredCommands registeredCommands;

		/// <summary>
		/// An exception thrown here, for a duplicate id or an unregistered type, surfaces as a
		/// TypeInitializationException and leaves the class unusable for the rest of the process.
		/// </summary>
		static InteractionCommand()
		{
			registeredCommands = new RegisteredCommands();

			// These ids are written into serialized commands, so changing one makes earlier JSON
			// create a different command or none; ids need only be unique, not contiguous or
			// ordered, and skipped values such as 0x02 stay unused.
			registeredCommands.Register<UDeleteButtonClick>(0x00000001);
			registeredCommands.Register<UMouseMoveCommand>(0x00000003);
			registeredCommands.Register<UMouseUpCommand>(0x00000004);
			registeredCommands.Register<UMouseDownCommand>(0x00000005);
			registeredCommands.Register<UMouseScrollCommand>(0x00000006);
			registeredCommands.Register<UZoomInCommand>(0x00000007);
			registeredCommands.Register<UZoomOutCommand>(0x00000008);
			registeredCommands.Register<UFrameAllCommand>(0x00000009);
			registeredCommands.Register<UUndoCommand>(0x0000000A);
			registeredCommands.Register<URedoCommand>(0x0000000B);
			registeredCommands.Register<UKeyboardKeyDownCommand>(0x0000000F);
			registeredCommands.Register<UKeyboardKeyUpCommand>(0x00000010);
			registeredCommands.Register<UDrawWallButtonClick>(0x00000016);
			registeredCommands.Register<UButtonOrthoModeClick>(0x00000019);
			registeredCommands.Register<UFloorViewButtonClick>(0x00000021);
			registeredCommands.Register<UWallViewButtonClick>(0x00000022);
			// Registration order does not matter; these ids fall below the preceding ones and only
			// their uniqueness is checked.
			registeredCommands.Register<USetDefaultRoom>(0x00000011);
			registeredCommands.Register<USetTShapeRoom>(0x00000012);
			registeredCommands.Register<USetWallLength>(0x0000001B);
			registeredCommands.Register<USetWallHeight>(0x0000001D);
			registeredCommands.Register<USetWallThickness>(0x00000024);
			registeredCommands.Register<UApertureTabClick>(0x00000025);
			registeredCommands.Register<UWallMuralTabClick>(0x00000026);
			registeredCommands.Register<USetMuralLocation>(0x00000028);
			registeredCommands.Register<USetMuralScale>(0x00000029);
			registeredCommands.Register<USetMuralRotation>(0x0000002A);
			registeredCommands.Register<UDeleteAllCommand>(0x0000002B);
			registeredCommands.Register<UTapCommand>(0x0000002F);
			registeredCommands.Register<UDragCommand>(0x00000030);
			registeredCommands.Register<UPinchCommand>(0x00000031);
			// Register has a new() constraint, so every type listed here has a public
			// parameterless constructor and is not abstract.
			registeredCommands.Register<UMouseEventBase>(0x00000032);
			registeredCommands.Register<UNextItemButtonClick>(0x00000033);
			registeredCommands.Register<UPreviousItemButtonClick>(0x00000034);
			registeredCommands.Register<UView3DButtonClick>(0x00000038);
			registeredCommands.Register<USetApertureDistance>(0x0000003A);
			registeredCommands.Register<USetApertureOpeningDirection>(0x0000003B);
			registeredCommands.Register<USetApertureMountingHeight>(0x0000003C);
			registeredCommands.Register<USetApertureWidthHeight>(0x0000003D);
			registeredCommands.Register<USetApertureMountingDepth>(0x0000003E);
			registeredCommands.Register<USetPanTool>(0x0000003F);
			registeredCommands.Register<UCloseRoom>(0x00000041);
			registeredCommands.Register<USetRulerTool>(0x00000042);
			registeredCommands.Register<UCenterSelectionCommand>(0x00000043);
			registeredCommands.Register<USetFieldOfView>(0x00000044);
			registeredCommands.Register<USetFrontViewpoint>(0x00000045);
			registeredCommands.Register<USetTopViewpoint>(0x00000046);
			registeredCommands.Register<USetRightViewpoint>(0x00000047);
			registeredCommands.Register<USetLeftViewpoint>(0x00000048);
			registeredCommands.Register<USetBackViewpoint>(0x00000049);
			registeredCommands.Register<UDoubleTapCommand>(0x0000004A);
			registeredCommands.Register<UNavigationViewButtonClick>(0x0000004B);
			registeredCommands.Register<USaniTabClick>(0x0000004D);
			registeredCommands.Register<UResetSaniSizeButtonClick>(0x0000004E);
			registeredCommands.Register<USetRoomObjectLocation>(0x0000004F);
			registeredCommands.Register<USetRoomObjectRotation>(0x00000050);
			registeredCommands.Register<USetRoomObjectScale>(0x00000051);
			registeredCommands.Register<USetFreeMovement>(0x00000057);
			registeredCommands.Register<UOpenPredefinedRoom>(0x0000005D);
			registeredCommands.Register<UDrag2FingersCommand>(0x0000005E);
			registeredCommands.Register<UDrag3FingersCommand>(0x0000005F);
			registeredCommands.Register<USetCameraHight>(0x00000060);
			registeredCommands.Register<UChangeCameraHight>(0x00000061);
			registeredCommands.Register<USetCenterViewpoint>(0x00000062);
			registeredCommands.Register<USaveRoomButtonClick>(0x00000063);
			registeredCommands.Register<USaveButtonClick>(0x00000064);
			registeredCommands.Register<USaveUICancelButtonClick>(0x00000065);
			registeredCommands.Register<UNewDocumentButtonClick>(0x00000066);
			registeredCommands.Register<UOpenRoomButtonClick>(0x00000067);
			registeredCommands.Register<UOpenUICancelButtonClick>(0x00000068);
			registeredCommands.Register<UEnableWallLengthInput>(0x00000069);
			registeredCommands.Register<UGetFloorPlan>(0x0000006B);
			registeredCommands.Register<UTileTabClick>(0x0000006C);
			registeredCommands.Register<UDrawRectangularRegionButtonClick>(0x0000006D);
			registeredCommands.Register<UResetInToolHelpTips>(0x0000006E);
			registeredCommands.Register<USidebrowserEnabled>(0x0000006F);
			registeredCommands.Register<USaveSettingsButtonClick>(0x00000070);
			registeredCommands.Register<ULoadSettings>(0x00000071);
			registeredCommands.Register<USetApertureHingesDirection>(0x00000072);
			registeredCommands.Register<UCenterSelectedApertureCommand>(0x00000073);
			registeredCommands.Register<USetRegionDimensions>(0x00000074);
			registeredCommands.Register<USetTilingInsideOutsideDistance>(0x00000075);
			registeredCommands.Register<USetTilingAngle>(0x00000076);
			registeredCommands.Register<USetTilingKeyPoint>(0x00000077);
			registeredCommands.Register<UBringRegionToFrontButtonClick>(0x00000078);
			registeredCommands.Register<URegionTabClick>(0x00000079);
			registeredCommands.Register<UJointsTabClick>(0x0000007A);
			registeredCommands.Register<UDrawEllipseRegionButtonClick>(0x0000007B);
			registeredCommands.Register<UCopyButtonClick>(0x0000007C);
			registeredCommands.Register<UPasteButtonClick>(0x0000007D);
			registeredCommands.Register<UApplyToAllWalls>(0x0000007E);
			registeredCommands.Register<UStepTilingKeyPointUp>(0x0000007F);
			registeredCommands.Register<UStepTilingKeyPointDown>(0x00000080);
			registeredCommands.Register<UStepTilingKeyPointLeft>(0x00000081);
			registeredCommands.Register<UStepTilingKeyPointRight>(0x00000082);
			registeredCommands.Register<UCenterRegionVertically>(0x00000083);
			registeredCommands.Register<UCenterRegionHorizontally>(0x00000084);
			registeredCommands.Register<UNextPreviousWallIterationCommand>(0x00000085);
			registeredCommands.Register<UManufacturersListItemClick>(0x00000086);
			registeredCommands.Register<USeriesListItemClick>(0x00000087);
			registeredCommands.Register<UMaterialTabClick>(0x00000088);
			registeredCommands.Register<USetTexturedRegionMaterialTextureAngle>(0x00000089);
			registeredCommands.Register<USetTexturedRegionMaterialTextureOffset>(0x0000008A);
			registeredCommands.Register<USetTexturedRegionMaterialTextureSize>(0x0000008B);
			registeredCommands.Register<USetRoofBevelAngle>(0x0000008C);
			registeredCommands.Register<USetRoofBevelMountingHeight>(0x0000008D);
			registeredCommands.Register<USetRoofBevelDepth>(0x0000008E);
			registeredCommands.Register<UAddSanitaryMuralButtonClick>(0x0000008F);
			registeredCommands.Register<USaveFloorPlan>(0x00000090);
			registeredCommands.Register<UExitEventTriggered>(0x00000091);
			registeredCommands.Register<UGetSerializedRoom>(0x00000092);
			registeredCommands.Register<UOpenSerializedRoom>(0x00000093);

			// Only types in the assembly that declares this class are checked, and every concrete
			// subclass, however deep in the hierarchy, must appear in the list above.
			var notRegistered = Assembly.GetAssembly(typeof(InteractionCommand)).GetTypes()
				.Where(t => t.IsSubclassOf(typeof(InteractionCommand)) && !t.IsAbstract)
				.Where(t => !registeredCommands.IsRegistered(t))
				.ToArray();

			if (notRegistered.Any())
				throw new Exception("Not registered commands: " + string.Join(", ", notRegistered.Select(t => t.Name).ToArray()));
		}

		/// <summary>
		/// Two-way table: id to factory for Deserialize, runtime type to id for Serialize.
		/// </summary>
		protected class RegisteredCommands
		{
			/// <summary>
			/// Type to id; if a type were registered twice, only its last id would remain here.
			/// </summary>
			readonly Dictionary<Type, int> _backward = new Dictionary<Type, int>();
			/// <summary>
			/// Id to factory; each call builds a new instance, so rebuilt commands never share
			/// state.
			/// </summary>
			readonly Dictionary<int, Func<InteractionCommand>> _forward = new Dictionary<int, Func<InteractionCommand>>();

			public InteractionCommand Create(int id)
			{
				// An id that was never registered makes the dictionary indexer throw
				// KeyNotFoundException.
				return _forward[id].Invoke();
			}

			public bool IsRegistered(Type commandType)
			{
				// Matches the exact type only, so a subclass of a registered type counts as
				// unregistered.
				return _backward.ContainsKey(commandType);
			}

			public int GetId(InteractionCommand command)
			{
				// Uses the runtime type, not the static one, so each subclass gets its own id; an
				// unregistered type throws KeyNotFoundException.
				return _backward[command.GetType()];
			}

			public void Register<T>(int id) where T : InteractionCommand, new()
			{
				// Only id collisions are rejected; the Single lookup finds the type already
				// holding this id so the message can name it.
				if (_forward.ContainsKey(id))
					throw new InvalidOperationException("Command with this ID is already registered. Tried to register: " + typeof(T).Name +
					                                    Environment.NewLine + "Already registered: " +
					                                    _backward.Single(t => t.Value == id).Key.Name);

				// The lambda captures T, so Create(id) later runs the parameterless constructor of
				// exactly that type.
				_forward[id] = () => new T();
				_backward[typeof(T)] = id;
			}
		}

		[NotNull]
		public static InteractionCommand Deserialize(JObject jObject)
		{
			JToken commandId, dataObject;

			// Both keys must be present; if either is missing, the call throws below instead of
			// producing a default command.
			if (jObject.TryGetValue("cmdType", out commandId) && jObject.TryGetValue("data", out dataObject))
			{
				// Value<int> converts the token, so a numeric id such as 7 selects UZoomInCommand.
				var cmdId = commandId.Value<int>();
				var command = registeredCommands.Create(cmdId);
				// The cast requires "data" to be a JSON object, and any other token kind throws
				// InvalidCastException; Init runs after construction so the subclass can restore
				// its fields.
				command.Init((JObject) dataObject);
				return command;
			}
			else
			{
				throw new InvalidOperationException("Failed to parse saved event!");
			}
		}

		[NotNull]
		public JObject Serialize()
		{
			// A command with no state, such as UZoomInCommand, produces {"cmdType": 7, "data":
			// {}}, which Deserialize turns back into a new UZoomInCommand.
			return new JObject
				   {
					   {"cmdType", registeredCommands.GetId(this)},
					   {"data", SerializeData()}
				   };
		}

		/// <summary>
		/// Does nothing by default, which suits commands that carry no data; overrides read back
		/// what SerializeData wrote.
		/// </summary>
		protected virtual void Init(JObject dataObject)
		{
		}

		protected virtual JObject SerializeData()
		{
			// Returns an empty object rather than null, so "data" is always present and
			// Deserialize accepts the result.
			return new JObject();
		}

		/// <summary>
		/// Performs the command's effect; Serialize and Deserialize carry only the command's
		/// identity and data, never the result of running it.
		/// </summary>
		public abstract void Run(UiCommandContext context);
	}
}
