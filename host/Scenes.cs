// The host's stand-in for the two scene files: what Unity would deserialize for scene 0 (the
// startup processor) and scene 1 (the editor). Objects are made in the order their Awake and
// Start calls need (the catalogs, the renderer, "UI Root", the main camera with the Frontend,
// then the 3D helper, the panels and the monitors); the panels get the widgets their inspector
// fields refer to, made generically from the field types, and their buttons are wired to the
// panel methods by name (OnXButtonClick -> a button "XButton" whose onClick calls that method).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using FrontEnd.UnityGL;
using FrontEnd.UnityGL.Interaction.Core;
using FrontEnd.UnityGL.Interaction.Storage;
using FrontEnd.UnityGL.Interaction.Web;
using FrontEnd.UnityGL.StartupProcessing;
using FrontEnd.UnityGL.Triangulation;
using FrontEnd.UnityGL.UI;
using FrontEnd.UnityGL.UI.Containers;
using FrontEnd.UnityGL.UI.Containers.Helpers;
using FrontEnd.UnityGL.UI.CustomControls;
using FrontEnd.UnityGL.UI.IsolatedElements;
using FrontEnd.UnityGL.UI.StorageUI;
using FrontEnd.UnityGL.UI.StorageUI.Pages.Open;
using FrontEnd.UnityGL.UI.StorageUI.Pages.Save;
using UnityEngine;
using UnityEngine.StandIn;
using Object = UnityEngine.Object;

namespace Priteza.Host
{
    public static class Scenes
    {
        public const int StartupScene = 0;
        public const int EditorScene = 1;

        private const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// How deep the widgets made for inspector fields get widgets of their own.
        /// </summary>
        private const int MaxFillDepth = 3;

        /// <summary>
        /// What a GameObject field needs on its object, by the field's name; the code reads these
        /// with GetComponent.
        /// </summary>
        private static readonly Dictionary<string, Type[]> FieldObjectComponents = new Dictionary<string, Type[]>
        {
            { "TabContainer", new[] { typeof(UIWidget), typeof(TweenScale) } },
            { "CopyPasteInterfaceAttachment", new[] { typeof(UIWidget) } },
            { "SidebrowserHeader", new[] { typeof(UIWidget) } },
            { "LeftPanel", new[] { typeof(UIWidget) } },
            { "RightPanel", new[] { typeof(UIWidget) } },
            { "SteppingContainer", new[] { typeof(WidgetAlphaToggle) } },
            { "GridParent", new[] { typeof(UIGrid) } },
            { "Grid", new[] { typeof(UIGrid) } },
            { "GridPanel", new[] { typeof(UIGrid), typeof(UIScrollView) } },
            { "SidebrowserSeriesManufacturerItemList", new[] { typeof(UIGrid) } },
            { "Table", new[] { typeof(UITable) } },
            { "ScrollView", new[] { typeof(UIScrollView) } },
            { "Title", new[] { typeof(UILabel) } },
            { "MessageboxTitle", new[] { typeof(UILabel) } },
            { "Label", new[] { typeof(UILabel), typeof(UILocalize) } },
            { "ProgressBar", new[] { typeof(UIProgressBar) } },
            { "DistanceInput", new[] { typeof(LengthInputContainer) } },
            { "HeightInput", new[] { typeof(LengthInputContainer) } },
            { "WidthInput", new[] { typeof(LengthInputContainer) } },
            { "MountingDepthInput", new[] { typeof(LengthInputContainer) } },
            { "MountingHeightInput", new[] { typeof(LengthInputContainer) } },
        };

        /// <summary>
        /// GameObject fields whose object carries a label below it (GetComponentInChildren).
        /// </summary>
        private static readonly HashSet<string> FieldObjectsWithLabel = new HashSet<string>
        {
            "MessageboxConfirm", "MessageboxDecline", "MessageboxCancel", "ContentWithIcon", "ContentWithoutIcon",
        };

        /// <summary>
        /// Buttons the naming rule would not find: (panel, method) -> the field's object.
        /// </summary>
        private static readonly Dictionary<(Type, string), string> ButtonObjects = new Dictionary<(Type, string), string>
        {
            { (typeof(MessageBox), "OnConfirmButtonClick"), "MessageboxConfirm" },
            { (typeof(MessageBox), "OnDeclineButtonClick"), "MessageboxDecline" },
            { (typeof(MessageBox), "OnCancelButtonClick"), "MessageboxCancel" },
            { (typeof(LeftPanelUI), "OnMaterialTabClick"), "MaterialTabButton" },
            { (typeof(ApertureParametersUI), "OnOpeningDirectionInsideButtonClick"), "OpeningDirectionButtonInside" },
            { (typeof(ApertureParametersUI), "OnOpeningDirectionOutsideButtonClick"), "OpeningDirectionButtonOutside" },
            { (typeof(ApertureParametersUI), "OnHingesDirectionLeftButtonClick"), "HingesDirectionButtonLeft" },
            { (typeof(ApertureParametersUI), "OnHingesDirectionRightButtonClick"), "HingesDirectionButtonRight" },
            { (typeof(SaniParametersUI), "OnResetSaniSizeButtonClick"), "ResetSizeButton" },
            { (typeof(SaniParametersUI), "OnAddSanitaryMuralButtonClick"), "AddSanitaryButtonToggle" },
            { (typeof(SaniParametersUI), "OnCenterSelectionButtonClick"), "CenterButtonToggle" },
            { (typeof(BlockParametersUI), "OnCenterSelectionButtonClick"), "CenterButtonToggle" },
            { (typeof(ExtendedSendToEmailSavePage), "OnSendEmailClick"), "SubmitButton" },
        };

        /// <summary>
        /// Objects of the scene by the name other objects' fields use for them.
        /// </summary>
        private static readonly Dictionary<string, GameObject> _named = new Dictionary<string, GameObject>();

        /// <summary>
        /// The scene's own panels by type, for fields of a panel's type.
        /// </summary>
        private static readonly Dictionary<Type, Component> _panels = new Dictionary<Type, Component>();

        private static readonly List<GameObject> _roots = new List<GameObject>();

        private static Texture2D _placeholderTexture;
        private static Font _font;

        /// <summary>
        /// Points the stand-in at the folders (UNITY_PERSISTENT_DATA_PATH, else a "priteza-host"
        /// folder in the temp folder; UNITY_RESOURCES_PATH, else the repository's
        /// 003_FrontEndUnityGL/Resources), sets the screen and registers the scene builder.
        /// </summary>
        public static void Install(int width = 1280, int height = 720)
        {
            if (Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") == null)
            {
                Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "priteza-host");
            }
            Engine.SetScreen(width, height, 96f);
            Engine.SceneNames = new[] { "Startup", "Editor" };
            Engine.SceneBuilder = Build;
        }

        /// <summary>
        /// Loads scene 0 and runs frames until scene 1 shows the editor with a room in the floor
        /// view; false if that takes more than maxFrames.
        /// </summary>
        public static bool StartToEditor(int maxFrames = 2000)
        {
            if (Engine.ActiveSceneIndex >= 0)
            {
                Engine.Reset();
            }
            Engine.LoadScene(StartupScene);
            for (int i = 0; i < maxFrames; i++)
            {
                Engine.RunFrame();
                if (EditorReady)
                {
                    // One more frame so the panels' Start and the first diff have run.
                    Engine.RunFrame();
                    return true;
                }
            }
            return false;
        }

        public static bool EditorReady
        {
            get
            {
                return Engine.ActiveSceneIndex == EditorScene && UiHelper.Instance != null
                    && UiHelper.Instance.Frontend != null && UiHelper.Instance.Frontend.Proxy != null
                    && UiHelper.Instance.Frontend.Proxy.CurrentView != null;
            }
        }

        /// <summary>
        /// The root objects of the scene loaded last.
        /// </summary>
        public static IEnumerable<GameObject> Roots
        {
            get { return _roots.Where(r => r != null); }
        }

        public static Frontend Frontend
        {
            get { return UiHelper.Instance != null ? UiHelper.Instance.Frontend : null; }
        }

        public static void Build(int index)
        {
            _named.Clear();
            _panels.Clear();
            _roots.Clear();
            _placeholderTexture = new Texture2D(4, 4) { name = "Placeholder" };
            _font = new Font("Placeholder");
            _font.material = new Material(Shader.Find("Font")) { name = "FontMaterial" };
            if (index == StartupScene)
            {
                BuildStartup();
            }
            else
            {
                BuildEditor();
            }
        }

        private static void BuildStartup()
        {
            var uiRoot = Root("UI Root");
            uiRoot.AddComponent<UIRoot>();
            var bar = Child(uiRoot, "ProgressBar").AddComponent<UIProgressBar>();
            var startup = Root("StartupProcessor").AddComponent<GARRORENStartupProcessor>();
            startup.ProgressBar = bar;
        }

        private static void BuildEditor()
        {
            // 2. The catalogs, offline: they read what scene 0 copied to persistent storage.
            var services = Root("CatalogServices");
            // The previews of the built-in items (walls, murals, roof), by their Id as index.
            services.AddComponent<ProjectFilesCatalogService>().LocalTextures =
                Enumerable.Range(0, 16).Select(i => new Texture2D(4, 4) { name = "LocalPreview" + i }).ToArray();
            var selector = services.AddComponent<CatalogServiceSelector>();
            selector.Type = CatalogServiceSelector.ServiceType.Offline;
            // The online catalogs, when PRITEZA_CATALOG_URL gives the catalog web service (the
            // inspector's ServiceURL), e.g. stubs/CatalogServer at http://127.0.0.1:8370/backend2/.
            selector.ServiceURL = Environment.GetEnvironmentVariable("PRITEZA_CATALOG_URL");
            if (!string.IsNullOrEmpty(selector.ServiceURL))
            {
                selector.Type = CatalogServiceSelector.ServiceType.Online;
            }

            // 3. The renderer the 2D frontends draw through.
            var rendererObject = Root("Renderer2D");
            var renderer = rendererObject.AddComponent<Renderer2D>();
            renderer.VertexMat = new Material(Shader.Find("Vertex")) { name = "VertexMat" };
            renderer.TexturedMaterial = new Material(Shader.Find("Textured")) { name = "TexturedMaterial" };

            // The secondary 2D views' cameras: their Awake reads the fields, and the main
            // Frontend hands them their views while it makes the first room.
            var uiRootObject = Root("UI Root");
            var uiRoot = uiRootObject.AddComponent<UIRoot>();
            var uiCamera = Child(uiRootObject, "Camera");
            uiCamera.AddComponent<Camera>().depth = 1;
            uiCamera.AddComponent<UICamera>();

            var navigationTexture = Child(uiRootObject, "NavigationView").AddComponent<UITexture>();
            navigationTexture.width = 240;
            navigationTexture.height = 180;
            _named["NavigationView"] = navigationTexture.gameObject;
            // Off until the mini-map button turns it on, as the view model starts with it off.
            navigationTexture.gameObject.SetActive(false);

            var navigationObject = Root("NavigationViewCamera");
            var navigationCamera = navigationObject.AddComponent<Camera>();
            navigationCamera.enabled = false;
            var navigation = navigationObject.AddComponent<NavigationViewFrontend>();
            navigation.Renderer2DObject = rendererObject;
            navigation.UiRoot = uiRoot;
            navigation.TargetTexture = new RenderTexture(240, 180, 24);
            navigation.TargetUITexture = navigationTexture;
            navigation.UnityDynamicFontInspector = _font;
            navigation.EditDimensionIconInspector = _placeholderTexture;
            navigationCamera.targetTexture = navigation.TargetTexture;
            _panels[typeof(Camera)] = navigationCamera;

            var additionalObject = Root("AdditionalViewCamera");
            additionalObject.AddComponent<Camera>().enabled = false;
            var additional = additionalObject.AddComponent<AdditionalViewFrontend>();
            additional.Renderer2DObject = rendererObject;
            additional.TargetTexture = new RenderTexture(1024, 768, 24);
            additional.UnityDynamicFontInspector = _font;
            additional.EditDimensionIconInspector = _placeholderTexture;

            // 4. "UI Root" with UiHelper.
            var helper = uiRootObject.AddComponent<UiHelper>();

            // 5. The main camera with the Frontend.
            var mainCamera = Root("Main Camera");
            mainCamera.tag = "MainCamera";
            mainCamera.AddComponent<Camera>();
            mainCamera.AddComponent<UIWidgetIterator>();
            var frontend = mainCamera.AddComponent<Frontend>();
            frontend.Renderer2DObject = rendererObject;
            frontend.UiRoot = uiRoot;
            frontend.UnityDynamicFontInspector = _font;
            frontend.EditDimensionIconInspector = _placeholderTexture;
            frontend.NavigationViewFrontend = navigation;
            frontend.AdditionalViewFrontend = additional;
            frontend.Services = selector;
            helper.MainCamera = mainCamera;
            helper.Frontend = frontend;
            _named["Main Camera"] = mainCamera;
            _named["MainCamera"] = mainCamera;

            // 6. The 3D helper, the panels and the monitors.
            // The main camera shows the 3D view as well, as the 3D screenshot renders it.
            var creatorObject = Root("3dHelper");
            var creator = creatorObject.AddComponent<Creator3D>();
            creator.SceneCamera = mainCamera.GetComponent<Camera>();
            creator.BaseMaterial = new Material(Shader.Find("Diffuse")) { name = "BaseMaterial" };
            Root("ThreeDView").AddComponent(FrontEndType("FrontEnd.UnityGL.ThreeDViewHelper"));

            BuildUi(uiRootObject, helper);

            Root("AutoSaveMonitor").AddComponent<AutoSaveMonitor>();
            // Shown only while the bundled room is missing: its quick room buttons.
            Fill(Root("RoomSelector").AddComponent<RoomSelector>(), 0);
            Root("TriangulationWarmup").AddComponent<TriangulationWarmup>();
            Root("ResolutionChangeMonitor").AddComponent<ResolutionChangeMonitor>();
            Root("UIAnchorHelper").AddComponent<UIAnchorHelper>();
        }

        /// <summary>
        /// The NGUI tree under "UI Root": the main UI with the strips, side panels and the 2D and
        /// 3D bottom bars (3D inactive), then the windows that open on demand (inactive).
        /// </summary>
        private static void BuildUi(GameObject uiRoot, UiHelper helper)
        {
            // Not among the Roots: prefabs are assets, not objects of the scene.
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);

            var mainUi = Named(uiRoot, "MainUI");
            var created = new List<Component>();

            var topMenu = Panel<TopMenuUI>(mainUi, "TopMenuUI");
            created.Add(topMenu);
            // The "apply to all walls?" hint bar with its yes button, hidden until the hint.
            var applyToAllWallsTip = Named(topMenu.gameObject, "ApplyToAllWallsTip");
            Tweener<TweenPosition>(applyToAllWallsTip);
            Child(applyToAllWallsTip, "ApplyToAllWallsYesButton").AddComponent<BoxCollider>();
            applyToAllWallsTip.SetActive(false);
            created.Add(Panel<BottomMenuUI>(mainUi, "BottomMenuUI"));
            created.Add(Panel<LeftPanelUI>(mainUi, "LeftPanelUI"));

            var rightPanel = Panel<RightPanelUI>(mainUi, "RightPanelUI");
            created.Add(rightPanel);
            // The delete button (RightPanelUI.OnDeleteSelectionButtonClick), enabled by its behaviour.
            var deleteButton = Child(rightPanel.gameObject, "DeleteSelectionButton");
            foreach (var type in new[] { typeof(UIButton), typeof(BoxCollider), typeof(UISprite), typeof(SpriteColorToggle), typeof(DeleteButtonBehavior) })
            {
                deleteButton.AddComponent(type);
            }
            var pages = new (string Field, Type Panel)[]
            {
                ("AperturesContainerObject", typeof(ApertureParametersUI)),
                ("BlockContainerObject", typeof(BlockParametersUI)),
                ("RegionContainerObject", typeof(RegionParametersUI)),
                ("RoofBevelContainerObject", typeof(RoofParametersUI)),
                ("SaniContainerObject", typeof(SaniParametersUI)),
                ("TileContainerObject", typeof(TileParametersUI)),
                ("JointContainerObject", typeof(JointsParametersUI)),
                ("MaterialContainerObject", typeof(MaterialParametersUI)),
                ("WallContainerObject", typeof(WallParametersUI)),
            };
            foreach (var page in pages)
            {
                var pageObject = Named(rightPanel.gameObject, page.Field);
                pageObject.AddComponent<UIWidget>().height = 300;
                if (page.Panel != null)
                {
                    created.Add(AddPanel(pageObject, page.Panel));
                }
            }

            // Before the Sidebrowser, whose OnEnable reaches ViewChangeUI.Instance.
            created.Add(Panel<ViewChangeUI>(mainUi, "ViewChangeUI"));

            var sidebrowserObject = Named(mainUi, "Sidebrowser");
            var sidebrowserHelper = sidebrowserObject.AddComponent<SidebrowserHelper>();
            created.Add(sidebrowserHelper);
            created.Add(AddPanel(sidebrowserObject, typeof(Sidebrowser)));
            sidebrowserHelper.SidebrowserSeriesPrefab = SeriesPrefab(prefabs, "SidebrowserSeries");
            sidebrowserHelper.SidebrowserSeriesNoTitlePrefab = SeriesPrefab(prefabs, "SidebrowserSeriesNoTitle");
            sidebrowserHelper.SidebrowserDefaultItemPrefab = Prefab(prefabs, "SidebrowserItem", created,
                typeof(SidebrowserCollectionItemContainer), FrontEndType("FrontEnd.UnityGL.UI.Containers.Helpers.CollectionSelectableItemContainerHelper"),
                typeof(UIDragDropItemReparent), typeof(SpriteColorToggle), typeof(UISprite));
            sidebrowserHelper.SidebrowserToggleItemPrefab = Prefab(prefabs, "SidebrowserToggleItem", created,
                typeof(ToggleSidebrowserCollectionItemContainer), FrontEndType("FrontEnd.UnityGL.UI.Containers.Helpers.CollectionSelectableItemContainerHelper"),
                typeof(SpriteColorToggle), typeof(UISprite));
            sidebrowserHelper.SidebrowserSeriesManufacturerItemPrefab = Prefab(prefabs, "SidebrowserManufacturerSeriesItem", created,
                typeof(SidebrowserManufacturerSeriesItemContainer), typeof(SpriteColorToggle), typeof(UISprite));

            var twoD = Named(mainUi, "TwoDViewUI");
            created.Add(AddPanel(twoD, typeof(TwoDBottomUI)));
            var threeD = Named(mainUi, "ThreeDViewUI");
            threeD.SetActive(false);
            created.Add(AddPanel(threeD, typeof(ThreeDBottomUI)));
            // The height slider hands its value to the panel (NGUI's value message); two buttons
            // step the height.
            var hightSliderObject = Child(threeD, "CameraHightSlider");
            var hightUiSlider = hightSliderObject.AddComponent<UISlider>();
            var hightSlider = (CameraHightSlider)AddPanel(hightSliderObject, typeof(CameraHightSlider));
            hightSlider.MaximumSliderCameraHight = 10000f;
            hightUiSlider.onChange.Add(new EventDelegate(() => hightSlider.OnCameraHightChanged(hightUiSlider.value)));
            foreach (var step in new[] { "IncreaseCameraHight", "DecreaseCameraHight" })
            {
                var stepButton = Child(hightSliderObject, step + "Button");
                stepButton.AddComponent<BoxCollider>();
                stepButton.AddComponent<UIButton>().onClick.Add(new EventDelegate(hightSlider, step));
            }
            created.Add(hightSlider);

            // The windows that open on demand.
            var settings = Panel<SettingsUI>(uiRoot, "SettingsUI");
            _named["SettingsPanel"] = settings.gameObject;
            Tweener<TweenPosition>(settings.gameObject);
            settings.gameObject.SetActive(false);
            created.Add(settings);

            var saveOpen = Panel<SaveOpenUI>(uiRoot, "SaveOpenUI");
            Tweener<TweenPosition>(saveOpen.gameObject);
            created.Add(saveOpen.gameObject.AddComponent<GenericParameters>());
            created.Add(saveOpen);
            var fileBrowser = Child(saveOpen.gameObject, "FileBrowser");
            created.Add(AddPanel(fileBrowser, typeof(FileBrowserUI)));
            var selectionWindow = fileBrowser.GetComponent<SelectionWindowHelper>();
            created.Add(selectionWindow);
            selectionWindow.ListElementPrefab = Prefab(prefabs, "FileListElement", created,
                FrontEndType("FrontEnd.UnityGL.UI.Containers.Helpers.CollectionSelectableItemContainerHelper"),
                typeof(SpriteColorToggle), typeof(UISprite));
            saveOpen.TabButtonPrefab = Prefab(prefabs, "StorageTabButton", created,
                typeof(StorageTabButton), typeof(UIButton), typeof(BoxCollider), typeof(ToggleButton));
            saveOpen.SaveUIPluggablePages = new List<GameObject>
            {
                Page<LocalSavePage>(saveOpen.gameObject, created),
                Page<FloorPlanSavePage>(saveOpen.gameObject, created),
                Page<PriteZa360SavePage>(saveOpen.gameObject, created),
                Page<SendToEmailSavePage>(saveOpen.gameObject, created),
                Page<ExtendedSendToEmailSavePage>(saveOpen.gameObject, created),
            };
            saveOpen.OpenUIPluggablePages = new List<GameObject>
            {
                Page<LocalOpenPage>(saveOpen.gameObject, created),
                Page<PriteZa360OpenPage>(saveOpen.gameObject, created),
            };
            // A browser build (UNITY_WEBGL=1) stores through the page around it.
            if (Environment.GetEnvironmentVariable("UNITY_WEBGL") == "1")
            {
                saveOpen.SaveUIPluggablePages.Add(Page<WebPlayerSavePage>(saveOpen.gameObject, created));
                saveOpen.OpenUIPluggablePages.Add(Page<WebPlayerOpenPage>(saveOpen.gameObject, created));
            }
            saveOpen.gameObject.SetActive(false);

            var messageBox = Panel<MessageBox>(uiRoot, "MessageBox");
            messageBox.gameObject.SetActive(false);
            created.Add(messageBox);
            var loading = Panel<LoadingWindow>(uiRoot, "LoadingWindow");
            loading.gameObject.SetActive(false);
            created.Add(loading);
            var helpTip = Panel<HelpTipUI>(uiRoot, "HelpTip");
            helpTip.gameObject.SetActive(false);
            created.Add(helpTip);
            // The length input that opens over a clicked dimension text.
            var lengthInput = Panel<LengthInputWidget>(uiRoot, "LengthInputWidget");
            lengthInput.gameObject.SetActive(false);
            created.Add(lengthInput);
            var confirm = Child(lengthInput.gameObject, "ConfirmButton");
            confirm.AddComponent<BoxCollider>();
            confirm.AddComponent<UIButton>().onClick.Add(new EventDelegate(lengthInput, "OnConfirm"));
            helper.Frontend.LengthInput = lengthInput;
            BuildHelp(uiRoot);
            var blocker = Named(uiRoot, "FullScreenBlocker");
            blocker.SetActive(false);

            helper.MessageBox = messageBox;
            helper.LoadingWindow = loading;
            helper.FullScreenBlocker = blocker;
            helper.MainUI = mainUi;
            helper.TwoDViewUI = twoD;
            helper.ThreeDViewUI = threeD;

            foreach (var component in created)
            {
                Fill(component, 0);
            }

            // Off at start, as the view model reports only changes of their states.
            foreach (var off in new[] { topMenu.UndoButton, topMenu.RedoButton, rightPanel.CopyButton, rightPanel.PasteButton })
            {
                off.GetComponent<BoxCollider>().enabled = false;
                off.GetComponent<UIButton>().enabled = false;
                off.GetComponent<TextureColorToggle>().State = false;
            }
            // The message box keeps the buttons a message doesn't use under its hidden MainParent.
            messageBox.MainParent.SetActive(false);
            // The rename dialog holds its input and buttons and opens on demand.
            var browser = fileBrowser.GetComponent<FileBrowserUI>();
            foreach (var name in new[] { "RenameInput", "RenameConfirmButton", "RenameCancelButton" })
            {
                FindChild(fileBrowser, name).transform.SetParent(browser.RenamePanel.transform, false);
            }
            browser.RenamePanel.SetActive(false);
            // The grid step's inspector minimum: 1 in the output units.
            settings.GridStepping.MinimumValue = "1";

            // The field of view digits submit to the 3D strip.
            var threeDBottom = threeD.GetComponent<ThreeDBottomUI>();
            threeDBottom.FieldOfViewInputContainer.Digits.onSubmit.Add(new EventDelegate(threeDBottom, "OnFovSubmitted"));
            // The wall page's length field: selecting it lets a length be typed for the wall being drawn.
            ((WallParametersUI)_panels[typeof(WallParametersUI)]).WallLengthInput.Digits.gameObject.AddComponent<WallLengthInputEnabler>();
            WireStoragePages(saveOpen);
        }

        /// <summary>
        /// The cloud storage client on "DataReader" (ExtendedSendToEmailSavePage finds it by that
        /// name), at the address PRITEZA360_URL gives, else its default; a failed request shows the
        /// dialog's error panel. The buttons whose methods take the page's input values get them as
        /// NGUI's delegate parameters would; the cloud pages' login panel holds the login and
        /// password inputs and the login button.
        /// </summary>
        private static void WireStoragePages(SaveOpenUI saveOpen)
        {
            var provider = Root("DataReader").AddComponent<PriteZa360StorageSaveProvider>();
            provider.ServiceURL = Environment.GetEnvironmentVariable("PRITEZA360_URL") ?? provider.ServiceURL;
            provider.SaveErrorPanel = saveOpen.GetComponent<GenericParameters>().ErrorPanelObject;
            // The pages' notices and progress panels start hidden; the pages show them.
            foreach (var page in saveOpen.SaveUIPluggablePages.Concat(saveOpen.OpenUIPluggablePages)
                .Select(p => p.GetComponents<MonoBehaviour>()[0]))
            {
                foreach (var field in InspectorFields(page.GetType()).Where(f => f.FieldType == typeof(GameObject)
                    && (f.Name.EndsWith("Panel") || f.Name.EndsWith("Indicator"))))
                {
                    ((GameObject)field.GetValue(page)).SetActive(false);
                }
            }

            var export = saveOpen.GetComponentInChildren<FloorPlanSavePage>(true);
            ParameterButton(export.gameObject, "ExportButton", () => export.OnExportButtonClick(export.ProjectNameInput.value));
            var email = saveOpen.GetComponentInChildren<SendToEmailSavePage>(true);
            ParameterButton(email.gameObject, "SendEmailButton", () => email.OnSendEmailClick(email.EmailInput.value));

            var save = saveOpen.GetComponentInChildren<PriteZa360SavePage>(true);
            var savePassword = LoginPanel(save.Priteza360LoginPanel, save.Priteza360LoginInput);
            ParameterButton(save.Priteza360LoginPanel, "LoginButton",
                () => save.OnLoginButtonClick(save.Priteza360LoginInput.value, savePassword.value));
            var open = saveOpen.GetComponentInChildren<PriteZa360OpenPage>(true);
            var openPassword = LoginPanel(open.Priteza360LoginPanel, open.Priteza360LoginInput);
            ParameterButton(open.Priteza360LoginPanel, "LoginButton",
                () => open.OnLoginButtonClick(open.Priteza360LoginInput.value, openPassword.value));
        }

        /// <summary>
        /// The help text, PC and mobile variants; a click on its link opens it in a new window of
        /// the page around a browser build (URLOpener).
        /// </summary>
        private static void BuildHelp(GameObject uiRoot)
        {
            var help = Named(uiRoot, "Help").AddComponent<HelpPlatformSelector>();
            help.PCHelp = Child(help.gameObject, "PCHelp");
            help.MobileHelp = Child(help.gameObject, "MobileHelp");
            foreach (var variant in new[] { help.PCHelp, help.MobileHelp })
            {
                var text = Child(variant, "HelpText");
                text.AddComponent<UILabel>().text = "More help: [url=https://priteza.example/help]priteza.example/help[/url]";
                text.AddComponent<BoxCollider>();
                text.AddComponent<URLOpener>();
            }
        }

        private static UIInput LoginPanel(GameObject panel, UIInput login)
        {
            login.transform.SetParent(panel.transform, false);
            return Child(panel, "Priteza360PasswordInput").AddComponent<UIInput>();
        }

        private static void ParameterButton(GameObject parent, string name, EventDelegate.Callback click)
        {
            var button = Child(parent, name);
            button.AddComponent<BoxCollider>();
            button.AddComponent<UIButton>().onClick.Add(new EventDelegate(click));
        }

        // ---- making objects ----

        /// <summary>
        /// A front-end script that is internal to its assembly.
        /// </summary>
        private static Type FrontEndType(string fullName)
        {
            return typeof(Frontend).Assembly.GetType(fullName, true);
        }

        private static GameObject Root(string name)
        {
            var go = new GameObject(name);
            _roots.Add(go);
            return go;
        }

        private static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>
        /// A child that other objects' fields refer to by its name.
        /// </summary>
        private static GameObject Named(GameObject parent, string name)
        {
            var go = Child(parent, name);
            _named[name] = go;
            return go;
        }

        private static T Panel<T>(GameObject parent, string name) where T : Component
        {
            return (T)AddPanel(Named(parent, name), typeof(T));
        }

        private static Component AddPanel(GameObject go, Type type)
        {
            var panel = go.AddComponent(type);
            _panels[type] = panel;
            return panel;
        }

        private static GameObject Page<T>(GameObject saveOpen, List<Component> created) where T : Component
        {
            var page = Child(saveOpen, typeof(T).Name);
            created.Add(page.AddComponent<T>());
            page.SetActive(false);
            return page;
        }

        private static void Tweener<T>(GameObject go) where T : UITweener
        {
            var tweener = go.AddComponent<T>();
            tweener.duration = 0.2f;
            tweener.enabled = false;
        }

        /// <summary>
        /// A prefab: an object under the inactive "Prefabs" root, so it never wakes; NGUITools.AddChild
        /// copies it into the UI.
        /// </summary>
        private static GameObject Prefab(GameObject prefabs, string name, List<Component> created, params Type[] components)
        {
            var go = Child(prefabs, name);
            foreach (var type in components)
            {
                created.Add(go.GetComponent(type) ?? go.AddComponent(type));
            }
            return go;
        }

        /// <summary>
        /// A series block: its helper (grid and title) sits on a child, as the Sidebrowser finds it
        /// with GetComponentInChildren.
        /// </summary>
        private static GameObject SeriesPrefab(GameObject prefabs, string name)
        {
            var go = Child(prefabs, name);
            var helper = Child(go, "Series").AddComponent<SidebrowserSeriesPrefabHelper>();
            Fill(helper, 1);
            return go;
        }

        // ---- inspector fields ----

        /// <summary>
        /// Gives each unset inspector field of a script what the scene file would: a scene object
        /// of that name or panel type, else a new child named after the field carrying the
        /// field's component type (and, for GameObject fields, the components the code reads from
        /// it); assets get placeholders. Then wires the script's button methods.
        /// </summary>
        private static void Fill(Component component, int depth)
        {
            foreach (var field in InspectorFields(component.GetType()))
            {
                // The toggles' Target is their own object's widget when left unset.
                if (field.Name == "Target")
                {
                    continue;
                }
                var current = field.GetValue(component) as Object;
                if (current != null)
                {
                    continue;
                }
                var value = MakeFieldValue(component, field, depth);
                if (value != null)
                {
                    field.SetValue(component, value);
                }
            }
            WireButtons(component, depth);
        }

        private static IEnumerable<FieldInfo> InspectorFields(Type type)
        {
            for (var t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (var f in t.GetFields(FieldFlags | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || !typeof(Object).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    if (!f.IsPublic || f.IsDefined(typeof(HideInInspector)))
                    {
                        continue;
                    }
                    yield return f;
                }
            }
        }

        private static Object MakeFieldValue(Component owner, FieldInfo field, int depth)
        {
            var type = field.FieldType;
            if (type == typeof(Texture2D) || type == typeof(Texture))
            {
                return _placeholderTexture;
            }
            if (type == typeof(Font))
            {
                return _font;
            }
            if (type == typeof(Material))
            {
                return new Material(Shader.Find(field.Name)) { name = field.Name };
            }
            if (type == typeof(RenderTexture))
            {
                return new RenderTexture(256, 256, 24);
            }
            if (depth >= MaxFillDepth)
            {
                return null;
            }
            if (type == typeof(GameObject))
            {
                GameObject named;
                if (_named.TryGetValue(field.Name, out named))
                {
                    return named;
                }
                return FieldObject(owner.gameObject, field.Name, depth);
            }
            if (type == typeof(Transform))
            {
                return Child(owner.gameObject, field.Name).transform;
            }
            if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                Component panel;
                if (_panels.TryGetValue(type, out panel))
                {
                    return panel;
                }
                var go = type == typeof(UIButton) ? FieldObject(owner.gameObject, field.Name, depth) : Child(owner.gameObject, field.Name);
                var component = go.GetComponent(type) ?? go.AddComponent(type);
                if (type == typeof(Camera))
                {
                    ((Camera)component).enabled = false;
                }
                if (component is UITweener)
                {
                    ((UITweener)component).enabled = false;
                }
                Fill(component, depth + 1);
                return component;
            }
            return null;
        }

        /// <summary>
        /// The object of a GameObject field: buttons carry a button, its collider and the toggles
        /// the panels switch; check boxes a toggle; drop-downs a popup list; warning panels a
        /// colour tween; the rest what FieldObjectComponents names.
        /// </summary>
        private static GameObject FieldObject(GameObject parent, string name, int depth)
        {
            var go = Child(parent, name);
            var types = new List<Type>();
            if (name.Contains("Button") && !name.EndsWith("Grid"))
            {
                // The toggles fall back to the object's own texture or sprite.
                types.AddRange(new[] { typeof(UIButton), typeof(BoxCollider), typeof(TextureColorToggle),
                    typeof(SpriteColorToggle), typeof(ToggleSprite), typeof(ToggleButton), typeof(UITexture), typeof(UISprite) });
            }
            else if (name.EndsWith("Checkbox"))
            {
                types.Add(typeof(UIToggle));
            }
            else if (name.EndsWith("Dropdown"))
            {
                types.Add(typeof(UIPopupList));
            }
            else if (name.EndsWith("Panel") && name != "ErrorPanelObject")
            {
                types.Add(typeof(TweenColor));
            }
            Type[] listed;
            if (FieldObjectComponents.TryGetValue(name, out listed))
            {
                types.AddRange(listed);
            }
            foreach (var type in types)
            {
                var component = go.AddComponent(type);
                if (component is UITweener)
                {
                    ((UITweener)component).enabled = false;
                }
                if (type.Assembly == typeof(Frontend).Assembly)
                {
                    Fill(component, depth + 1);
                }
            }
            if (FieldObjectsWithLabel.Contains(name))
            {
                Child(go, "Label").AddComponent<UILabel>();
            }
            return go;
        }

        // ---- buttons and inputs ----

        /// <summary>
        /// A public parameterless method OnXClick (or XClick) declared by the script's own class
        /// is what a button X (or XButton) of the scene calls: the button is the script's child of
        /// that name, made if no field made it. A UIInput field calls the script's OnXChanged /
        /// OnXInputChanged on change and OnXSubmitted on submit.
        /// </summary>
        private static void WireButtons(Component component, int depth)
        {
            var type = component.GetType();
            if (type.Assembly != typeof(Frontend).Assembly || !(component is MonoBehaviour))
            {
                return;
            }
            var mb = (MonoBehaviour)component;
            var methods = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
                .Where(m => m.GetParameters().Length == 0 && m.ReturnType == typeof(void) && m.Name.EndsWith("Click"));
            foreach (var method in methods)
            {
                var name = method.Name.Substring(0, method.Name.Length - "Click".Length);
                if (name.StartsWith("On"))
                {
                    name = name.Substring(2);
                }
                // OnClick and OnDoubleClick are the messages a clicked object gets, no button's.
                if (name.Length == 0 || method.Name == "OnDoubleClick")
                {
                    continue;
                }
                string objectName;
                GameObject button = ButtonObjects.TryGetValue((type, method.Name), out objectName)
                    ? FindChild(component.gameObject, objectName)
                    : FindChild(component.gameObject, name) ?? FindChild(component.gameObject, name + "Button");
                if (button == null)
                {
                    button = Child(component.gameObject, name);
                    button.AddComponent<BoxCollider>();
                }
                var uiButton = button.GetComponent<UIButton>() ?? button.AddComponent<UIButton>();
                uiButton.onClick.Add(new EventDelegate(mb, method.Name));
            }

            var parameterless = type.GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .Where(m => m.GetParameters().Length == 0 && m.ReturnType == typeof(void)).ToArray();
            foreach (var field in InspectorFields(type).Where(f => f.FieldType == typeof(UIInput)))
            {
                var input = (UIInput)field.GetValue(component);
                if (input == null)
                {
                    continue;
                }
                var single = InspectorFields(type).Count(f => f.FieldType == typeof(UIInput)) == 1;
                var changed = parameterless.FirstOrDefault(m => m.Name == "On" + field.Name + "Changed")
                    ?? (single ? parameterless.FirstOrDefault(m => m.Name.StartsWith("On") && m.Name.EndsWith("InputChanged")) : null);
                var submitted = parameterless.FirstOrDefault(m => m.Name == "On" + field.Name + "Submitted")
                    ?? (single ? parameterless.FirstOrDefault(m => m.Name.StartsWith("On") && m.Name.EndsWith("Submitted")) : null);
                // The number boxes (length, angle: those with OnSubmit(UIInput)) take typed text on
                // submit, so the values the panels set in them are not sent back as edits.
                if (submitted == null && type.GetMethod("OnSubmit", new[] { typeof(UIInput) }) != null)
                {
                    submitted = changed;
                    changed = null;
                }
                if (changed != null)
                {
                    input.onChange.Add(new EventDelegate(mb, changed.Name));
                }
                if (submitted != null)
                {
                    input.onSubmit.Add(new EventDelegate(mb, submitted.Name));
                }
            }
        }

        private static GameObject FindChild(GameObject parent, string name)
        {
            foreach (Transform child in parent.transform)
            {
                if (child.name == name)
                {
                    return child.gameObject;
                }
            }
            foreach (Transform child in parent.transform)
            {
                var found = FindChild(child.gameObject, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
