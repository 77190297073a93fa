/*
 * Configures and runs the map form. Settings are read from an INI file into form properties, gauge
 * elements are looked up by name, and the map viewer gets its coordinate systems and layers. A
 * timer then starts at the configured poll interval. SetActiveView switches screens: it clears
 * every caption, hides every panel, then shows one panel with its own captions, moving to the UI
 * thread first when needed. A press on the gauge either runs a named button command for
 * CurrentView and saves flags, or drags the window.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Text;

using TatukGIS.NDK;
using TatukGIS.NDK.WinForms;

using PerpetuumSoft.Instrumentation.Model;
using PerpetuumSoft.Instrumentation;
using PerpetuumSoft.Instrumentation.Windows.Forms;

using System.Runtime.InteropServices;


public sealed partial class MapForm : Form
{

    #region Private Methods

    /// <summary>
    /// load Configuration
    /// </summary>
    private void LoadSettings()
    {
        // Every read below follows one pattern. ReadIniValue returns null when a key is absent,
        // and the property then keeps its current value unless a default follows the ?:. A value
        // that is present but malformed makes bool.Parse, int.Parse or double.Parse throw, which
        // stops the rest of the load.
        string general = CallerCheck.az(968690489);
        string style = CallerCheck.az(968690898);
        string options = CallerCheck.az(968691369);
        // titleKey is used twice: as the section that holds the label font, and as the prefix of
        // the numbered keys in the layer list loop further down.
        string titleKey = CallerCheck.az(968689734);
        // noProject is both the fallback for UserLayerName and the value it is compared against
        // later, so a missing user layer key leaves NorthUp as it was read.
        string noProject = CallerCheck.az(968691580);
        string value;

        value = ReadIniValue(general, CallerCheck.az(968691697), IniPath);
        if (value != null)
        {
            // bool.Parse accepts only "True" or "False", ignoring case and surrounding white
            // space; any other text throws FormatException.
            NorthUp = bool.Parse(value);
        }

        value = ReadIniValue(general, CallerCheck.az(968691612), IniPath);
        if (value != null)
        {
            // A present flag chooses between two unit strings. An absent key falls back to the
            // same unit as true, so only an explicit false selects the other one.
            if (bool.Parse(value))
            {
                DistanceUnit = CallerCheck.az(968690557);
            }
            else
            {
                DistanceUnit = CallerCheck.az(968690433);
            }
        }
        else
        {
            DistanceUnit = CallerCheck.az(968690557);
        }

        value = ReadIniValue(CallerCheck.az(968691651), CallerCheck.az(968691665), IniPath);
        // Unlike the colors below, the footer flag has a default: a missing key means visible.
        // OnFormLoad applies it to FooterGroup as soon as this method returns.
        FooterVisible = value != null ? bool.Parse(value) : true;

        #region Colors and sizes
        // Colors are stored as one signed 32-bit ARGB integer, the form Color.ToArgb produces. For
        // example, -16777216 is 0xFF000000: alpha 255 with red, green and blue all 0, which is
        // opaque black. A missing key leaves the color unchanged.
        value = ReadIniValue(general, CallerCheck.az(968691917), IniPath);
        if (value != null) ForegroundColor = Color.FromArgb(int.Parse(value));

        value = ReadIniValue(general, CallerCheck.az(968691941), IniPath);
        if (value != null) BackgroundColor = Color.FromArgb(int.Parse(value));

        value = ReadIniValue(style, CallerCheck.az(968690913), IniPath);
        // Sizes, widths, paddings, radii and opacity are read with int.Parse and no range check,
        // so whatever number is stored is used as is.
        if (value != null) LineWidth = int.Parse(value);

        value = ReadIniValue(style, CallerCheck.az(968690938), IniPath);
        if (value != null) LineOpacity = int.Parse(value);

        value = ReadIniValue(style, CallerCheck.az(968690869), IniPath);
        if (value != null) BorderColor = Color.FromArgb(int.Parse(value));

        value = ReadIniValue(style, CallerCheck.az(968690844), IniPath);
        if (value != null) FillColor = Color.FromArgb(int.Parse(value));

        value = ReadIniValue(style, CallerCheck.az(968690766), IniPath);
        if (value != null) MarkerSize = int.Parse(value);

        value = ReadIniValue(style, CallerCheck.az(968690784), IniPath);
        if (value != null) MarkerOutlineWidth = int.Parse(value);

        value = ReadIniValue(style, CallerCheck.az(968690810), IniPath);
        if (value != null) MarkerColor = Color.FromArgb(int.Parse(value));

        value = ReadIniValue(style, CallerCheck.az(968690707), IniPath);
        if (value != null) LabelSize = int.Parse(value);

        value = ReadIniValue(style, CallerCheck.az(968690743), IniPath);
        if (value != null) LabelOffset = int.Parse(value);

        value = ReadIniValue(style, CallerCheck.az(968691168), IniPath);
        if (value != null) AlertForeColor = Color.FromArgb(int.Parse(value));

        value = ReadIniValue(style, CallerCheck.az(968691144), IniPath);
        if (value != null) AlertBackColor = Color.FromArgb(int.Parse(value));

        value = ReadIniValue(style, CallerCheck.az(968691076), IniPath);
        if (value != null) CautionPaddingX = int.Parse(value);

        value = ReadIniValue(style, CallerCheck.az(968691090), IniPath);
        if (value != null) ErrorForeColor = Color.FromArgb(int.Parse(value));

        value = ReadIniValue(style, CallerCheck.az(968691124), IniPath);
        if (value != null) CautionForeColor = Color.FromArgb(int.Parse(value));

        value = ReadIniValue(style, CallerCheck.az(968691023), IniPath);
        if (value != null) AlertPaddingX = int.Parse(value);

        value = ReadIniValue(style, CallerCheck.az(968691033), IniPath);
        if (value != null) AlertRadiusY = int.Parse(value);

        value = ReadIniValue(style, CallerCheck.az(968691436), IniPath);
        if (value != null) ShadowColor = Color.FromArgb(int.Parse(value));

        value = ReadIniValue(style, CallerCheck.az(968691051), IniPath);
        if (value != null) SelectionSize = int.Parse(value);

        value = ReadIniValue(style, CallerCheck.az(968690949), IniPath);
        if (value != null) SelectionWidth = int.Parse(value);

        value = ReadIniValue(style, CallerCheck.az(968691453), IniPath);
        if (value != null) ErrorBackColor = Color.FromArgb(int.Parse(value));

        value = ReadIniValue(style, CallerCheck.az(968691342), IniPath);
        if (value != null) CautionBackColor = Color.FromArgb(int.Parse(value));

        value = ReadIniValue(style, CallerCheck.az(968690967), IniPath);
        if (value != null) CautionMarginX = int.Parse(value);

        value = ReadIniValue(style, CallerCheck.az(968690977), IniPath);
        if (value != null) CautionRadiusY = int.Parse(value);

        value = ReadIniValue(style, CallerCheck.az(968691423), IniPath);
        if (value != null) GridColor = Color.FromArgb(int.Parse(value));

        value = ReadIniValue(style, CallerCheck.az(968690995), IniPath);
        if (value != null) NormalRadiusY = int.Parse(value);

        value = ReadIniValue(style, CallerCheck.az(968691405), IniPath);
        if (value != null) NormalPaddingX = int.Parse(value);

        value = ReadIniValue(style, CallerCheck.az(968691352), IniPath);
        if (value != null) OkBackColor = Color.FromArgb(int.Parse(value));
        #endregion

        // The label font family is taken as raw text, so any value present in the file replaces
        // the current family without any check that such a font exists.
        value = ReadIniValue(titleKey, CallerCheck.az(968691685), IniPath);
        if (value != null) LabelFontFamily = value;

        value = ReadIniValue(options, CallerCheck.az(968691208), IniPath);
        ShowBuildingsLayer = value != null ? bool.Parse(value) : false;

        value = ReadIniValue(options, CallerCheck.az(968691327), IniPath);
        ShowMarkerLayer = value != null ? bool.Parse(value) : false;

        value = ReadIniValue(general, CallerCheck.az(968690883), IniPath);
        // The poll interval defaults to 1000 ms. OnFormLoad later assigns it to
        // RefreshTimer.Interval, and a Windows Forms timer throws ArgumentOutOfRangeException for
        // an interval below 1.
        PollIntervalMs = value != null ? int.Parse(value) : 1000;

        value = ReadIniValue(options, CallerCheck.az(968691226), IniPath);
        // The approach and arrival distances default to 1.5 and 0.5. double.Parse reads with the
        // current culture's decimal separator, so a stored "1.5" parses as one and a half only
        // where that separator is a dot.
        ApproachDistance = value != null ? double.Parse(value) : 1.5;

        value = ReadIniValue(options, CallerCheck.az(968691251), IniPath);
        ArrivalDistance = value != null ? double.Parse(value) : 0.5;

        value = ReadIniValue(style, CallerCheck.az(968691616), IniPath);
        // When the key is missing, UserLayerName takes the no-project value, which the test below
        // treats as having no user layer.
        UserLayerName = value != null ? value : noProject;

        // Any user layer name other than the "no project" value forces NorthUp to true and
        // writes that back to the INI file. The flag read earlier in this method can therefore be
        // overridden here.
        if (UserLayerName != noProject)
        {
            NorthUp = true;
            // bool.ToString writes "True", the same text bool.Parse reads back on the next load,
            // so the forced flag survives a restart.
            WriteIniValue(general, CallerCheck.az(968691697), NorthUp.ToString(), IniPath);
        }

        // Layer files come from numbered keys: titleKey followed by 0, 1, 2 and so on, until the
        // first key that is absent. An empty value keeps the loop going but adds nothing. For
        // example, keys 0 = a, 1 = empty and 2 = b with no key 3 give [a, b]. If key 1 were absent
        // altogether, the loop would stop after a.
        string layerSection = CallerCheck.az(968691644);
        int index = 0;
        string layerFile = string.Empty;
        // Clearing first means a repeated call replaces the list instead of appending duplicates
        // to it.
        LayerFiles.Clear();
        while ((layerFile = ReadIniValue(layerSection, titleKey + index.ToString(), IniPath)) != null)
        {
            if (layerFile != string.Empty)
            {
                LayerFiles.Add(layerFile);
            }
            index++;
        }

        // These option flags follow the same pattern with differing defaults. Simulation and
        // animation default to off; the status bar, the second coordinates display, the side
        // margin and ConfigLoaded default to on.
        value = ReadIniValue(options, CallerCheck.az(968695578), IniPath);
        IsSimulating = value != null ? bool.Parse(value) : false;

        value = ReadIniValue(options, CallerCheck.az(968695601), IniPath);
        IsAnimating = value != null ? bool.Parse(value) : false;

        value = ReadIniValue(options, CallerCheck.az(968695646), IniPath);
        ShowStatusBar = value != null ? bool.Parse(value) : true;

        value = ReadIniValue(options, CallerCheck.az(968695657), IniPath);
        ShowCoordinates2 = value != null ? bool.Parse(value) : true;

        value = ReadIniValue(options, CallerCheck.az(968695672), IniPath);
        ShowSideMargin = value != null ? bool.Parse(value) : true;

        value = ReadIniValue(options, CallerCheck.az(968695563), IniPath);
        ConfigLoaded = value != null ? bool.Parse(value) : true;
    }

    private void OnFormLoad(object sender, EventArgs e)
    {
        // Each gauge element is fetched by its name in the instrument model. Besides a missing
        // name, an "as" cast also yields null when an element exists under that name but has
        // another type.
        Instrument instrument = InstrumentWidget.Instrument;
        HeaderGroup = instrument.GetObject(CallerCheck.az(968691964)) as PerpetuumSoft.Instrumentation.Model.Group;
        DetailGroup = instrument.GetObject(CallerCheck.az(968691851)) as PerpetuumSoft.Instrumentation.Model.Group;
        FooterGroup = instrument.GetObject(CallerCheck.az(968691878)) as PerpetuumSoft.Instrumentation.Model.Group;
        CoordinatesLabel = instrument.GetObject(CallerCheck.az(968691889)) as PerpetuumSoft.Instrumentation.Model.Label;
        ScaleLabel = instrument.GetObject(CallerCheck.az(968691780)) as PerpetuumSoft.Instrumentation.Model.Label;
        NoteLabel = instrument.GetObject(CallerCheck.az(968691787)) as PerpetuumSoft.Instrumentation.Model.Label;
        HeadingLabel = instrument.GetObject(CallerCheck.az(968691806)) as PerpetuumSoft.Instrumentation.Model.Label;
        PitchLabel = instrument.GetObject(CallerCheck.az(968691821)) as PerpetuumSoft.Instrumentation.Model.Label;
        AltitudeLabel = instrument.GetObject(CallerCheck.az(968691824)) as PerpetuumSoft.Instrumentation.Model.Label;
        ContextLabel = instrument.GetObject(CallerCheck.az(968691719)) as PerpetuumSoft.Instrumentation.Model.Label;
        HeadingLabel2 = instrument.GetObject(CallerCheck.az(968691722)) as PerpetuumSoft.Instrumentation.Model.Label;
        DistanceLabel = instrument.GetObject(CallerCheck.az(968691737)) as PerpetuumSoft.Instrumentation.Model.Label;
        BearingLabel = instrument.GetObject(CallerCheck.az(968691756)) as PerpetuumSoft.Instrumentation.Model.Label;
        DescriptionLabel = instrument.GetObject(CallerCheck.az(968691762)) as PerpetuumSoft.Instrumentation.Model.Label;
        CaptionLabel = instrument.GetObject(CallerCheck.az(968692160)) as PerpetuumSoft.Instrumentation.Model.Label;
        ActionLabel = instrument.GetObject(CallerCheck.az(968692182)) as PerpetuumSoft.Instrumentation.Model.Label;
        ExtraLabelOne = instrument.GetObject(CallerCheck.az(968692196)) as PerpetuumSoft.Instrumentation.Model.Label;
        ExtraLabelTwo = instrument.GetObject(CallerCheck.az(968692202)) as PerpetuumSoft.Instrumentation.Model.Label;
        ModeLabel = instrument.GetObject(CallerCheck.az(968692216)) as PerpetuumSoft.Instrumentation.Model.Label;
        MessageLabel = instrument.GetObject(CallerCheck.az(968692110)) as PerpetuumSoft.Instrumentation.Model.Label;
        CurrentLabel = instrument.GetObject(CallerCheck.az(968692124)) as PerpetuumSoft.Instrumentation.Model.Label;
        LevelLabel = instrument.GetObject(CallerCheck.az(968692130)) as PerpetuumSoft.Instrumentation.Model.Label;
        FooterLabel = instrument.GetObject(CallerCheck.az(968692144)) as PerpetuumSoft.Instrumentation.Model.Label;

        // Settings must load after the gauge objects are looked up and before FooterGroup.Visible
        // reads FooterVisible. GetObject returns null for a name not found, and the "as" casts pass
        // that null on, so a missing element fails here or in SetActiveView.
        LoadSettings();
        FooterGroup.Visible = FooterVisible;
        // RestoreViewState runs after LoadSettings, so any setting it reads has already been
        // loaded from the file.
        RestoreViewState();

        // The viewer draws in EPSG 3785. The geographic system EPSG 4326, WGS 84 latitude and
        // longitude, is held in its own property and is not given to the viewer here. The viewer's
        // system is set before InitializeLayers creates any layer.
        MapCoordinateSystem = TGIS_CSFactory.ByEPSG(3785);
        GeographicCoordinateSystem = TGIS_CSFactory.ByEPSG(4326);
        MapViewer.CS = MapCoordinateSystem;
        MapViewer.BorderStyle = System.Windows.Forms.BorderStyle.None;
        MapViewer.CachedPaint = true;
        MapViewer.IncrementalPaint = false;

        // Layers are created before the view settings and base layer, and ApplyVisibilityState(true) runs
        // only after all three, so the first draw sees the complete layer set.
        InitializeLayers();
        LoadViewSettings();
        CreateBaseLayer();
        ApplyVisibilityState(true);

        RefreshTimer.Tick += new EventHandler(OnRefreshRequested);
        // The interval comes from PollIntervalMs, which LoadSettings filled earlier in this
        // handler, and the Tick handler is attached before the timer is enabled.
        RefreshTimer.Interval = PollIntervalMs;
        RefreshTimer.Enabled = true;
        RefreshTimer.Start();
    }

    /// <summary>
    /// Builds a projected coordinate system from a projection WKT string. The geographic base comes
    /// from EPSG 4030, the units from a WKT lookup, and the parameters from the defaults for the
    /// projection's EPSG code. The new system is given -1 in place of its own EPSG code, with the
    /// WKT text as its name.
    /// </summary>
    private TGIS_CSCoordinateSystem CreateProjectedCoordinateSystem()
    {
        string projectionWkt = CallerCheck.az(968692038);
        TGIS_CSGeographicCoordinateSystem geographic = TGIS_Utils.CSGeographicCoordinateSystemList.ByEPSG(4030);
        TGIS_CSUnits units = TGIS_Utils.CSUnitsList.ByWKT(CallerCheck.az(968692074));
        TGIS_CSProjAbstract projection = TGIS_Utils.CSProjList.ByWKT(projectionWkt);
        return new TGIS_CSProjectedCoordinateSystem(
            -1,
            projectionWkt,
            geographic.EPSG,
            units.EPSG,
            projection.EPSG,
            TGIS_Utils.CSProjectedCoordinateSystemList.DefaultParams(projection.EPSG));
    }

    /// <summary>
    /// Reads the display options from the same options section as LoadSettings. Every key here has
    /// a default, so a missing key resets the property instead of keeping its earlier value.
    /// OnFormLoad calls it after InitializeLayers and before CreateBaseLayer.
    /// </summary>
    private void LoadViewSettings()
    {
        string options = CallerCheck.az(968691369);
        string value;

        value = ReadIniValue(options, CallerCheck.az(968692094), IniPath);
        DisplayMode = value != null ? int.Parse(value) : 1;

        value = ReadIniValue(options, CallerCheck.az(968691302), IniPath);
        ShowToolbar = value != null ? bool.Parse(value) : true;

        value = ReadIniValue(options, CallerCheck.az(968691304), IniPath);
        IsRecording = value != null ? bool.Parse(value) : false;

        value = ReadIniValue(options, CallerCheck.az(968691390), IniPath);
        ShowCompass = value != null ? bool.Parse(value) : true;

        value = ReadIniValue(options, CallerCheck.az(968691274), IniPath);
        ShowCoordinates = value != null ? bool.Parse(value) : true;

        value = ReadIniValue(options, CallerCheck.az(968691264), IniPath);
        ShowNorthArrow = value != null ? bool.Parse(value) : true;

        value = ReadIniValue(options, CallerCheck.az(968691292), IniPath);
        ShowHeader = value != null ? bool.Parse(value) : true;
    }

    /// <summary>
    /// Shows one screen by name. When called from another thread, it calls itself again on the UI
    /// thread through Invoke and returns, so all label and panel changes happen there. An unknown
    /// name leaves every caption empty, every panel and the map viewer hidden, and CurrentView
    /// unchanged.
    /// </summary>
    private void SetActiveView(string view)
    {
        if (this.InvokeRequired)
        {
            // StatusMessageHandler is built from this method, so it matches a void method taking
            // one string. Invoke blocks the calling thread until the UI thread has run the call.
            StatusMessageHandler handler = new StatusMessageHandler(SetActiveView);
            this.Invoke(handler, new object[] { view });
            return;
        }

        // Clearing and hiding come first, so each branch below sets only the captions and the one
        // panel it needs. Any caption a branch does not set stays empty.
        ClearLabels();
        HideAllPanels();

        string mainView = CallerCheck.az(968690489);
        string zoomView = CallerCheck.az(968692356);
        string layerView = CallerCheck.az(968692286);
        string actionView = CallerCheck.az(968692613);
        string editView = CallerCheck.az(968692652);
        string languageView = CallerCheck.az(968692520);
        string newEntryView = CallerCheck.az(968692980);

        if (view == mainView)
        {
            CurrentView = mainView;
            // The main view shows the map viewer itself; every other view shows a panel instead.
            ShowViewer();
            BearingLabel.Text = CallerCheck.az(968691970);
            DistanceLabel.Text = CallerCheck.az(968691986);
            HeadingLabel2.Text = CallerCheck.az(968692007);
            ContextLabel.Text = CallerCheck.az(968692020);
            // The note caption appears when a selection exists, when a route is active, or both.
            if (HasSelection || RouteActive)
            {
                NoteLabel.Text = CallerCheck.az(968692025);
            }

            if (UserLayerName == CallerCheck.az(968691580))
            {
                CoordinatesLabel.Text = string.Empty;
                PitchLabel.Text = NorthUp ? CallerCheck.az(968692428) : CallerCheck.az(968692435);
            }
            else
            {
                CoordinatesLabel.Text = CallerCheck.az(968692454);
                PitchLabel.Text = string.Empty;
                // Items[1] is cast to TGIS_LayerAbstract with no bounds or type check, so this
                // branch needs at least two items in the viewer once a user layer is named.
                // When that layer is inactive, the pitch caption shows north up or track up, as
                // when no user layer is named.
                if (!((TGIS_LayerAbstract)MapViewer.Items[1]).Active)
                {
                    PitchLabel.Text = NorthUp ? CallerCheck.az(968692428) : CallerCheck.az(968692435);
                }
            }

            DescriptionLabel.Text = HasSelection ? CallerCheck.az(968692456) : string.Empty;

            // Each caption below appears only when at least one layer of its group has been
            // created. With none of those layers, it keeps the empty text from ClearLabels.
            if (GridLayer != null || ContoursLayer != null)
            {
                ModeLabel.Text = CallerCheck.az(968691302);
            }
            if (ParcelLayer != null || BuildingsLayer != null || MarkerLayer != null)
            {
                MessageLabel.Text = CallerCheck.az(968691390);
            }
            if (BoundaryLayer != null)
            {
                CurrentLabel.Text = CallerCheck.az(968691274);
            }
            if (PointsLayer != null)
            {
                LevelLabel.Text = CallerCheck.az(968691264);
            }
            if (GridLayer2 != null)
            {
                FooterLabel.Text = CallerCheck.az(968692466);
            }
        }
        else if (view == zoomView)
        {
            CurrentView = zoomView;
            // Each panel view makes its panel visible and brings it to the front so it covers the
            // others. HideAllPanels has already hidden the rest.
            LeftPanel.Visible = true;
            LeftPanel.BringToFront();
            BearingLabel.Text = CallerCheck.az(968691970);
            DistanceLabel.Text = CallerCheck.az(968691986);
            HeadingLabel2.Text = CallerCheck.az(968692007);
            AltitudeLabel.Text = CallerCheck.az(968692361);
            ModeLabel.Text = CallerCheck.az(968692371);
            MessageLabel.Text = CallerCheck.az(968692397);
            CurrentLabel.Text = CallerCheck.az(968692412);
            LevelLabel.Text = CallerCheck.az(968692303);
            FooterLabel.Text = CallerCheck.az(968692318);
            CoordinatesLabel.Text = CallerCheck.az(968692329);
            ScaleLabel.Text = CallerCheck.az(968692351);
            NoteLabel.Text = CallerCheck.az(968692237);
            HeadingLabel.Text = CallerCheck.az(968692243);
            PitchLabel.Text = CallerCheck.az(968692257);
            CaptionLabel.Text = CallerCheck.az(968692456);
            DescriptionLabel.Text = CallerCheck.az(968692276);
            // The zoom options load only after every caption is set, so they are filled while this
            // view is already the current one.
            LoadZoomOptions();
        }
        else if (view == layerView)
        {
            CurrentView = layerView;
            RightPanel.Visible = true;
            RightPanel.BringToFront();
            BearingLabel.Text = CallerCheck.az(968691970);
            DistanceLabel.Text = CallerCheck.az(968691986);
            ContextLabel.Text = CallerCheck.az(968692020);
            AltitudeLabel.Text = CallerCheck.az(968692361);
            // An active route decides which of the mode and message captions carries text; exactly
            // one of the two is set and the other is emptied.
            if (RouteActive)
            {
                ModeLabel.Text = string.Empty;
                MessageLabel.Text = CallerCheck.az(968692681);
            }
            else
            {
                ModeLabel.Text = CallerCheck.az(968692690);
                MessageLabel.Text = string.Empty;
            }
            CaptionLabel.Text = CallerCheck.az(968692711);

            // The action and description captions are cleared only when a route is active and its
            // name equals one specific value. Otherwise both are filled as usual.
            bool activeRouteMatches = RouteActive && ActiveRoute == CallerCheck.az(968689857);
            ActionLabel.Text = activeRouteMatches ? string.Empty : CallerCheck.az(968692713);
            DescriptionLabel.Text = activeRouteMatches ? string.Empty : CallerCheck.az(968692723);
            // The route list loads last, after CurrentView and every caption have been set.
            LoadRouteList();
        }
        else if (view == actionView)
        {
            CurrentView = actionView;
            ActionPanel.Visible = true;
            ActionPanel.BringToFront();
            HeadingLabel2.Text = CallerCheck.az(968692007);
            ActionLabel.Text = CallerCheck.az(968692624);
            CaptionLabel.Text = CallerCheck.az(968692634);
            DescriptionLabel.Text = CallerCheck.az(968692723);
            // The action view lists the places of OpenRoute, after its captions are set.
            LoadRoutePlaces(OpenRoute);
        }
        else if (view == editView)
        {
            // The edit and new-entry views share EditPanel and most captions. They differ in
            // BearingLabel, ActionLabel and the text placed in ModeTextBox.
            CurrentView = editView;
            EditPanel.Visible = true;
            EditPanel.BringToFront();
            DistanceLabel.Text = CallerCheck.az(968691390);
            HeadingLabel2.Text = CallerCheck.az(968691274);
            ContextLabel.Text = CallerCheck.az(968691264);
            AltitudeLabel.Text = CallerCheck.az(968692466);
            ModeLabel.Text = CallerCheck.az(968692371);
            MessageLabel.Text = CallerCheck.az(968692397);
            CurrentLabel.Text = CallerCheck.az(968692412);
            LevelLabel.Text = CallerCheck.az(968692303);
            FooterLabel.Text = CallerCheck.az(968692318);
            CoordinatesLabel.Text = CallerCheck.az(968692329);
            ScaleLabel.Text = CallerCheck.az(968692351);
            NoteLabel.Text = CallerCheck.az(968692237);
            HeadingLabel.Text = CallerCheck.az(968692243);
            PitchLabel.Text = CallerCheck.az(968692257);
            // ActiveMode selects the action caption and the mode box text. For any other mode,
            // ActionLabel stays empty from ClearLabels. ModeTextBox is a separate control that
            // ClearLabels does not touch, so it keeps whatever text it last had.
            if (ActiveMode == CallerCheck.az(968694540))
            {
                ActionLabel.Text = CallerCheck.az(968692624);
                BearingLabel.Text = CallerCheck.az(968692544);
                ModeTextBox.Text = CallerCheck.az(968692565);
            }
            else if (ActiveMode == CallerCheck.az(968692596))
            {
                ActionLabel.Text = CallerCheck.az(968692634);
                ModeTextBox.Text = CallerCheck.az(968692603);
            }
            CaptionLabel.Text = CallerCheck.az(968692456);
            DescriptionLabel.Text = CallerCheck.az(968692276);
            // The export name and note boxes are emptied each time this view opens. ExportPathBox
            // keeps its text and is passed to the filter grid refresh.
            ExportNameBox.Text = string.Empty;
            ExportNoteBox.Text = string.Empty;
            RefreshFilterGrid(ExportPathBox.Text, CallerCheck.az(968692513));
        }
        else if (view == languageView)
        {
            CurrentView = languageView;
            BottomPanel.Visible = true;
            BottomPanel.BringToFront();
            BearingLabel.Text = CallerCheck.az(968691970);
            HeadingLabel2.Text = CallerCheck.az(968692007);
            ContextLabel.Text = CallerCheck.az(968692020);
            AltitudeLabel.Text = CallerCheck.az(968692361);
            MessageLabel.Text = CallerCheck.az(968691390);
            CurrentLabel.Text = CallerCheck.az(968691274);
            LevelLabel.Text = CallerCheck.az(968691264);
            FooterLabel.Text = CallerCheck.az(968692466);
            // The language box text follows the DistanceUnit chosen in LoadSettings. Only the unit
            // string compared here gives the first text; any other unit gives the second.
            if (DistanceUnit == CallerCheck.az(968690557))
            {
                LanguageTextBox.Text = CallerCheck.az(968692542);
            }
            else
            {
                LanguageTextBox.Text = CallerCheck.az(968692947);
            }
            ShowCategory(CallerCheck.az(968691390));
        }
        else if (view == newEntryView)
        {
            CurrentView = newEntryView;
            EditPanel.Visible = true;
            EditPanel.BringToFront();
            BearingLabel.Text = CallerCheck.az(968691970);
            DistanceLabel.Text = CallerCheck.az(968691390);
            HeadingLabel2.Text = CallerCheck.az(968691274);
            ContextLabel.Text = CallerCheck.az(968691264);
            AltitudeLabel.Text = CallerCheck.az(968692466);
            ModeLabel.Text = CallerCheck.az(968692371);
            MessageLabel.Text = CallerCheck.az(968692397);
            CurrentLabel.Text = CallerCheck.az(968692412);
            LevelLabel.Text = CallerCheck.az(968692303);
            FooterLabel.Text = CallerCheck.az(968692318);
            CoordinatesLabel.Text = CallerCheck.az(968692329);
            ScaleLabel.Text = CallerCheck.az(968692351);
            NoteLabel.Text = CallerCheck.az(968692237);
            HeadingLabel.Text = CallerCheck.az(968692243);
            PitchLabel.Text = CallerCheck.az(968692257);
            ActionLabel.Text = CallerCheck.az(968692361);
            CaptionLabel.Text = CallerCheck.az(968692456);
            DescriptionLabel.Text = CallerCheck.az(968692276);
            ExportNameBox.Text = string.Empty;
            ExportNoteBox.Text = string.Empty;
            ModeTextBox.Text = CallerCheck.az(968691970);
            RefreshFilterGrid(ExportPathBox.Text, CallerCheck.az(968692513));
        }
    }

    /// <summary>
    /// Hides the map viewer and all five panels. SetActiveView then shows at most one of them
    /// again.
    /// </summary>
    private void HideAllPanels()
    {
        HideViewer();
        LeftPanel.Visible = false;
        BottomPanel.Visible = false;
        RightPanel.Visible = false;
        ActionPanel.Visible = false;
        EditPanel.Visible = false;
    }

    /// <summary>
    /// Empties the text of all twenty gauge labels fetched in OnFormLoad, so each view starts from
    /// blank captions. The groups and the text boxes, such as ModeTextBox and the export boxes, are
    /// left as they are.
    /// </summary>
    private void ClearLabels()
    {
        CoordinatesLabel.Text = string.Empty;
        ScaleLabel.Text = string.Empty;
        NoteLabel.Text = string.Empty;
        HeadingLabel.Text = string.Empty;
        PitchLabel.Text = string.Empty;
        AltitudeLabel.Text = string.Empty;
        ContextLabel.Text = string.Empty;
        HeadingLabel2.Text = string.Empty;
        DistanceLabel.Text = string.Empty;
        BearingLabel.Text = string.Empty;
        DescriptionLabel.Text = string.Empty;
        CaptionLabel.Text = string.Empty;
        ActionLabel.Text = string.Empty;
        ExtraLabelOne.Text = string.Empty;
        ExtraLabelTwo.Text = string.Empty;
        ModeLabel.Text = string.Empty;
        MessageLabel.Text = string.Empty;
        CurrentLabel.Text = string.Empty;
        LevelLabel.Text = string.Empty;
        FooterLabel.Text = string.Empty;
    }

    /// <summary>
    /// Handles a press on the gauge widget. A press on one of the listed button elements runs a
    /// command. Any other press with the left button drags the window, unless the position is
    /// locked.
    /// </summary>
    private void OnMapMouseDown(object sender, MouseEventArgs e)
    {
        // The map is locked for the whole handler so captions and layers changed by a command
        // repaint once, on the Unlock at the end, which runs even when a command throws.
        MapViewer.Lock();
        try
        {
            // MousePressed is set on every press, whether or not it hits a button, before the hit
            // test runs.
            MousePressed = true;

            // GetElementAt returns null when the press hits no element; that counts as background.
            Element element = InstrumentWidget.GetElementAt(e.X, e.Y);

            // These ids give the names of the button elements. A press counts as a button only
            // when the name of the element it hit matches one of these names.
            int[] buttonIds =
            {
                968692869, 968692893, 968692917, 968692813, 968692837, 968692861,
                968692757, 968692781, 968693189, 968693213, 968693236, 968693135,
                968693158, 968693177, 968693072, 968693099, 968692994, 968693029,
                968693052, 968693463, 968693486, 968693499, 968693399, 968693411,
                968693438, 968693322
            };

            bool isButton = false;
            foreach (int id in buttonIds)
            {
                // string.Compare with no options compares case-sensitively under the current
                // culture. A null name from a background press sorts before any non-null string,
                // so it does not match. The loop stops at the first match.
                if (string.Compare(element?.Name, CallerCheck.az(id)) == 0)
                {
                    isButton = true;
                    break;
                }
            }

            if (!isButton)
            {
                // Right and middle presses on the background do nothing beyond setting
                // MousePressed.
                if (e.Button == MouseButtons.Left)
                {
                    if (PositionLocked)
                    {
                        // With the position locked, only the cursor changes, to the no-entry
                        // shape, and the window stays where it is.
                        Cursor.Current = Cursors.No;
                    }
                    else
                    {
                        Cursor.Current = Cursors.Hand;
                        // drag the window by its caption
                        ReleaseCapture();
                        // ReleaseCapture frees the mouse capture taken on the press. Sending
                        // WM_NCLBUTTONDOWN (0xA1) with the HTCAPTION hit code (2) then makes
                        // Windows treat the press as one on the title bar and start its own
                        // window-move loop.
                        SendMessage(this.Handle, 0xA1, 0x2, 0);
                    }
                }
            }
            else
            {
                // CurrentView holds the view last set by SetActiveView, so the command is read in the
                // context of the panel now shown. SaveFlags runs after every button command, whether
                // or not the command changed anything.
                HandleCommand(CurrentView, element.Name, string.Empty);
                this.SaveFlags();
            }
        }
        finally
        {
            MapViewer.Unlock();
        }
    }
    #endregion
}
