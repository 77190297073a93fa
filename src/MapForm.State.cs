using System.Collections;
using System.Data.SQLite;
using System.Drawing;
using System.Globalization;
using TatukGIS.NDK;

/// <summary>
/// MapForm's settings, flags and layers.
/// </summary>
public sealed partial class MapForm
{
    /// <summary>
    /// These unit labels are resolved once, when the nested class is first used, and stay fixed
    /// after that.
    /// </summary>
    private static class RadianApplication
    {
        public static class Distance
        {
            public static readonly string Nauticalmile = CallerCheck.az(968690557);
            public static readonly string Kilometers = CallerCheck.az(968690433);
        }
    }

    /// <summary>
    /// CurrentCulture is captured once, when MapForm's static fields are initialised. A later
    /// change to the thread's culture does not reach this field.
    /// </summary>
    private static readonly CultureInfo InvariantCulture = CultureInfo.InvariantCulture;
    private static readonly CultureInfo CurrentCulture = CultureInfo.CurrentCulture;

    /// <summary>
    /// The unit suffixes start with a space so they can follow a number directly. For example, 3.2
    /// followed by Kilometres gives "3.2 km".
    /// </summary>
    private const string Kilometres = " km";
    private const string Nautics = " nm";
    private const string NA = "NA";
    private const string Brg = "BRG ";
    private const string Now = "Now";
    /// <summary>
    /// H and Min go around numbers, so 1, H, 20 and Min together give "1 h 20 min".
    /// </summary>
    private const string H = " h ";
    private const string Min = " min";
    private const string MoreDest = "Next ";

    // Keypad codes and texts of CycleKeypadText.
    private const string A09 = "A09", A33 = "A33", A34 = "A34", A45 = "A45", A56 = "A56", A78 = "A78";
    private const string B11 = "B11", B45 = "B45", B57 = "B57", B79 = "B79";
    private const string C09 = "C09", C33 = "C33", C34 = "C34", C45 = "C45", C56 = "C56", C78 = "C78";
    private const string D11 = "D11", D45 = "D45", D57 = "D57", D79 = "D79";
    private const string F11 = "F11", F45 = "F45", F57 = "F57", F79 = "F79", M56 = "M56";
    private const string R09 = "R09", R33 = "R33", R34 = "R34", R45 = "R45", R56 = "R56", R78 = "R78";
    private const string Gris = "Gris", Cyan = "Cyan", Magenta = "Magenta", Bleu = "Bleu", Vert = "Vert", Noir = "Noir", Jaune = "Jaune";
    private const string Rouge = "Rouge", Blanc = "Blanc", Orange = "Orange", RougeEF = "RougeEF", BlancEF = "BlancEF", OrangeEF = "OrangeEF";
    private const string MRouge = "MRouge", MBlanc = "MBlanc", MOrange = "MOrange", MGris = "MGris", MNoir = "MNoir", MJaune = "MJaune";
    private const string Imarie = "Imarie", BleuIsa = "BleuIsa", OrangeG = "OrangeG", Arouge = "Arouge", Ablanc = "Ablanc";

    private static readonly string ZoomView = CallerCheck.az(968692356);
    private static readonly string EditView = CallerCheck.az(968692652);
    private static readonly string NewEntryView = CallerCheck.az(968692980);

    /// <summary>
    /// Because they are readonly, IniPath and AppDataFolder can only be set by an initialiser or a
    /// constructor.
    /// </summary>
    private readonly string IniPath;
    private readonly string AppDataFolder;
    private string ExportFolder = string.Empty;
    private SQLiteConnection Database;

    private string DistanceUnit, UserLayerName, LoadedUserLayerName;
    private string LabelFontFamily = "Arial";
    private bool NorthUp, FooterVisible = true, ShowBuildingsLayer, ShowMarkerLayer;
    private int PollIntervalMs = 1000;
    private double ApproachDistance = 1.5, ArrivalDistance = 0.5, WindowZoom = 1;
    /// <summary>
    /// SetLayerActive reads both lists at the same position. An entry added to one must be added to
    /// the other at the same index.
    /// </summary>
    private readonly ArrayList LayerFiles = new ArrayList();
    private readonly ArrayList LayerNames = new ArrayList();

    private Color ForegroundColor = Color.White, BackgroundColor = Color.Black, BorderColor = Color.White, FillColor = Color.SkyBlue;
    private Color MarkerColor = Color.Yellow, AlertForeColor = Color.White, AlertBackColor = Color.Orange, ErrorForeColor = Color.DodgerBlue;
    private Color ErrorBackColor = Color.Navy, CautionForeColor = Color.LimeGreen, CautionBackColor = Color.DarkGreen, ShadowColor = Color.Cyan;
    private Color GridColor = Color.Magenta, OkBackColor = Color.Gold;

    // Sizes as read from the settings; ApplyZoom scales each into its derived size below.
    private int LineWidth = 2, MarkerSize = 6, LabelSize = 1, CautionPaddingX = 2, CautionMarginX = 8;
    private int AlertPaddingX = 8, NormalPaddingX = 8, SelectionSize = 6;
    private int LineOpacity = 8, MarkerOutlineWidth = 8, LabelOffset = 8, CautionRadiusY = 8, AlertRadiusY = 8, NormalRadiusY = 8, SelectionWidth = 8;
    private float PrimaryRadiusX, SecondaryRadiusX, WarningRadiusX, CautionRadiusX, AlertRadiusX, NormalRadiusX, StatusRadiusX;
    private int PrimaryPaddingX, SecondaryBorderWidth, WarningBorderWidth, CautionBorderWidth, CautionPaddingY;
    private int AlertBorderWidth, NormalBorderWidth, PrimaryBorderWidth, StatusBorderWidth;

    private int DisplayMode;
    private bool ShowToolbar, IsRecording, ShowCompass, ShowCoordinates, ShowNorthArrow, ShowHeader;
    private bool IsSimulating, IsAnimating, ShowStatusBar, ShowCoordinates2, ShowSideMargin, ConfigLoaded;
    private bool PositionLocked, LayersOn, PowerOn, MousePressed, RebuildingLayers, IsLabelVisible;
    private bool HasSelection, RouteActive, SendingBearing;
    private readonly bool AutoStart = true;

    // Position from the simulator, the target, and the view.
    private double HomeLatitude, HomeLongitude, HomeHeading, Heading, OffsetX, GroundSpeed;
    private double TargetLatitude, TargetLongitude, LegStartLatitude, LegStartLongitude;
    private double NorthLimit, SouthLimit, EastLimit, WestLimit;
    private double ViewerZoom, VisibleXMin, VisibleXMax, VisibleYMin, VisibleYMax, RecentreStepX, RecentreStepY;
    private double ViewCenterX, ViewCenterY, ViewHeading, StartLatitude, StartLongitude, CenterLatitude, CenterLongitude;

    /// <summary>
    /// These start as empty strings rather than null, so comparisons with string.Empty hold before
    /// anything is assigned.
    /// </summary>
    private string CurrentView = string.Empty, ActiveRoute = string.Empty, ActiveLeg = string.Empty, ActiveMode = string.Empty;
    private string DisplayText = string.Empty, StatusText = string.Empty, LegStartName = string.Empty, TargetName = string.Empty;
    private string RouteText = string.Empty, OpenRoute = string.Empty;
    private int FilterCount, RouteCount, PlaceCount, NearestCount;

    /// <summary>
    /// ConvertToViewerPoint compares the viewer's system with GeographicCoordinateSystem and
    /// otherwise converts with MapCoordinateSystem, so both must be set before a point is
    /// converted.
    /// </summary>
    private TGIS_CSCoordinateSystem MapCoordinateSystem, GeographicCoordinateSystem;
    private TGIS_Extent DefaultExtent;
    private TGIS_LayerVector OverlayLayer, BaseLayer, GridLayer, ContoursLayer, LabelLayer, RouteLayer, ParcelLayer;
    private TGIS_LayerVector BuildingsLayer, MarkerLayer, PointsLayer, BoundaryLayer, GridLayer2, RoadLayer;
    private TGIS_Shape SelectedShape;
}
