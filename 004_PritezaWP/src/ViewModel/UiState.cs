/*
 * Keeps the UI-side state of the editor: one state object per panel or strip, the catalog
 * services, the held modifier keys and which view is active. SetView and SetView3D switch views.
 * They first save the outgoing view's offset and zoom, or its 3D camera, into a dictionary keyed
 * by view type. They then restore saved data into the incoming view and raise view-changed events
 * through the owner's weak events. Wall and region views get an exact restore only when the saved
 * entry refers to the same wall or face instance; otherwise they get the entry saved for that view
 * type. Snapping states are carried from each 2D view to the next through one shared dictionary.
 * The dialog and loading-banner methods only raise events for the owner's listeners.
 */
namespace Priteza.WP.ViewModel {
  using System;
  using System.Collections.Generic;
  using Alpha;
  using Priteza.WP.Animations;
  using Priteza.WP.Serialization;
  using Priteza.WP.Shared;
  using Priteza.WP.Shared.DataModel;
  using Priteza.WP.Shared.WebProtocol;
  using Priteza.WP.Shared.WebProtocol.Grouts;
  using Priteza.WP.Shared.WebProtocol.Materials;
  using Priteza.WP.Shared.WebProtocol.RoomObjects;
  using Priteza.WP.Shared.WebProtocol.RoomTemplates;
  using Priteza.WP.Shared.WebProtocol.Tiles;
  using Priteza.WP.Views;
  using Priteza.WP.Views.Input;
  using Priteza.WP.Views.ThreeD;
  using Priteza.WP.Views.TwoD;
  using Priteza.WP.Views.TwoD.RegionView;
  using Priteza.WP.Views.TwoD.Universal.WallFloor;
  using Priteza.WP.Views.TwoD.WallView;
  using GalmeRel.Measurements;

  public class UiState
  {
    private readonly UiProxy _owner;

    /// <summary>
    /// Values are powers of two, so a ViewType can combine bits, e.g. WallView | RegionView = 20.
    /// The methods below branch on which bits are set, and a set RegionView bit wins over
    /// FloorView, WallDrawingView and WallView.
    /// </summary>
    [Flags]
    public enum ViewType
    {
      None = 0,
      FloorView = 1,
      WallDrawingView = 2,
      WallView = 4,
      View3D = 8,
      RegionView = 16,
      View2D = 32,
    }

    public enum Tab
    {
      WallMural,
      Aperture,
      Sani,
      Region,
      Tile,
      Joint,
      Material
    }

    public enum TabPage
    {
      Wall,
      Mural,
      Aperture,
      Sani,
      Region,
      Tile,
      Joint,
      Material,
      RoofBevel
    }

    public readonly Priteza.WP.ViewModel.UiStates.BottomStripStates BottomStrip;

    public readonly Priteza.WP.ViewModel.UiStates.MiscStates Misc;

    public readonly Priteza.WP.ViewModel.UiStates.RightPanelStates RightPanel;

    public readonly Priteza.WP.ViewModel.UiStates.SidebrowserStates Sidebrowser;

    public readonly Priteza.WP.ViewModel.UiStates.LeftPanelStates LeftPanel;

    public readonly Priteza.WP.ViewModel.UiStates.TopStripStates TopStrip;

    public readonly UiProxyWeakEvents Events;

    public bool IsCreateModeToolActive;

    public Priteza.WP.Shared.IPersitentConfigurationProvider PersitentConfigurationProvider;

    public Priteza.WP.Shared.WebProtocol.RoomTemplates.IRoomTemplateCatalogService RoomTemplatesCatalogService;

    public Priteza.WP.Serialization.AperturesDatabase ApertureCatalogDatabase;

    public Priteza.WP.Shared.WebProtocol.Tiles.ITileCatalogService TileCatalogService;

    public Priteza.WP.Shared.WebProtocol.Grouts.IGroutCatalogService GroutCatalogService;

    public Priteza.WP.Shared.WebProtocol.Materials.IMaterialLibraryCatalogService MaterialLibraryCatalogService;

    public Priteza.WP.Views.Input.Modifier HeldModifiers;

    public Priteza.WP.Shared.WebProtocol.RoomObjects.IRoomObjectCatalogService RoomObjectCatalogService;

    public Priteza.WP.Shared.WebProtocol.ICatalogService ProjectFilesCatalogService;

    /// <summary>
    /// Holds one saved entry per exact ViewType value. Saving again under the same key overwrites
    /// it, so only the most recently left wall or face is remembered for each view type.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<UiState.ViewType, UiState.IViewData> _viewOffsetScales = new System.Collections.Generic.Dictionary<UiState.ViewType, UiState.IViewData>();

    /// <summary>
    /// Replaced as a whole, not merged, each time a floor, wall-drawing, wall or region view is
    /// left. Leaving the 3D view leaves it unchanged. Every 2D view set through SetView gets it
    /// restored.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, bool> _snappingStates = new System.Collections.Generic.Dictionary<string, bool>();

    /// <summary>
    /// Each sub-state receives the same owner, so their setters raise events on that owner's
    /// WeakEvents. Events is read once here and not refreshed later.
    /// </summary>
    public UiState(UiProxy owner)
    {
      this._owner = owner;
      this.RightPanel = new Priteza.WP.ViewModel.UiStates.RightPanelStates(owner);
      this.BottomStrip = new Priteza.WP.ViewModel.UiStates.BottomStripStates(owner);
      this.Misc = new Priteza.WP.ViewModel.UiStates.MiscStates(owner);
      this.Sidebrowser = new Priteza.WP.ViewModel.UiStates.SidebrowserStates(owner);
      this.LeftPanel = new Priteza.WP.ViewModel.UiStates.LeftPanelStates(owner);
      this.TopStrip = new Priteza.WP.ViewModel.UiStates.TopStripStates(owner);
      this.Events = owner.WeakEvents;
    }

    public bool InternetReachable
    {
      get
      {
        return this._owner.InternetReachable();
      }
    }

    public Priteza.WP.Views.IView ActiveView
    {
      get
      {
        return this._owner.CurrentView;
      }
    }

    public Priteza.WP.Views.TwoD.IView2D ActiveNavigationView
    {
      get
      {
        return this._owner.CurrentNavigationView;
      }
    }

    /// <summary>
    /// Null while the current view is not 2D, because the cast uses 'as'.
    /// </summary>
    public Priteza.WP.Views.TwoD.IView2D ActiveView2D
    {
      get
      {
        return this._owner.CurrentView as Priteza.WP.Views.TwoD.IView2D;
      }
    }

    /// <summary>
    /// Null while the current view is not 3D.
    /// </summary>
    public Priteza.WP.Views.ThreeD.IView3D ActiveView3D
    {
      get
      {
        return this._owner.CurrentView as Priteza.WP.Views.ThreeD.IView3D;
      }
    }

    /// <summary>
    /// Starts as None, so the first switch has no outgoing view to save.
    /// </summary>
    public UiState.ViewType ActiveViewType { get; private set; }

    public Priteza.WP.Views.Input.IUiAdapter UiAdapter
    {
      get
      {
        return this._owner.GetUiAdapter();
      }
    }

    public void DisplayDialog(DialogParameters parameters)
    {
      this._owner.WeakEvents.Misc.RequestDialogDisplayEvent.Raise(t => t(parameters));
    }

    public void DisplayLoadingWindow(string localizationKey)
    {
      this._owner.WeakEvents.Misc.RequestLoadingBannerDisplayEvent.Raise(t => t(localizationKey));
    }

    public void HideLoadingWindow()
    {
      this._owner.WeakEvents.Misc.RequestLoadingBannerHideEvent.Raise(t => t());
    }

    public void HideApertureList()
    {
      this._owner.WeakEvents.ApertureBrowser.RequestSelectApertureDialogHideEvent.Raise(t => t());
    }

    public void HideDialog()
    {
      this._owner.WeakEvents.Misc.RequestHideDialogEvent.Raise(t => t());
    }

    /// <summary>
    /// SetView has already saved the outgoing view before the lookup, so switching FloorView to
    /// FloorView finds that entry and skips framing. Switching WallView from wall A to wall B finds
    /// no match, so the view is framed with the 1.2 scale factor. When copyViewData is true,
    /// framing is always skipped.
    /// </summary>
    public void SetViewAndTryFrameAll(UiState.ViewType viewType, Priteza.WP.Views.TwoD.IView2D view, Priteza.WP.Animations.Animator animator, bool copyViewData)
    {
      this.SetView(viewType, view, copyViewData);
      UiState.IViewData exactViewData = this.GetExactViewData(viewType, view);
      if (exactViewData == null && !copyViewData)
        Priteza.WP.Views.TwoD.Universal.WallFloor.ZoomOffsetHelper.FrameAll(view, animator, false, 1.2f);
    }

    /// <summary>
    /// This public overload never copies offset and zoom from the current view.
    /// </summary>
    public void SetView(UiState.ViewType viewType, Priteza.WP.Views.TwoD.IView2D view)
    {
      this.SetView(viewType, view, false);
    }

    /// <summary>
    /// The navigation view does not touch ActiveViewType or the saved entries, and it is framed on
    /// every call.
    /// </summary>
    public void SetNavigationView(Priteza.WP.Views.TwoD.IView2D view, Priteza.WP.Animations.Animator animator, float additionalFrameScale)
    {
      this._owner.SetNavigationView(view);
      Priteza.WP.Views.TwoD.Universal.WallFloor.ZoomOffsetHelper.FrameAll(view, animator, false, additionalFrameScale);
    }

    public void SetAdditionalView(Priteza.WP.Views.TwoD.IView2D view, Priteza.WP.Animations.Animator animator, float additionalFrameScale)
    {
      this._owner.SetAdditionalView(view);
      Priteza.WP.Views.TwoD.Universal.WallFloor.ZoomOffsetHelper.FrameAll(view, animator, false, additionalFrameScale);
    }

    /// <summary>
    /// The owner's slot is cleared before the passed view is deactivated.
    /// </summary>
    public void DestroyAdditionalView(Priteza.WP.Views.TwoD.IView2D additionalView)
    {
      this._owner.SetAdditionalView(null);
      additionalView.Deactivate();
    }

    /// <summary>
    /// Saving and copying must both happen before _owner.SetView, because both read ActiveView,
    /// which is the owner's current view. If no view is active and a copy is requested,
    /// CopyViewData receives a view that is neither 2D nor 3D and throws.
    /// </summary>
    private void SetView(UiState.ViewType viewType, Priteza.WP.Views.TwoD.IView2D view, bool copyViewDataFromCurrent)
    {
      if (this.ActiveViewType != UiState.ViewType.None)
        this.RememberViewData(this.ActiveViewType, this.ActiveView);
      UiState.IViewData viewData;
      if (copyViewDataFromCurrent)
      {
        viewData = this.CopyViewData(this.ActiveView);
      }
      else
      {
        viewData = this.GetExactViewData(viewType, view);
      }
      this._owner.SetView(view);
      // When there is no exact match, the entry for this view type is used whatever its wall or
      // face. Both implementations of AssignTransfarableData just call AssignData, so the previous
      // wall's offset and zoom are applied.
      if (viewData != null)
      {
        viewData.AssignData(view);
      }
      else
      {
        UiState.IViewData viewData1 = this.GetViewData(viewType);
        if (viewData1 != null)
          viewData1.AssignTransfarableData(view);
      }
      // Grid and snapping are applied after offset and zoom. The grid snapping entry is written
      // after RestoreSnappingStates so that the grid state overrides any restored value for that
      // name.
      view.ShowGrid = this.Misc.GridState;
      view.ToolManager2D.GlobalSnappingState = this.Misc.SnappingState;
      view.ToolManager2D.RestoreSnappingStates(this._snappingStates);
      view.ToolManager2D.WriteSnappingState(Settings.GridSnappingName, this.Misc.GridState);
      // ActiveViewType is set only after the view is configured, and before the events that
      // announce the change are raised.
      this.ActiveViewType = viewType;
      this._owner.WeakEvents.TopStrip.ViewChangedEvent.Raise(t => t(viewType));
      this._owner.WeakEvents.Misc.Show2DUi.Raise(t => t());
    }

    /// <summary>
    /// Unlike the 2D path, ActiveViewType is set before the owner switches views. The restore uses
    /// GetViewData, so no object check is made. Snapping and framing are not applied here.
    /// </summary>
    public void SetView3D(Priteza.WP.Views.ThreeD.IView3D view)
    {
      if (this.ActiveViewType != UiState.ViewType.None)
        this.RememberViewData(this.ActiveViewType, this.ActiveView);
      this.ActiveViewType = UiState.ViewType.View3D;
      UiState.IViewData viewData = this.GetViewData(UiState.ViewType.View3D);
      if (viewData != null)
      {
        viewData.AssignData(view);
      }
      this._owner.SetView3D(view);
      this._owner.WeakEvents.TopStrip.ViewChangedEvent.Raise(t => t(UiState.ViewType.View3D));
      this._owner.WeakEvents.Misc.Show3DUi.Raise(t => t());
    }

    /// <summary>
    /// The first two branches exclude RegionView, so a value such as FloorView | RegionView falls
    /// through to the region branch. A view object that does not match its type throws
    /// InvalidOperationException. A value that matches no branch, such as View2D alone (32), saves
    /// nothing.
    /// </summary>
    private void RememberViewData(UiState.ViewType viewType, Priteza.WP.Views.IView manipulator)
    {
      if ((viewType.Has(UiState.ViewType.FloorView) || viewType.Has(UiState.ViewType.WallDrawingView)) && !viewType.Has(UiState.ViewType.RegionView))
      {
        Priteza.WP.Views.TwoD.IView2D view2D = manipulator as Priteza.WP.Views.TwoD.IView2D;
        if (view2D == null)
          throw new System.InvalidOperationException("How did this happen?");
        // View2DData leaves ComparableObject null, so floor and wall-drawing entries match by view
        // type alone.
        this._viewOffsetScales[viewType] = new UiState.View2DData(view2D.ViewOffset, view2D.Zoom);
        this._snappingStates = view2D.ToolManager2D.GetCurrentSnappingStates();
      }
      else if (viewType.Has(UiState.ViewType.WallView) && !viewType.Has(UiState.ViewType.RegionView))
      {
        Priteza.WP.Views.TwoD.WallView.WallView wallView = manipulator as Priteza.WP.Views.TwoD.WallView.WallView;
        if (wallView == null)
          throw new System.InvalidOperationException("How did this happen?");
        this._viewOffsetScales[viewType] = new UiState.WallViewData(wallView.ViewOffset, wallView.Zoom, wallView.Wall);
        this._snappingStates = ((Priteza.WP.Views.TwoD.IToolManager2D)wallView.ToolManager).GetCurrentSnappingStates();
      }
      else if (viewType.Has(UiState.ViewType.View3D))
      {
        Priteza.WP.Views.ThreeD.IView3D view3D = manipulator as Priteza.WP.Views.ThreeD.IView3D;
        if (view3D == null)
          throw new System.InvalidOperationException("How did this happen?");
        this._viewOffsetScales[viewType] = new UiState.View3DData(view3D.Camera);
      }
      else if (viewType.Has(UiState.ViewType.RegionView))
      {
        Priteza.WP.Views.TwoD.RegionView.RegionView regionView = manipulator as Priteza.WP.Views.TwoD.RegionView.RegionView;
        if (regionView == null)
          throw new System.InvalidOperationException("How did this happen?");
        this._viewOffsetScales[viewType] = new UiState.RegionViewData(regionView.ViewOffset, regionView.Zoom, regionView.Face);
        this._snappingStates = ((Priteza.WP.Views.TwoD.IToolManager2D)regionView.ToolManager).GetCurrentSnappingStates();
      }
    }

    /// <summary>
    /// The lookup key is the exact ViewType value. For wall and region views the saved object must
    /// also be the same instance as the view's Wall or Face, compared by reference and not by
    /// value. View2D alone, and any other value without a handled bit, returns null.
    /// </summary>
    private UiState.IViewData GetExactViewData(UiState.ViewType viewType, Priteza.WP.Views.IView view)
    {
      if (!viewType.Has(UiState.ViewType.RegionView))
      {
        if (viewType.Has(UiState.ViewType.FloorView) || viewType.Has(UiState.ViewType.View3D) || viewType.Has(UiState.ViewType.WallDrawingView))
        {
          UiState.IViewData viewData;
          if (this._viewOffsetScales.TryGetValue(viewType, out viewData))
            return viewData;
        }
        else if (viewType.Has(UiState.ViewType.WallView))
        {
          Priteza.WP.Views.TwoD.WallView.WallView wallView = view as Priteza.WP.Views.TwoD.WallView.WallView;
          if (wallView == null)
            throw new System.InvalidOperationException("How did this happen?");
          UiState.IViewData viewData;
          if (this._viewOffsetScales.TryGetValue(viewType, out viewData) && object.ReferenceEquals(wallView.Wall, viewData.ComparableObject))
            return viewData;
        }
      }
      else
      {
        Priteza.WP.Views.TwoD.RegionView.RegionView view1 = view as Priteza.WP.Views.TwoD.RegionView.RegionView;
        if (view1 == null)
          throw new System.InvalidOperationException("How did this happen?");
        UiState.IViewData viewData;
        if (this._viewOffsetScales.TryGetValue(viewType, out viewData) && object.ReferenceEquals(view1.Face, viewData.ComparableObject))
          return viewData;
      }
      return null;
    }

    /// <summary>
    /// A 2D copy keeps only the offset and zoom, with no comparable object. A 3D copy fills a new
    /// Camera with AssignFrom, so the result does not share the current view's camera. Any other
    /// view, including null, throws NotImplementedException.
    /// </summary>
    private UiState.IViewData CopyViewData(Priteza.WP.Views.IView currentView)
    {
      if (currentView is Priteza.WP.Views.TwoD.IView2D)
        return new UiState.View2DData(((Priteza.WP.Views.TwoD.IView2D) currentView).ViewOffset, ((Priteza.WP.Views.TwoD.IView2D) currentView).Zoom);
      if (currentView is Priteza.WP.Views.ThreeD.IView3D)
      {
        Priteza.WP.Views.ThreeD.Camera camera = new Priteza.WP.Views.ThreeD.Camera();
        camera.AssignFrom(((Priteza.WP.Views.ThreeD.IView3D) currentView).Camera);
        return new UiState.View3DData(camera);
      }
      throw new System.NotImplementedException("View type not implemented");
    }

    /// <summary>
    /// Looks up by view type only and returns null when no view of that type has been left yet.
    /// </summary>
    private UiState.IViewData GetViewData(UiState.ViewType viewType)
    {
      UiState.IViewData viewData;
      if (this._viewOffsetScales.TryGetValue(viewType, out viewData))
        return viewData;
      return null;
    }

    /// <summary>
    /// Only raises OnViewPointChangedEvent for listeners.
    /// </summary>
    public void ViewpointChanged()
    {
      this._owner.WeakEvents.Misc.OnViewPointChangedEvent.Raise(t => t());
    }

    /// <summary>
    /// Stores the offset and zoom of a 2D view. AssignData does nothing when the target is not an
    /// IView2D. ComparableObject stays null unless a subclass sets it.
    /// </summary>
    private class View2DData : UiState.IViewData
    {
      private readonly Distance2 _offset;

      private readonly float _scale;

      public View2DData(GalmeRel.Measurements.Distance2 offset, float scale)
      {
        this._offset = offset;
        this._scale = scale;
      }

      public virtual void AssignData(Priteza.WP.Views.IView view)
      {
        Priteza.WP.Views.TwoD.IView2D view2d = view as Priteza.WP.Views.TwoD.IView2D;
        if (view2d == null)
          return;
        view2d.ViewOffset = this._offset;
        view2d.Zoom = this._scale;
      }

      public object ComparableObject { get; set; }

      public virtual void AssignTransfarableData(Priteza.WP.Views.IView view)
      {
        this.AssignData(view);
      }
    }

    /// <summary>
    /// Ties the saved offset and zoom to one wall instance, which GetExactViewData compares by
    /// reference.
    /// </summary>
    private class WallViewData : UiState.View2DData
    {
      public WallViewData(GalmeRel.Measurements.Distance2 offset, float scale, Priteza.WP.Shared.DataModel.Wall wall)
        : base(offset, scale)
      {
        this.ComparableObject = wall;
      }
    }

    /// <summary>
    /// Ties the saved offset and zoom to one construction face, compared by reference the same way.
    /// </summary>
    private class RegionViewData : UiState.View2DData
    {
      public RegionViewData(GalmeRel.Measurements.Distance2 offset, float scale, Priteza.WP.Shared.DataModel.ConstructionFace face)
        : base(offset, scale)
      {
        this.ComparableObject = face;
      }
    }

    /// <summary>
    /// ComparableObject is never set and stays null. AssignData calls AssignFrom on the view's own
    /// camera instead of replacing that camera.
    /// </summary>
    private class View3DData : UiState.IViewData
    {
      private readonly Priteza.WP.Views.ThreeD.Camera _camera;

      public View3DData(Priteza.WP.Views.ThreeD.Camera camera)
      {
        this._camera = camera;
      }

      public void AssignData(Priteza.WP.Views.IView view)
      {
        Priteza.WP.Views.ThreeD.IView3D view3d = view as Priteza.WP.Views.ThreeD.IView3D;
        if (view3d == null)
          return;
        view3d.Camera.AssignFrom(this._camera);
      }

      public object ComparableObject { get; private set; }

      public void AssignTransfarableData(Priteza.WP.Views.IView view)
      {
        this.AssignData(view);
      }
    }

    /// <summary>
    /// GetExactViewData uses ComparableObject for the identity check. AssignTransfarableData is the
    /// fallback when the identity differs.
    /// </summary>
    private interface IViewData
    {
      object ComparableObject { get; }

      void AssignData(Priteza.WP.Views.IView view);

      void AssignTransfarableData(Priteza.WP.Views.IView view);
    }
  }
}
