/*
 * Holds the program's shared presentation and editing configuration as static fields: drawing
 * colours, stroke widths, gizmo and marker sizes, pick and snapping tolerances, default object
 * dimensions, zoom and 3D navigation speeds, PDF layout values and part list columns. Field
 * initializers run first in textual order. The static constructor then applies a 96 DPI baseline
 * through SetDpi, so pixel and text size fields are filled before any reader sees them.
 * SetMetricSystem and SetImperialSystem swap the unit-dependent defaults, and SetHandheld enlarges
 * touch targets and pick tolerances. Every reader sees a change these methods make.
 */
using static Priteza.WP.Presentation.PdfOutput.PartList;
using Priteza.WP.Shared;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP
{
    /// <summary>
    /// Being static, the class holds one set of values per process. Readonly fields are fixed once
    /// type initialization ends, while the rest can be reassigned by the setter methods below or by
    /// any caller.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// OutputUnits stores one of these values, and SetMetricSystem and SetImperialSystem set it
        /// together with the matching default sizes.
        /// </summary>
        public enum Units
        {
            Metric,
            Imperial
        }

        /// <summary>
        /// Colours are built either from four floats directly or from a named colour with an alpha
        /// argument passed to Colors.WithAlpha; for example, the highlight below is yellow with
        /// alpha 0.61.
        /// </summary>
        public static readonly Float4 ConstructionFillColor = new Float4(0.5f, 0.5f, 0.5f, 0.39f);
        public static readonly Float4
            ConstructionStrokeColor = Colors.Black;

        public static readonly Float4
            ConstructionHighlightColor = Colors.WithAlpha(Colors.Yellow, 0.61f);
        public static readonly Float4 ConstructionSnappingColor =
            new Float4(0.886f, 0.886f, 0.886f, 0.8f);
        public static readonly Float4 ConstructionSnappingStrokeColor =
            Colors.WithAlpha(Colors.Pink, 0.86f);
        public static readonly float  ConstructionSnappingStrokeWidth       = 2f;

        public static readonly Float4
            RectangularObjectHighlightColor = Colors.WithAlpha(Colors.Yellow, 0.65f);

        public static readonly Float4 RectangularObjectSelectionColor =
            new Float4(0.247f, 0.305f, 0.384f, 0.5f);

        /// <summary>
        /// Each Distance is created through a unit factory (native units, MM, CM or inches), so
        /// every constant states its unit where it is defined; this wall stroke of 0.5 native units
        /// is a tenth of the 5 native units used for PDF walls.
        /// </summary>
        public static readonly Distance WallStrokeThickness = Distance.FromNativeUnits(0.5f);

        public static readonly Float4 HighlightWallStrokeColor    = Colors.Blue;
        public static readonly Float4 RegionDrawingPreviewFillColor =
            Colors.WithAlpha(Colors.Green, 0.1f);

        public static readonly Float4 RegionStrokeColor         = Colors.Black;

        public static readonly Float4
            RegionDrawingStrokeColor          = Colors.Green;

        public static readonly Float4 RegionHoveredFillColor =
            new Float4(0.38f, 0.466f, 0.584f, 0.2f);

        public static readonly Float4 RegionHoveredStrokeColor =
            Colors.Blue;

        public static readonly Float4
            RegionSelectedFillColor   = Colors.WithAlpha(Colors.Yellow, 0.1f);

        public static readonly Float4 RegionSelectedStrokeColor         = Colors.Blue;

        /// <summary>
        /// Built from raw components (0.8, 0.8, 0) rather than through Colors.WithAlpha, but with
        /// the same 0.1 alpha as RegionSelectedFillColor.
        /// </summary>
        public static readonly Float4
            RegionSelectedHoverFillColor      = new Float4(0.8f, 0.8f, 0f, 0.1f);

        public static readonly Float4 TilePreviewGridColor = Colors.WithAlpha(Colors.Blue, 0.6f);

        public static readonly Float4 TileGridColor = Colors.WithAlpha(Colors.Black, 0.6f);

        public static readonly Float4 RegionAssignPreviewColor =
            Colors.WithAlpha(Colors.Green, 0.4f);

        public static readonly Float4 TexturedRegionFillColor =
            new Float4(0.56f, 0.7f, 0.56f, 0.39f);

        /// <summary>
        /// Fixed at 5 cm; neither unit switch below reassigns it, so it stays metric under
        /// SetImperialSystem.
        /// </summary>
        public static readonly Distance MinimumRegionSize = Distance.FromCM(5f);

        /// <summary>
        /// All three tile fill colours share the fourth component 0.412 and differ only in their
        /// first three components.
        /// </summary>
        public static readonly Float4 FullTileFillColor     = new Float4(0f, 0.25f, 0f, (float)0.412f);
        public static readonly Float4 HalfTileFillColor     = new Float4(1f, 0.549f, 0f, (float)0.412f);
        public static readonly Float4 LessThenHalfTileFillColor = new Float4(0.784f, 0, 0, (float)0.412f);

        /// <summary>
        /// The inside distance of 3.18 mm is exactly twice the outside distance of 1.59 mm; the
        /// unit switches change neither.
        /// </summary>
        public static readonly Distance DefaultTilingOutsideDistance = Distance.FromMM(1.59f);
        public static readonly Distance DefaultTilingInsideDistance  = Distance.FromMM(3.18f);

        /// <summary>
        /// Unlike the surrounding readonly colours, this size is writable and can be reassigned at
        /// run time.
        /// </summary>
        public static Distance RegionDrawingBehaviorCrosshairSideSize = Distance.FromMM(2);
        public static readonly Float4  RegionDrawingBehaviorCrosshairColor     = Colors.Black;
        /// <summary>
        /// The cast to float happens before the division, so (float)128 / 256 gives 0.5; the
        /// integer expression 128 / 256 would give 0.
        /// </summary>
        public static readonly Float4  RegionDrawingBehaviorCrosshairBrushColor  = Colors.WithAlpha(Colors.White, (float)128 / 256);

        public static readonly Float4 RoomObjectPolygonSelectedColor =
            new Float4(0.38f, 0.466f, 0.584f, 0.2f);
        public static readonly Float4 RoomObjectPolygonHighlightColor =
            Colors.WithAlpha(Colors.Yellow, 0.2f);

        public static readonly Float4         ApertureBodyStrokeColor              = Colors.Black;
        public static readonly Float4
            ApertureBodyFillColor                = Colors.WithAlpha(Colors.White, 0.85f);
        public static readonly Float4
            ApertureEllipseStrokeColor           = Colors.WithAlpha(Colors.Blue, 0.81f);

        /// <summary>
        /// The green is kept, but alpha 0 is passed to Colors.WithAlpha.
        /// </summary>
        public static readonly Float4          ApertureEllipseFillColor             = Colors.WithAlpha(Colors.Green, 0);
        public static readonly Float4
            ApertureLineStrokeColor              = Colors.WithAlpha(Colors.Black, 0.81f);
        public static readonly float           ApertureArcStrokeThickness           = 1f;
        public static readonly float           ApertureLineStrokeThickness          = 1f;

        public static readonly Float4 RoofBevelFillColor =
            new Float4(0.5f, 0.5f, 0.5f, 0.29f);

        /// <summary>
        /// This initializer reads RectangularObjectSelectionColor, which is declared earlier and so
        /// already assigned; if that field were moved below this one, the value read here would be
        /// its default rather than the selection colour.
        /// </summary>
        public static readonly Float4 RoofBevelHighlightColor =
            RectangularObjectSelectionColor;

        public static readonly Float4  RoofBevelSelectedColor                  = RectangularObjectSelectionColor;
        /// <summary>
        /// Angle values come from their own factory, here 45 degrees, so the unit is explicit as
        /// with Distance.
        /// </summary>
        public static readonly Angle   RoofBevelDefaultAngle                   = Angle.FromDegrees(45);
        public static readonly float   RoofBevelDefaultMountingHeightMultiplier 
            = 0.5f;

        //////////////////////////////////////////////////////////////////////////
        // PDF OUTPUT
        //////////////////////////////////////////////////////////////////////////
        public static readonly Distance PdfViewWallStrokeThickness = Distance.FromNativeUnits(5);
        /// <summary>
        /// All four PDF page borders are 4 cm and stay metric under either unit system.
        /// </summary>
        public static readonly Distance PdfLeftBorder              = Distance.FromCM(4);
        public static readonly Distance PdfRightBorder             = Distance.FromCM(4);
        public static readonly Distance PdfBottomBorder            = Distance.FromCM(4);
        public static readonly Distance PdfTopBorder               = Distance.FromCM(4);
        /// <summary>
        /// Table body text is 7 and header text 9; SetDpi does not scale these, unlike the
        /// dimension text sizes.
        /// </summary>
        public static readonly int PdfTableFontSize = 7;
        public static readonly int PdfTableHeaderFontSize = 9;

        //////////////////////////////////////////////////////////////////////////
        // MANIPULATOR
        //////////////////////////////////////////////////////////////////////////
        public static Float4 ManipulatorArrowSize = new Float4(80, 80, 800, 1);

        //////////////////////////////////////////////////////////////////////////
        // NAVIGATION
        //////////////////////////////////////////////////////////////////////////
        public static readonly float MinimumCameraHeight = 2;

        //////////////////////////////////////////////////////////////////////////
        // VIEW GIZMOS
        //////////////////////////////////////////////////////////////////////////
        public static readonly Float4 FloorViewRoomObjectFillColor =
            new Float4(0.788f, 1f, 0.8f, 0f);

        /// <summary>
        /// Identical to FloorViewRoomObjectFillColor except for the fourth component, which is 0.85
        /// here and 0 there.
        /// </summary>
        public static readonly Float4 WallViewRoomObjectFillColor =
            new Float4(0.788f, 1f, 0.8f, 0.85f);

        public static readonly Float4
            WallViewRoomObjectStrokeColor        = Colors.Black;

        public static readonly Float4
            WallDrawFillColor                        = Colors.White;

        public static readonly Float4
            GizmoColor = new Float4(0.96f, 0.96f, 1, 0.3f);
        public static readonly Float4
            RotatorGizmoColor = Colors.WithAlpha(Colors.Green, 0.3f);
        public static readonly Float4
            GizmoStrokeColor = Colors.WithAlpha(Colors.Black, 0.7f);

        public static readonly Float4 HighlightGizmoColor =
            new Float4(0.475f, 0.475f, 0.86f, 0.61f);

        public static readonly Float4 HighlightRotatorGizmoColor =
            new Float4(0.05f, 0.34f, 0.26f, 0.61f);

        public static readonly Float4
            RegionOffsetGizmoColor               = Colors.Red;

        public static readonly Float4
            RegionPinOffsetGizmoColor           = Colors.WithAlpha(Colors.Pink, 0.86f);

        public static readonly Float4
            RegionPinOffsetGizmoHighlightColor  = Colors.WithAlpha(Colors.Green, 0.86f);

        public static readonly Float4
            DimensionsColor                      = Colors.Blue;

        public static readonly Float4
            DimensionsPlanViewColor              = Colors.Black;

        public static readonly Float4
            WallSwitchingArrowColor              = new Float4(0.329f, 0.329f, 0.329f, 1);

        public static readonly Float4
            PointSnappingOutlineColor            = Colors.WithAlpha(Colors.Pink, 0.86f);

        /// <summary>
        /// Writable because SetHandheld replaces it with blue at alpha 0.5, while the matching
        /// stroke colour below stays readonly.
        /// </summary>
        public static Float4
            WallKnotGizmoFillColor              = Colors.Blue;

        public static readonly Float4
            WallKnotGizmoStrokeColor            = Colors.Blue;

        /// <summary>
        /// Zero by default; SetHandheld raises it to 2.
        /// </summary>
        public static float
            WallKnotGizmoStrokeThickness        = 0;

        public static readonly Float4
            WallKnotGizmoHighlightStrokeColor    = Colors.Blue;
        public static readonly Float4
            PossibleWallStartingPointGizmoStrokeColor = Colors.Gray(0.5f);

        public static readonly Float4
            PossibleWallStartingPointGizmoFillColor = Colors.Gray(0.5f);

        /// <summary>
        /// Readonly, so it stays 0 in handheld mode too, unlike WallKnotGizmoStrokeThickness.
        /// </summary>
        public static readonly float
            PossibleWallStartingPointGizmoStrokeThickness = 0;

        public static readonly Float4
            SocketGizmoColor                     = Colors.WithAlpha(Colors.Pink, 0.86f);

        public static readonly Float4
            LargeGridColor                      = new Float4(0.66f, 0.66f, 0.66f, 1);

        public static readonly Float4
            SmallGridColor                      = new Float4(0.83f, 0.83f, 0.83f, 1);

        public static readonly Float4
            LargeGridColorRegionView                = new Float4(0.8f, 0.8f, 0.8f, 1);

        public static readonly Float4
            SmallGridColorRegionView                = new Float4(0.9f, 0.9f, 0.9f, 1);

        public static readonly Float4
            GridSnappingStrokeColor              = Colors.WithAlpha(Colors.Pink, 0.86f);

        public static readonly Float4
            MountingHeightSnappingStrokeColor   = Colors.WithAlpha(Colors.Green, 0.8f);

        public static readonly Float4
            ZoomToSelectionFillColor             = Colors.WithAlpha(Colors.Blue, 0.15f);

        public static readonly Float4
            ZoomToSelectionStrokeColor           = Colors.WithAlpha(Colors.Blue, 0.88f);

        /// <summary>
        /// Arrow handle 1 cm, arrow head 3 mm, arrow angle 4 degrees.
        /// </summary>
        public static Distance CoordinateSpaceArrowHandleLenght = Distance.FromCM(1f);
        public static Distance CoordinateSpaceArrowLength = Distance.FromMM(3f);
        public static Angle CoordinateSpaceArrowAngle   = Angle.FromDegrees(4);
        
        public static Float4 CoordinateSpaceXCoordinateSpaceAxisColor   = Colors.Red;
        /// <summary>
        /// A half-intensity green (0, 0.5, 0, 1) rather than a named colour, while X uses the named
        /// red.
        /// </summary>
        public static Float4 CoordinateSpaceYCoordinateSpaceAxisColor   = new Float4(0, 0.5f, 0, 1);

        /// <summary>
        /// 10000 cm, that is 100 m.
        /// </summary>
        public static readonly Distance DistanceMaximumValue = Distance.FromCM(10000);

        /// <summary>
        /// SetHandheld raises both: the offset from 4.5 mm to 20 mm and the side length from 3 mm
        /// to 8 mm.
        /// </summary>
        public static Distance RotationGizmoOffset = Distance.FromMM(4.5f);
        public static Distance GizmoSideLength = Distance.FromMM(3);

        public static Distance RegionOffsetKeyPointRadius = Distance.FromMM(0.8f);
        public static int TilingRegionOffsetKeyPointPriorityTextSize = 12;
        public static Distance RegionOffsetGizmoRadius = Distance.FromMM(2);
        public static float    RegionOffsetPenWidth    = 1.5f;
        public static Distance WallKnotSideSize        = Distance.FromMM(1.5f);
        public static Distance SocketGizmoRadius       = Distance.FromMM(30f);

        // Attachment points
        public static Distance WallKnotAttachEpsilon = Distance.FromMM(20);
        /// <summary>
        /// 2 mm for sockets against 20 mm for wall knots; handheld mode raises these to 20 mm and
        /// 50 mm.
        /// </summary>
        public static Distance SocketAttachEpsilon = Distance.FromMM(2);

        /// <summary>
        /// Starts at 1; SetHandheld sets it to 1.5.
        /// </summary>
        public static float    AdditionalDimensionHitboxScale = 1;

        //////////////////////////////////////////////////////////////////////////
        // TEXT SIZE
        //////////////////////////////////////////////////////////////////////////
        private static readonly int _dimensionsTextSize = 15;
        private static readonly int _areaDimensionTextSize = 15;
        private static readonly int _coordinateSpaceAxisTextSize = 15;
        /// <summary>
        /// The public text sizes start as copies of the private base sizes declared just above.
        /// Static initializers run in textual order, so placing these lines before the base fields
        /// would give them 0. SetDpi then recomputes them from the unchanged bases.
        /// </summary>
        public static int DimensionsTextSize = _dimensionsTextSize;
        public static int AreaDimensionTextSize = _areaDimensionTextSize;
        public static int CoordinateSpaceAxisTextSize = _coordinateSpaceAxisTextSize;

        //////////////////////////////////////////////////////////////////////////
        // DEFAULT VALUES
        //////////////////////////////////////////////////////////////////////////
        public static Distance DefaultWallThickness = Distance.FromCM(15);

        // New wall
        public static Distance DefaultApertureThickness = DefaultWallThickness;
        /// <summary>
        /// The aperture thickness above is assigned from DefaultWallThickness once, at type
        /// initialization. The unit switches give DefaultWallThickness a new value but never assign
        /// the aperture field, so it keeps the initial 15 cm. Mounting depth defaults to zero.
        /// </summary>
        public static Distance DefaultApertureMountingDepth = Distance.FromNativeUnits(0);
        /// <summary>
        /// Windows default to 100 cm and doors to 0 cm.
        /// </summary>
        public static Distance DefaultWindowApertureMountingHeight = Distance.FromCM(100);

        public static Distance DefaultDoorApertureMountingHeight =
            Distance.FromCM(0f);

        /// <summary>
        /// 10 cm top offset and 3 mm glass, both metric in either unit system.
        /// </summary>
        public static Distance DefaultApertureMountingHeightTopOffset = Distance.FromCM(10);
        public static Distance DefaultApertureGlassThickness = Distance.FromMM(3);

        public static Angle MinimumWallAngle = Angle.FromDegrees(5);

        // Areas
        public static Distance MinimumWallLength = Distance.FromCM(10);

        // Blocks
        public static Distance MinimumBlockSize = Distance.FromCM(1);
        /// <summary>
        /// 10 mm is the same length as MinimumBlockSize's 1 cm, written in another unit.
        /// </summary>
        public static Distance MinimumDimensionSize = Distance.FromMM(10);
        /// <summary>
        /// Centimetre sizes that SetImperialSystem replaces with inch sizes and SetMetricSystem
        /// restores to exactly these numbers.
        /// </summary>
        public static Distance3 DefaultBlockSize = Distance3.FromCM(100f, 20f, 120f);
        public static Distance3 DefaultDividerSize = Distance3.FromCM(20f, 100f, 200f);

        public static Distance BlockAutoBindScreenDistance = Distance.FromMM(5);

        // Custom wall
        public static Distance DefaultFreeMuralHeight = Distance.FromCM(20);

        // Ruler
        public static readonly Float4 RulerMarkerPenColor              = Colors.Black;
        /// <summary>
        /// The same white at 0.5 alpha as the crosshair brush colour.
        /// </summary>
        public static readonly Float4 RulerMarkerBrushColor            = Colors.WithAlpha(Colors.White, (float)128 / 256);
        public static Distance RulerMarkerSideLength = Distance.FromMM(2);
        public static Distance RulerMarkerRadius = Distance.FromMM(1.5f);
        public static Distance RulerConnectionPathLength = Distance.FromMM(12);

        // what distance from objects the user can click on to select them
        public static Distance RoofBevelPickTolerance = Distance.Zero;
        /// <summary>
        /// Every pick tolerance starts at zero. SetHandledTolerance raises a subset; the roof
        /// bevel, offset gizmo and region tolerances here are never raised and stay zero in both
        /// modes.
        /// </summary>
        public static Distance WallPickTolerance = Distance.Zero;
        public static Distance WallKnotPickTolerance = Distance.Zero;
        public static Distance BlockPickTolerance = Distance.Zero;
        public static Distance AperturePickTolerance = Distance.Zero;
        public static Distance SaniPickTolerance = Distance.Zero;
        public static Distance SizeGizmoPickTolerance = Distance.Zero;
        public static Distance RotateGizmoPickTolerance = Distance.Zero;
        public static Distance OffsetGizmoPickTolerance = Distance.Zero;

        public static Distance RegionPickTolerance = Distance.Zero;

        // Floor view
        public static Distance NavigationViewCameraMarkersPickTolerance = Distance.Zero;
        /// <summary>
        /// Of the floor view tolerances, the roof bevel and region ones are not raised by
        /// SetHandledTolerance.
        /// </summary>
        public static Distance NavigationViewRoofBevelPickTolerance = Distance.Zero;
        public static Distance NavigationViewWallPickTolerance = Distance.Zero;
        public static Distance NavigationViewBlockPickTolerance = Distance.Zero;

        public static Distance NavigationViewAperturePickTolerance = Distance.Zero;
        public static Distance NavigationViewRoomObjectPickTolerance = Distance.Zero;
        public static Distance NavigationViewRegionPickTolerance = Distance.Zero;

        //////////////////////////////////////////////////////////////////////////
        // NAVIGATION
        //////////////////////////////////////////////////////////////////////////

        // Zoom
        public static readonly float  ScaleMultiplier         = 1.2f;

        /// <summary>
        /// Left at zero by field initialization and filled by SetDpi from the static constructor,
        /// so reads see the 96 DPI values until SetDpi is called again.
        /// </summary>
        public static float ScreenPixelsPerInch;
        public static float ScreenPixelsPerCm;
        public static Distance ScreenPixelSize;
        /// <summary>
        /// MinimumScale is lowered from 0.01 to 0.007 by SetHandheld; MaximumScale stays 5.
        /// </summary>
        public static float MinimumScale = 0.01f;
        public static float MaximumScale = 5f;

        public static float NavigationViewAdditionalScale = 1.1f;

        /// <summary>
        /// 300 milliseconds, stored as a float.
        /// </summary>
        public static float ZoomAnimationTimeMs = 300;
        public static Distance DefaultZoom = Distance.FromCM(700);

        // Grid
        public static int BigGridLineEvery = 10;
        /// <summary>
        /// Ten 10 cm steps span 100 cm; with the 4 inch step set by SetImperialSystem, ten steps
        /// span 40 inches.
        /// </summary>
        public static Distance SmallGridLineStep = Distance.FromCM(10);

        //////////////////////////////////////////////////////////////////////////
        // WALLS
        //////////////////////////////////////////////////////////////////////////
        public static Distance DefaultWallHeight = Distance.FromCM(250);

        //////////////////////////////////////////////////////////////////////////
        // NAVIGATION 3D
        //////////////////////////////////////////////////////////////////////////

        // Keyboard
        public static Distance KeyboardSpeedUnitsPerSecond = Distance.FromCM(100);
        /// <summary>
        /// 100 cm and 50 degrees per second.
        /// </summary>
        public static Angle KeyboardRotationUnitsPerSecond = Angle.FromDegrees(50);

        // Mouse
        public static float MouseScrollNavigationSpeed3D = 200;

        public static float MouseNavigationSpeed3D = 0.3f;
        public static float MouseOrbitNavigationSpeed3D = 0.7f;

        // Pinch
        public static float PinchNavigationSpeed3D = 125;

        // Drag
        public static float DragNavigationSpeed3D = 0.1f;
        public static float Drag3FingersNavigationSpeed3D = 5;
        /// <summary>
        /// The three-finger drag factor of 5 is twice the two-finger factor of 2.5.
        /// </summary>
        public static float Drag2FingersNavigationSpeed3D = 2.5f;

        // Camera frustrum
        public static Angle DefaultFieldOfView = Angle.FromDegrees(45);
        /// <summary>
        /// The 45 degree default lies inside the 30 to 130 degree range given by the minimum and
        /// maximum.
        /// </summary>
        public static Angle MinimumFieldOfView = Angle.FromDegrees(30);
        public static Angle MaximumFieldOfView = Angle.FromDegrees(130);
        /// <summary>
        /// A near plane of 1 and a far plane of 20000 give a far-to-near ratio of 20000.
        /// </summary>
        public static float DefaultNearClipPlane = 1;
        public static float DefaultFarClipPlane = 20000;

        // Limits
        public static float MinimumOrbitDistance = 5;

        //////////////////////////////////////////////////////////////////////////
        // 3D MANIPULATOR
        //////////////////////////////////////////////////////////////////////////
        public static Float4 ThreeDManipulatorXArrowColor = new Float4(1, 0, 0, 1);
        /// <summary>
        /// X, Y and Z use (1,0,0), (0,1,0) and (0,0,1) with the fourth component 1; the highlighted
        /// arrow uses (1,1,0,1).
        /// </summary>
        public static Float4 ThreeDManipulatorYArrowColor = new Float4(0, 1, 0, 1);
        public static Float4 ThreeDManipulatorZArrowColor = new Float4(0, 0, 1, 1);

        public static Float4 ThreeDManipulatorHighlightedArrowColor = new Float4(1, 1, 0, 1);

        //////////////////////////////////////////////////////////////////////////
        // INDICATORS
        //////////////////////////////////////////////////////////////////////////
        public static Distance ProximityIndicatorDistance = Distance.FromCM(10);
        /// <summary>
        /// Both epsilons are plain floats of 0.001, unlike ProximityIndicatorDistance, which is a
        /// Distance of 10 cm.
        /// </summary>
        public static float OverlapIndicatorEpsilon = 0.001f;
        public static float AdjointIndicatorEpsilon = 0.001f;

        //////////////////////////////////////////////////////////////////////////
        // OTHER
        //////////////////////////////////////////////////////////////////////////
        public static bool IsHandHeldDevice = false;
        public static string Language = "English";
        public static string GridSnappingName = "Grid snapping";

        public static readonly string ToolTipPermanentStorageSectionName = "HELP_TOOLTIPS";
        public static readonly string SettingsPermanentStorageSectionName = "SETTINGS";

        public static string DefaultEnvironmentIdentificationName = "Default";

        /// <summary>
        /// Starts at Metric, which matches the metric initial defaults, so metric needs no setter
        /// call at startup.
        /// </summary>
        public static Units OutputUnits = Units.Metric;

        /// <summary>
        /// The column enum types are nested in PartList and are written unqualified thanks to the
        /// using static directive at the top. Each list is a bitwise OR of column values and is
        /// writable, so it can be replaced at run time.
        /// </summary>
        public static RoomObjectsPartListColumns RoomObjectsPartListAvailableColumns =
            RoomObjectsPartListColumns.Name
            | RoomObjectsPartListColumns.BrandName
            | RoomObjectsPartListColumns.Manufacturer
            | RoomObjectsPartListColumns.Description
            | RoomObjectsPartListColumns.OrderNumber
            | RoomObjectsPartListColumns.Size
            | RoomObjectsPartListColumns.Quantity
            | RoomObjectsPartListColumns.Price;

        public static TilesPartListColumns TilesPartListAvailableColumns =
            TilesPartListColumns.Brand
            | TilesPartListColumns.Series
            | TilesPartListColumns.Type
            | TilesPartListColumns.OrderNumber
            | TilesPartListColumns.Size
            | TilesPartListColumns.NumberOfTiles
            | TilesPartListColumns.Amount
            | TilesPartListColumns.Unit
            | TilesPartListColumns.Price;

        //////////////////////////////////////////////////////////////////////////
        // RESOURCE CACHING
        //////////////////////////////////////////////////////////////////////////
        public const int TextureIdentifierResourceLimit        = 100;
        /// <summary>
        /// Public const values are compiled into the code that reads them, so changing one needs
        /// that code recompiled.
        /// </summary>
        public const int PreviewIdentifierResourceLimit        = 200;
        public const int GeometryIdentifierResourceLimit       = 30;
        public const int DefaultAreaFlatness                   = 5;
        public const int Default3DAreaFlatness                 = 1;

        /// <summary>
        /// An explicit static constructor runs after all field initializers and before any static
        /// member is first used, so SetDpi(96) has set pixel sizes and scaled text sizes before
        /// they can be read.
        /// </summary>
        static Settings()
        {
            SetDpi(96);
        }

        /// <summary>
        /// Switches OutputUnits and five unit-dependent defaults to inch values. These are rounded
        /// figures, not exact conversions: 96 inches is 243.84 cm against the metric 250 cm, and 6
        /// inches is 15.24 cm against 15 cm. Other Distance fields keep their metric values.
        /// </summary>
        public static void SetImperialSystem()
        {
            OutputUnits = Units.Imperial;
            SmallGridLineStep = Distance.FromInches(4);
            DefaultWallHeight = Distance.FromInches(96);
            DefaultWallThickness = Distance.FromInches(6);
            DefaultBlockSize = Distance3.FromInches(40, 8, 28);
            DefaultDividerSize = Distance3.FromInches(8, 40, 79);
        }

        /// <summary>
        /// Reassigns exactly the values given by the field initializers, so calling it after
        /// SetImperialSystem returns these five defaults and OutputUnits to their starting state.
        /// </summary>
        public static void SetMetricSystem()
        {
            OutputUnits = Units.Metric;
            SmallGridLineStep = Distance.FromCM(10);
            DefaultWallHeight = Distance.FromCM(250);
            DefaultWallThickness = Distance.FromCM(15);
            DefaultBlockSize = Distance3.FromCM(100, 20, 120);
            DefaultDividerSize = Distance3.FromCM(20, 100, 200);
        }

        /// <summary>
        /// At 96 dpi, 96 / 2.54 ≈ 37.8 pixels per cm, one pixel is 1 cm / 37.8 ≈ 0.0265 cm, and the
        /// multiplier 1 keeps each text size at 15. At 144 dpi the multiplier is 1.5, and each text
        /// size becomes 22 because the int cast truncates 22.5.
        /// </summary>
        public static void SetDpi(float dpi)
        {
            ScreenPixelsPerInch = dpi;
            ScreenPixelsPerCm = ScreenPixelsPerInch / 2.54f;

            // Dividing one centimetre by pixels per centimetre gives the length of a single pixel
            // as a Distance.
            ScreenPixelSize = Distance.FromCM(1) / ScreenPixelsPerCm;

            // 96 is the reference DPI at which the private base text sizes apply unchanged.
            const float dpiBaselineMultiplier = 96f;
            var dpiMultiplier = dpi / dpiBaselineMultiplier;
            // Scaling starts from the private base value rather than the current public one, so
            // repeated SetDpi calls do not compound.
            DimensionsTextSize = (int) (_dimensionsTextSize * dpiMultiplier);
            AreaDimensionTextSize = (int) (_areaDimensionTextSize * dpiMultiplier);
            CoordinateSpaceAxisTextSize = (int) (_coordinateSpaceAxisTextSize * dpiMultiplier);
        }

        /// <summary>
        /// Assigns only fixed values, so calling it twice gives the same state, and no method here
        /// reverts it. It leaves DPI, pixel sizes and text sizes unchanged.
        /// </summary>
        public static void SetHandheld()
        {
            MinimumScale = 0.007f;
            GizmoSideLength = Distance.FromMM(8);
            WallKnotSideSize = Distance.FromMM(3);
            RotationGizmoOffset = Distance.FromMM(20);
            WallKnotAttachEpsilon = Distance.FromMM(50);
            RulerMarkerSideLength = Distance.FromMM(8);
            // Raised from 1.5 to 2.5, with the offset gizmo radius raised from 2 mm to 3.5 mm.
            RegionOffsetPenWidth = 2.5f;
            RegionOffsetGizmoRadius = Distance.FromMM(3.5f);
            WallKnotGizmoFillColor = Colors.WithAlpha(Colors.Blue, 0.5f);
            WallKnotGizmoStrokeThickness = 2;
            AdditionalDimensionHitboxScale = 1.5f;
            IsHandHeldDevice = true;
            // Replaces all four components, going from (80, 80, 800, 1) to (150, 150, 1500, 3).
            ManipulatorArrowSize = new Float4(150, 150, 1500, 3);
            SetHandledTolerance();
        }

        /// <summary>
        /// Raises the attach and pick tolerances for handheld mode. The size and rotate gizmo
        /// tolerances are assigned zero, the same as their initial values.
        /// </summary>
        private static void SetHandledTolerance()
        {
            // Attachment
            SocketAttachEpsilon = Distance.FromMM(20);

            // Walls and apertures get 5 mm, wall knots and blocks 2 mm, and SaniPickTolerance 3
            // mm.
            WallPickTolerance = Distance.FromMM(5);
            WallKnotPickTolerance = Distance.FromMM(2);
            BlockPickTolerance = Distance.FromMM(2);
            AperturePickTolerance = Distance.FromMM(5);
            SaniPickTolerance = Distance.FromMM(3);

            SizeGizmoPickTolerance = Distance.Zero;
            RotateGizmoPickTolerance = Distance.Zero;

            // Floor view
            NavigationViewCameraMarkersPickTolerance = Distance.FromMM(2);
            // Floor view values: camera markers 2 mm; walls, blocks and room objects 3 mm;
            // apertures 5 mm.
            NavigationViewWallPickTolerance = Distance.FromMM(3);
            NavigationViewBlockPickTolerance =Distance.FromMM(3);

            NavigationViewAperturePickTolerance = Distance.FromMM(5);
            NavigationViewRoomObjectPickTolerance = Distance.FromMM(3);
        }
    }
}
