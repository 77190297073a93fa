using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using PerpetuumSoft.Framework.Drawing;
using PerpetuumSoft.Instrumentation;
using PerpetuumSoft.Instrumentation.Windows.Forms;
using TatukGIS.NDK.WinForms;
using Group = PerpetuumSoft.Instrumentation.Model.Group;
using GaugeButton = PerpetuumSoft.Instrumentation.Model.ButtonElement;
using GaugeLabel = PerpetuumSoft.Instrumentation.Model.Label;

/// <summary>
/// MapForm's controls: the gauge face around the map, the page panels and the context menu.
/// </summary>
public sealed partial class MapForm
{
    private IContainer Components;
    private IndicatorWidget InstrumentWidget;
    private TGIS_ViewerWnd MapViewer;
    private Timer RefreshTimer;
    private new ContextMenuStrip ContextMenu;
    private ToolStripMenuItem LockMenuItem;
    private MapState LeftPanel, BottomPanel, RightPanel, ActionPanel, EditPanel, SettingsPanel, ExportPanel;
    private TextBox LatitudeBox, AltitudeBox, LongitudeBox, ExportFormatBox, ReportAuthorBox, NotesBox, LogBox;
    private TextBox LanguageTextBox, ReportFooterBox, ReportHeaderBox, ExportNameBox, ExportPathBox, FilterToBox, FilterFromBox;
    private TextBox ExportNoteBox, ModeTextBox, SettingsMaxBox, SettingsMinBox, SettingsUnitBox, SettingsValueBox, SettingsNameBox, ReportTitleBox;
    private DataGridView SensorGrid, RouteGrid, WaypointGrid, SettingsGrid, HistoryGrid, FilterGrid;
    private BindingSource SensorBinding;
    private DataTable SensorTable;
    private Group HeaderGroup, DetailGroup, FooterGroup;
    private GaugeLabel CoordinatesLabel, ScaleLabel, NoteLabel, HeadingLabel, PitchLabel, AltitudeLabel, ContextLabel, HeadingLabel2;
    private GaugeLabel DistanceLabel, BearingLabel, DescriptionLabel, CaptionLabel, ActionLabel, ExtraLabelOne, ExtraLabelTwo;
    private GaugeLabel ModeLabel, MessageLabel, CurrentLabel, LevelLabel, FooterLabel;

    public MapForm()
    {
        string applicationData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        // The same INI file as OptionsForm.ConfigPath, built the same way.
        string[] args = Environment.GetCommandLineArgs();
        if (args.Length > 5)
        {
            IniPath = applicationData + CallerCheck.az(968689873) + args[2] + CallerCheck.az(968689912) + (args.Length > 9 ? args[9] : CallerCheck.az(968689857)) + CallerCheck.az(968689806);
        }
        else
        {
            IniPath = applicationData + CallerCheck.az(968689811);
        }
        AppDataFolder = Path.Combine(applicationData, "MFDGPS", "Routes.db3");
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        Components = new Container();
        InstrumentWidget = new IndicatorWidget();
        MapViewer = new TGIS_ViewerWnd();
        RefreshTimer = new Timer(Components);
        SensorBinding = new BindingSource(Components);
        SensorTable = new DataTable();
        SuspendLayout();

        // The face: captions inside the bezel next to their buttons, five on each side of the map.
        Instrument instrument = new Instrument();
        instrument.Add(new GaugeButton { Name = string.Empty, Bounds = new Rectangle(0, 0, 494, 494), BorderColor = Color.FromArgb(40, 40, 40) });
        HeaderGroup = new Group { Name = CallerCheck.az(968691964) };
        DetailGroup = new Group { Name = CallerCheck.az(968691851), Visible = false };
        FooterGroup = new Group { Name = CallerCheck.az(968691878) };
        DetailGroup.Add(new GaugeButton { Name = string.Empty, Bounds = new Rectangle(90, 90, 311, 311) });
        int[] top = { 968692869, 968692893, 968692917, 968692813, 968692837 };
        int[] topLabels = { 968691889, 968691780, 968691787, 968691806, 968691821 };
        int[] right = { 968692861, 968692757, 968692781, 968693189, 968693213 };
        int[] rightLabels = { 968691824, 968691756, 968691737, 968691722, 968691719 };
        int[] bottom = { 968693236, 968693135, 968693158, 968693177, 968693072 };
        int[] bottomLabels = { 968691762, 968692160, 968692182, 968692196, 968692202 };
        int[] left = { 968693099, 968692994, 968693029, 968693052, 968693463 };
        int[] leftLabels = { 968692216, 968692110, 968692124, 968692130, 968692144 };
        for (int i = 0; i < 5; i++)
        {
            int x = 96 + 62 * i;
            instrument.Add(new GaugeButton { Name = CallerCheck.az(top[i]), Bounds = new Rectangle(x, 8, 50, 30) });
            HeaderGroup.Add(NewCaption(topLabels[i], new Rectangle(x - 6, 42, 62, 20), StringAlignment.Center));
            instrument.Add(new GaugeButton { Name = CallerCheck.az(right[i]), Bounds = new Rectangle(456, x, 30, 50) });
            instrument.Add(NewCaption(rightLabels[i], new Rectangle(402, x + 15, 52, 20), StringAlignment.Far));
            instrument.Add(new GaugeButton { Name = CallerCheck.az(bottom[i]), Bounds = new Rectangle(x, 456, 50, 30) });
            FooterGroup.Add(NewCaption(bottomLabels[i], new Rectangle(x - 6, 432, 62, 20), StringAlignment.Center));
            instrument.Add(new GaugeButton { Name = CallerCheck.az(left[i]), Bounds = new Rectangle(8, x, 30, 50) });
            instrument.Add(NewCaption(leftLabels[i], new Rectangle(40, x + 15, 50, 20), StringAlignment.Near));
        }
        // Zoom in and out, the list keys (up, down, backspace, append) and the four knobs in the corners.
        int[] corners = { 968693486, 50, 10, 968693499, 10, 50, 968693438, 412, 10, 968693322, 452, 50, 968693411, 10, 412, 968693399, 412, 452 };
        for (int i = 0; i < corners.Length; i += 3)
        {
            instrument.Add(new GaugeButton { Name = CallerCheck.az(corners[i]), Bounds = new Rectangle(corners[i + 1], corners[i + 2], 32, 32) });
        }
        int[] knobs = { 968695417, 10, 10, 968695312, 456, 10, 968695339, 10, 456, 968695757, 456, 456 };
        for (int i = 0; i < knobs.Length; i += 3)
        {
            instrument.Add(new GaugeButton { Name = CallerCheck.az(knobs[i]), Bounds = new Rectangle(knobs[i + 1], knobs[i + 2], 28, 28), BorderColor = Color.Gray });
        }
        instrument.Add(HeaderGroup);
        instrument.Add(FooterGroup);
        instrument.Add(DetailGroup);
        InstrumentWidget.Instrument = instrument;
        InstrumentWidget.Dock = DockStyle.Fill;
        InstrumentWidget.MouseDown += OnMapMouseDown;
        InstrumentWidget.MouseWheel += OnMapMouseWheel;
        InstrumentWidget.MouseMove += UpdateCursorForElement;
        InstrumentWidget.MouseUp += HandleViewerMouseUp;
        MapViewer.MouseUp += HandleViewerMouseUp;

        // The page panels and what ApplyZoom places in them.
        LeftPanel = NewPanel();
        LatitudeBox = NewBox(LeftPanel);
        AltitudeBox = NewBox(LeftPanel);
        LongitudeBox = NewBox(LeftPanel);
        LongitudeBox.Visible = false;
        ExportFormatBox = NewBox(LeftPanel);
        ReportAuthorBox = NewBox(LeftPanel);
        SensorGrid = NewGrid(LeftPanel, false);
        SensorGrid.DataSource = SensorBinding;
        SensorBinding.DataSource = SensorTable;
        SensorGrid.SelectionChanged += HandleResultRowSelected;
        NotesBox = NewBox(LeftPanel);
        NotesBox.Multiline = true;
        LogBox = NewBox(LeftPanel);
        LogBox.Multiline = true;
        BottomPanel = NewPanel();
        LanguageTextBox = NewBox(BottomPanel);
        RouteGrid = NewGrid(BottomPanel, false, "ID", "NO", "DIST", null, null);
        WaypointGrid = NewGrid(BottomPanel, false, "ID", "NO", "FREQ", "DIST", null, null);
        RightPanel = NewPanel();
        ReportFooterBox = NewBox(RightPanel);
        SettingsGrid = NewGrid(RightPanel, false, "ROUTE", "ICON", "NOTE");
        ActionPanel = NewPanel();
        ReportHeaderBox = NewBox(ActionPanel);
        HistoryGrid = NewGrid(ActionPanel, true, "WPT", "#", "BRG", "DIST", "TOTAL", null, null, null);
        EditPanel = NewPanel();
        ExportNameBox = NewBox(EditPanel);
        ExportPathBox = NewBox(EditPanel);
        FilterToBox = NewBox(EditPanel);
        FilterFromBox = NewBox(EditPanel);
        FilterFromBox.Visible = false;
        ExportNoteBox = NewBox(EditPanel);
        ModeTextBox = NewBox(EditPanel);
        FilterGrid = NewGrid(EditPanel, true, "ID", "NAME", null, null);
        SettingsPanel = NewPanel();
        SettingsMaxBox = NewBox(SettingsPanel);
        SettingsMinBox = NewBox(SettingsPanel);
        SettingsUnitBox = NewBox(SettingsPanel);
        SettingsValueBox = NewBox(SettingsPanel);
        SettingsNameBox = NewBox(SettingsPanel);
        ExportPanel = NewPanel();
        ReportTitleBox = NewBox(ExportPanel);

        // Right click on the face or the map: save position, position lock, options and exit.
        ContextMenu = new ContextMenuStrip(Components);
        LockMenuItem = new ToolStripMenuItem("Lock position") { CheckOnClick = true };
        LockMenuItem.CheckedChanged += OnCheckChanged;
        ContextMenu.Items.Add("Save position", null, HandleSavePositionClicked);
        ContextMenu.Items.Add(LockMenuItem);
        ContextMenu.Items.Add("Options", null, ShowOptions);
        ContextMenu.Items.Add("Exit", null, (sender, e) => Close());
        InstrumentWidget.ContextMenuStrip = ContextMenu;
        MapViewer.ContextMenuStrip = ContextMenu;

        Controls.AddRange(new Control[] { LeftPanel, BottomPanel, RightPanel, ActionPanel, EditPanel, SettingsPanel, ExportPanel, MapViewer, InstrumentWidget });
        FormBorderStyle = FormBorderStyle.None;
        ClientSize = new Size(494, 494);
        BackColor = Color.Black;
        StartPosition = FormStartPosition.Manual;
        Icon = IconResources.GetAppIcon();
        Text = "MFDGPS";
        KeyPreview = true;
        Load += OnFormLoad;
        Load += HandleFormLoad;
        FormClosed += HandleFormClosed;
        KeyDown += OnKeyZoom;
        ResumeLayout(false);
    }

    private static GaugeLabel NewCaption(int id, Rectangle bounds, StringAlignment alignment)
    {
        return new GaugeLabel { Name = CallerCheck.az(id), Bounds = bounds, Alignment = alignment, ForeColor = Color.White, Font = new FontDescriptor("Arial", 8f) };
    }

    private static MapState NewPanel()
    {
        return new MapState { Visible = false };
    }

    private static TextBox NewBox(Control panel)
    {
        TextBox box = new TextBox { ReadOnly = true, BorderStyle = BorderStyle.None, BackColor = Color.Black, ForeColor = Color.White, TabStop = false };
        panel.Controls.Add(box);
        return box;
    }

    /// <summary>
    /// A read-only grid with one text column for each header; a null header makes a column kept
    /// for the code and not shown. SensorGrid, with no columns, takes those of its data.
    /// </summary>
    private static DataGridView NewGrid(Control panel, bool headers, params string[] columns)
    {
        DataGridView grid = new DataGridView
        {
            ReadOnly = true,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            AllowUserToResizeRows = false,
            RowHeadersVisible = false,
            ColumnHeadersVisible = headers,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect,
            MultiSelect = false,
            BackgroundColor = Color.Black,
            BorderStyle = BorderStyle.None,
            GridColor = Color.DimGray,
            TabStop = false,
        };
        grid.DefaultCellStyle.BackColor = Color.Black;
        grid.DefaultCellStyle.ForeColor = Color.White;
        grid.DefaultCellStyle.SelectionBackColor = Color.DarkCyan;
        // Mono draws a cell's text only when its whole line fits inside the cell less the padding,
        // and ApplyZoom's 12-point font is a little taller than its rows; .NET clamps this padding to zero.
        grid.DefaultCellStyle.Padding = new Padding(0, -2, 0, -2);
        grid.AlternatingRowsDefaultCellStyle.BackColor = Color.FromArgb(24, 24, 24);
        for (int i = 0; i < columns.Length; i++)
        {
            grid.Columns.Add(i.ToString(), columns[i] ?? string.Empty);
            grid.Columns[i].Visible = columns[i] != null;
        }
        panel.Controls.Add(grid);
        return grid;
    }
}
