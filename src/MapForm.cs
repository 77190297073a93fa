/*
 * Lays out and zooms a map form. ApplyZoom takes one zoom factor and resizes the form, the
 * instrument widget, the map viewer and a set of overlapping panels. It then places each panel's
 * children against a fixed design size of that panel and sets every font in proportion. The mouse
 * wheel and the keypad plus and minus keys change WindowZoom, call ApplyZoom and then
 * SaveViewState, which writes the screen, the offset on it, the lock state and the zoom to the INI
 * file at IniPath. RestoreViewState reads these back and ends with ApplyZoom, and SaveFlags stores
 * six flags in another section. The file also holds a distance helper and three helpers that turn
 * a digit string into a number by reading its decimal digits as hexadecimal.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using TatukGIS.NDK.WinForms;

public sealed partial class MapForm : Form
{
	/// <summary>
	/// Win32 INI reader: copies the value of key in section of filePath into returnedValue, at most
	/// size characters, and returns the count copied; defaultValue is used when the key is absent.
	/// </summary>
	[DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileString")]
	private static extern int GetPrivateProfileString(string section, string key, string defaultValue, StringBuilder returnedValue, int size, string filePath);

	/// <summary>
	/// Win32 INI writer; it returns false when the write fails.
	/// </summary>
	[DllImport("kernel32.dll", EntryPoint = "WritePrivateProfileString")]
	private static extern bool WritePrivateProfileString(string section, string key, string value, string filePath);

	/// <summary>
	/// Plain Win32 message send with integer parameters, public so code outside this form can call
	/// it.
	/// </summary>
	[DllImport("user32.dll", EntryPoint = "SendMessage")]
	public static extern int SendMessage(nint hWnd, int msg, int wParam, int lParam);

	/// <summary>
	/// Releases the mouse capture held by the calling thread.
	/// </summary>
	[DllImport("user32.dll", EntryPoint = "ReleaseCapture")]
	public static extern bool ReleaseCapture();

	/// <summary>
	/// The form is square, 494 pixels a side at zoom 1. Panel children are laid out against a
	/// 322-pixel design size of their own panel, not against the form, so they follow the panel's
	/// actual size after rounding.
	/// </summary>
	private void ApplyZoom(double zoom)
	{
		base.Size = new Size((int)Math.Round(494.0 * zoom), (int)Math.Round(494.0 * zoom));
		// InstrumentWidget covers the whole form area and receives the same factor as its
		// ZoomScale.
		InstrumentWidget.Size = base.Size;
		InstrumentWidget.ZoomScale = zoom;
		float baseWidth = 494f;
		Size size = InstrumentWidget.Size;
		// scaleX is design size over actual size, close to 1/zoom, so dividing a design coordinate
		// by it scales that coordinate up. At zoom 1.5 the form is 741 wide, scaleX is about
		// 0.667, and 90 becomes 135.
		double scaleX = baseWidth / size.Width;
		float baseHeight = 494f;
		size = InstrumentWidget.Size;
		double scaleY = (double)(baseHeight / (float)size.Height);
		double widthRatio = 0.63f;
		double heightRatio = 0.63f;
		double stripRatio = 0.07f;
		// MapViewer takes 63% of the widget each way; at zoom 1.5 that is 741 × 0.63 ≈ 467.
		MapViewer.Location = new Point((int)Math.Round(90.0 / scaleX), (int)Math.Round(90.0 / scaleY));
		TGIS_ViewerWnd viewer = MapViewer;
		size = InstrumentWidget.Size;
		int viewerWidth = (int)Math.Round(size.Width * (double)0.63f);
		size = InstrumentWidget.Size;
		viewer.Size = new Size(viewerWidth, (int)Math.Round(size.Height * (double)0.63f));
		// Each X-named value is recomputed from a separate unscaled value, so repeated calls do
		// not compound. Radii keep their fraction, while the widths set below are truncated by the
		// int cast: 20 × 1.49 gives 29, not 30.
		this.PrimaryRadiusX = this.LineOpacity * (float)zoom;
		this.SecondaryRadiusX = this.MarkerOutlineWidth * (float)zoom;
		this.WarningRadiusX = this.LabelOffset * (float)zoom;
		this.CautionRadiusX = this.CautionRadiusY * (float)zoom;
		this.AlertRadiusX = this.AlertRadiusY * (float)zoom;
		this.NormalRadiusX = this.NormalRadiusY * (float)zoom;
		this.StatusRadiusX = this.SelectionWidth * (float)zoom;
		this.PrimaryPaddingX = (int)(this.LineWidth * zoom);
		this.SecondaryBorderWidth = (int)(this.MarkerSize * zoom);
		this.WarningBorderWidth = (int)(this.LabelSize * zoom);
		this.CautionBorderWidth = (int)(this.CautionPaddingX * zoom);
		this.CautionPaddingY = (int)(this.CautionMarginX * zoom);
		this.AlertBorderWidth = (int)(this.AlertPaddingX * zoom);
		this.NormalBorderWidth = (int)(this.NormalPaddingX * zoom);
		this.StatusBorderWidth = (int)(this.SelectionSize * zoom);
		// This is the only width taken from a constant, 20 at zoom 1.
		this.PrimaryBorderWidth = (int)(20.0 * zoom);
		// All panels except ExportPanel share the scaled origin (90, 90). Five are sized like
		// MapViewer, and SettingsPanel is a 7%-high strip; ExportPanel is a strip of the same
		// width at design height 370. The panels therefore overlap one another.
		LeftPanel.Location = new Point((int)Math.Round(90.0 / scaleX), (int)Math.Round(90.0 / scaleY));
		Panel leftPanel = LeftPanel;
		size = InstrumentWidget.Size;
		int leftWidth = (int)Math.Round(size.Width * widthRatio);
		size = InstrumentWidget.Size;
		leftPanel.Size = new Size(leftWidth, (int)Math.Round(size.Height * heightRatio));
		BottomPanel.Location = new Point((int)Math.Round(90.0 / scaleX), (int)Math.Round(90.0 / scaleY));
		Panel bottomPanel = BottomPanel;
		size = InstrumentWidget.Size;
		int bottomWidth = (int)Math.Round(size.Width * widthRatio);
		size = InstrumentWidget.Size;
		bottomPanel.Size = new Size(bottomWidth, (int)Math.Round(size.Height * heightRatio));
		RightPanel.Location = new Point((int)Math.Round(90.0 / scaleX), (int)Math.Round(90.0 / scaleY));
		Panel rightPanel = RightPanel;
		size = InstrumentWidget.Size;
		int rightWidth = (int)Math.Round(size.Width * widthRatio);
		size = InstrumentWidget.Size;
		rightPanel.Size = new Size(rightWidth, (int)Math.Round(size.Height * heightRatio));
		ActionPanel.Location = new Point((int)Math.Round(90.0 / scaleX), (int)Math.Round(90.0 / scaleY));
		Panel actionPanel = ActionPanel;
		size = InstrumentWidget.Size;
		int actionWidth = (int)Math.Round(size.Width * widthRatio);
		size = InstrumentWidget.Size;
		actionPanel.Size = new Size(actionWidth, (int)Math.Round(size.Height * heightRatio));
		SettingsPanel.Location = new Point((int)Math.Round(90.0 / scaleX), (int)Math.Round(90.0 / scaleY));
		Panel settingsPanel = SettingsPanel;
		size = InstrumentWidget.Size;
		int settingsWidth = (int)Math.Round(size.Width * widthRatio);
		size = InstrumentWidget.Size;
		settingsPanel.Size = new Size(settingsWidth, (int)Math.Round(size.Height * stripRatio));
		ExportPanel.Location = new Point((int)Math.Round(90.0 / scaleX), (int)Math.Round(370.0 / scaleY));
		Panel exportPanel = ExportPanel;
		size = InstrumentWidget.Size;
		int exportWidth = (int)Math.Round(size.Width * widthRatio);
		size = InstrumentWidget.Size;
		exportPanel.Size = new Size(exportWidth, (int)Math.Round(size.Height * stripRatio));
		EditPanel.Location = new Point((int)Math.Round(90.0 / scaleX), (int)Math.Round(90.0 / scaleY));
		Panel editPanel = EditPanel;
		size = InstrumentWidget.Size;
		int editWidth = (int)Math.Round(size.Width * widthRatio);
		size = InstrumentWidget.Size;
		editPanel.Size = new Size(editWidth, (int)Math.Round(size.Height * heightRatio));
		// From here each child is placed by dividing its design coordinate by 322 over the panel
		// size. At zoom 1 the panel is 311 wide and scaleX ≈ 1.035, so the 298-wide grid gets 288.
		// Convert.ToInt16 rounds half to even and throws OverflowException beyond 32767.
		scaleX = 322f / LeftPanel.Width;
		scaleY = 322f / LeftPanel.Height;
		LatitudeBox.Location = new Point((int)Math.Round(15.0 / scaleX), (int)Math.Round(4.0 / scaleY));
		LatitudeBox.Size = new Size((int)Convert.ToInt16(160.0 / scaleX), (int)Convert.ToInt16(13.0 / scaleY));
		AltitudeBox.Location = new Point((int)Math.Round(16.0 / scaleX), (int)Math.Round(10.0 / scaleY));
		AltitudeBox.Size = new Size((int)Convert.ToInt16(47.0 / scaleX), (int)Convert.ToInt16(13.0 / scaleY));
		LongitudeBox.Location = new Point((int)Math.Round(90.0 / scaleX), (int)Math.Round(10.0 / scaleY));
		LongitudeBox.Size = new Size((int)Convert.ToInt16(47.0 / scaleX), (int)Convert.ToInt16(13.0 / scaleY));
		ExportFormatBox.Location = new Point((int)Math.Round(286.0 / scaleX), (int)Math.Round(4.0 / scaleY));
		ExportFormatBox.Size = new Size((int)Convert.ToInt16(26.0 / scaleX), (int)Convert.ToInt16(19.0 / scaleY));
		// ReportAuthorBox only moves; its size is left as it is.
		ReportAuthorBox.Location = new Point((int)Math.Round(15.0 / scaleX), (int)Math.Round(29.0 / scaleY));
		SensorGrid.Location = new Point((int)Math.Round(12.0 / scaleX), (int)Math.Round(52.0 / scaleY));
		SensorGrid.Size = new Size((int)Convert.ToInt16(298.0 / scaleX), (int)Convert.ToInt16(93.0 / scaleY));
		// RowTemplate only shapes rows created afterwards, so the data source is cleared and set
		// again to rebuild SensorGrid's rows at the new height.
		SensorGrid.RowTemplate.Height = (int)Math.Round(22.0 * zoom);
		SensorGrid.DataSource = null;
		SensorGrid.DataSource = this.SensorBinding;
		NotesBox.Location = new Point((int)Math.Round(12.0 / scaleX), (int)Math.Round(150.0 / scaleY));
		LogBox.Location = new Point((int)Math.Round(163.0 / scaleX), (int)Math.Round(150.0 / scaleY));
		NotesBox.Size = new Size((int)Convert.ToInt16(149.0 / scaleX), (int)Convert.ToInt16(170.0 / scaleY));
		LogBox.Size = new Size((int)Convert.ToInt16(149.0 / scaleX), (int)Convert.ToInt16(170.0 / scaleY));
		// Every font in the method is bold, built from the same first argument, and sized as a
		// point size at zoom 1 (8, 10 or 12) times zoom. A new Font object is made on each call.
		SensorGrid.DefaultCellStyle.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(12.0 * zoom), FontStyle.Bold);
		SensorGrid.AlternatingRowsDefaultCellStyle.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(12.0 * zoom), FontStyle.Bold);
		NotesBox.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(10.0 * zoom), FontStyle.Bold);
		LogBox.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(10.0 * zoom), FontStyle.Bold);
		LatitudeBox.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(8.0 * zoom), FontStyle.Bold);
		AltitudeBox.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(8.0 * zoom), FontStyle.Bold);
		LongitudeBox.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(8.0 * zoom), FontStyle.Bold);
		ExportFormatBox.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(12.0 * zoom), FontStyle.Bold);
		ReportAuthorBox.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(10.0 * zoom), FontStyle.Bold);
		// Columns[i] throws when the grid has fewer columns than indexed, for example before any
		// are bound. The empty catch then skips the rest of the block, and any widths already set
		// stay. The fractions in each such block add up to the whole grid width.
		try
		{
			DataGridViewColumn firstColumn = SensorGrid.Columns[0];
			size = SensorGrid.Size;
			firstColumn.Width = Convert.ToInt32((double)size.Width * 0.25);
			DataGridViewColumn secondColumn = SensorGrid.Columns[1];
			size = SensorGrid.Size;
			secondColumn.Width = Convert.ToInt32((double)size.Width * 0.75);
		}
		catch
		{
		}
		// RouteGrid fills most of BottomPanel below design height 29, and LanguageTextBox sits
		// above it at 7; that box only moves and gets a font.
		scaleX = 322f / BottomPanel.Width;
		scaleY = 322f / BottomPanel.Height;
		RouteGrid.Location = new Point((int)Math.Round(12.0 / scaleX), (int)Math.Round(29.0 / scaleY));
		RouteGrid.Size = new Size((int)Convert.ToInt16(298.0 / scaleX), (int)Convert.ToInt16(283.0 / scaleY));
		RouteGrid.RowTemplate.Height = (int)Math.Round(22.0 * zoom);
		try
		{
			DataGridViewColumn firstColumn = RouteGrid.Columns[0];
			size = RouteGrid.Size;
			firstColumn.Width = Convert.ToInt32((double)size.Width * 0.25);
			DataGridViewColumn secondColumn = RouteGrid.Columns[1];
			size = RouteGrid.Size;
			secondColumn.Width = Convert.ToInt32((double)size.Width * 0.55);
			DataGridViewColumn thirdColumn = RouteGrid.Columns[2];
			size = RouteGrid.Size;
			thirdColumn.Width = Convert.ToInt32((double)size.Width * 0.2);
		}
		catch
		{
		}
		LanguageTextBox.Location = new Point((int)Math.Round(12.0 / scaleX), (int)Math.Round(7.0 / scaleY));
		LanguageTextBox.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(10.0 * zoom), FontStyle.Bold);
		RouteGrid.DefaultCellStyle.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(12.0 * zoom), FontStyle.Bold);
		RouteGrid.AlternatingRowsDefaultCellStyle.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(12.0 * zoom), FontStyle.Bold);
		// These are the same ratios as the two lines before, so WaypointGrid gets exactly the
		// bounds of RouteGrid inside BottomPanel.
		scaleX = 322f / BottomPanel.Width;
		scaleY = 322f / BottomPanel.Height;
		WaypointGrid.Location = new Point((int)Math.Round(12.0 / scaleX), (int)Math.Round(29.0 / scaleY));
		WaypointGrid.Size = new Size((int)Convert.ToInt16(298.0 / scaleX), (int)Convert.ToInt16(283.0 / scaleY));
		WaypointGrid.RowTemplate.Height = (int)Math.Round(22.0 * zoom);
		try
		{
			DataGridViewColumn firstColumn = WaypointGrid.Columns[0];
			size = WaypointGrid.Size;
			firstColumn.Width = Convert.ToInt32((double)size.Width * 0.2);
			DataGridViewColumn secondColumn = WaypointGrid.Columns[1];
			size = WaypointGrid.Size;
			secondColumn.Width = Convert.ToInt32((double)size.Width * 0.35);
			DataGridViewColumn thirdColumn = WaypointGrid.Columns[2];
			size = WaypointGrid.Size;
			thirdColumn.Width = Convert.ToInt32((double)size.Width * 0.25);
			DataGridViewColumn fourthColumn = WaypointGrid.Columns[3];
			size = WaypointGrid.Size;
			fourthColumn.Width = Convert.ToInt32((double)size.Width * 0.2);
		}
		catch
		{
		}
		WaypointGrid.DefaultCellStyle.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(12.0 * zoom), FontStyle.Bold);
		WaypointGrid.AlternatingRowsDefaultCellStyle.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(12.0 * zoom), FontStyle.Bold);
		// SettingsGrid and ReportFooterBox are laid out in RightPanel with the same design
		// coordinates as RouteGrid and LanguageTextBox.
		scaleX = 322f / RightPanel.Width;
		scaleY = 322f / RightPanel.Height;
		SettingsGrid.Location = new Point((int)Math.Round(12.0 / scaleX), (int)Math.Round(29.0 / scaleY));
		SettingsGrid.Size = new Size((int)Convert.ToInt16(298.0 / scaleX), (int)Convert.ToInt16(283.0 / scaleY));
		SettingsGrid.RowTemplate.Height = (int)Math.Round(22.0 * zoom);
		try
		{
			DataGridViewColumn firstColumn = SettingsGrid.Columns[0];
			size = SettingsGrid.Size;
			firstColumn.Width = Convert.ToInt32((double)size.Width * 0.2);
			DataGridViewColumn secondColumn = SettingsGrid.Columns[1];
			size = SettingsGrid.Size;
			secondColumn.Width = Convert.ToInt32((double)size.Width * 0.4);
			DataGridViewColumn thirdColumn = SettingsGrid.Columns[2];
			size = SettingsGrid.Size;
			thirdColumn.Width = Convert.ToInt32((double)size.Width * 0.4);
		}
		catch
		{
		}
		ReportFooterBox.Location = new Point((int)Math.Round(12.0 / scaleX), (int)Math.Round(7.0 / scaleY));
		SettingsGrid.DefaultCellStyle.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(12.0 * zoom), FontStyle.Bold);
		SettingsGrid.AlternatingRowsDefaultCellStyle.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(12.0 * zoom), FontStyle.Bold);
		ReportFooterBox.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(10.0 * zoom), FontStyle.Bold);
		// HistoryGrid and ReportHeaderBox repeat that layout inside ActionPanel, here with five
		// columns.
		scaleX = 322f / ActionPanel.Width;
		scaleY = 322f / ActionPanel.Height;
		HistoryGrid.Location = new Point((int)Math.Round(12.0 / scaleX), (int)Math.Round(29.0 / scaleY));
		HistoryGrid.Size = new Size((int)Convert.ToInt16(298.0 / scaleX), (int)Convert.ToInt16(283.0 / scaleY));
		HistoryGrid.RowTemplate.Height = (int)Math.Round(22.0 * zoom);
		try
		{
			DataGridViewColumn firstColumn = HistoryGrid.Columns[0];
			size = HistoryGrid.Size;
			firstColumn.Width = Convert.ToInt32((double)size.Width * 0.1);
			DataGridViewColumn secondColumn = HistoryGrid.Columns[1];
			size = HistoryGrid.Size;
			secondColumn.Width = Convert.ToInt32((double)size.Width * 0.3);
			DataGridViewColumn thirdColumn = HistoryGrid.Columns[2];
			size = HistoryGrid.Size;
			thirdColumn.Width = Convert.ToInt32((double)size.Width * 0.15);
			DataGridViewColumn fourthColumn = HistoryGrid.Columns[3];
			size = HistoryGrid.Size;
			fourthColumn.Width = Convert.ToInt32((double)size.Width * 0.2);
			DataGridViewColumn fifthColumn = HistoryGrid.Columns[4];
			size = HistoryGrid.Size;
			fifthColumn.Width = Convert.ToInt32((double)size.Width * 0.25);
			// This is inside the try, so with fewer than five columns the right alignment of the
			// last two headers is skipped along with the widths.
			this.HistoryGrid.Columns[3].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
			this.HistoryGrid.Columns[4].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
		}
		catch
		{
		}
		ReportHeaderBox.Location = new Point((int)Math.Round(12.0 / scaleX), (int)Math.Round(7.0 / scaleY));
		HistoryGrid.ColumnHeadersDefaultCellStyle.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(10.0 * zoom), FontStyle.Bold);
		// The header grows with its font from the grid's own 23 pixels, and shrinks no lower than the grid's
		// least of 4; Mono draws no text in a header too low for it.
		HistoryGrid.ColumnHeadersHeight = Math.Max(4, (int)Math.Round(23.0 * zoom));
		HistoryGrid.DefaultCellStyle.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(12.0 * zoom), FontStyle.Bold);
		HistoryGrid.AlternatingRowsDefaultCellStyle.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(12.0 * zoom), FontStyle.Bold);
		ReportHeaderBox.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(10.0 * zoom), FontStyle.Bold);
		// EditPanel holds a row of small boxes at design heights 2 and 14, ModeTextBox at 33 and
		// FilterGrid from 55 down. FilterToBox and FilterFromBox get the same bounds and overlap.
		scaleX = 322f / EditPanel.Width;
		scaleY = 322f / EditPanel.Height;
		ExportNameBox.Location = new Point((int)Math.Round(15.0 / scaleX), (int)Math.Round(2.0 / scaleY));
		ExportNameBox.Size = new Size((int)Convert.ToInt16(236.0 / scaleX), (int)Convert.ToInt16(13.0 / scaleY));
		ExportPathBox.Location = new Point((int)Math.Round(257.0 / scaleX), (int)Math.Round(2.0 / scaleY));
		ExportPathBox.Size = new Size((int)Convert.ToInt16(52.0 / scaleX), (int)Convert.ToInt16(13.0 / scaleY));
		FilterToBox.Location = new Point((int)Math.Round(271.0 / scaleX), (int)Math.Round(14.0 / scaleY));
		FilterToBox.Size = new Size((int)Convert.ToInt16(38.0 / scaleX), (int)Convert.ToInt16(13.0 / scaleY));
		FilterFromBox.Location = new Point((int)Math.Round(271.0 / scaleX), (int)Math.Round(14.0 / scaleY));
		FilterFromBox.Size = new Size((int)Convert.ToInt16(38.0 / scaleX), (int)Convert.ToInt16(13.0 / scaleY));
		ExportNoteBox.Location = new Point((int)Math.Round(204.0 / scaleX), (int)Math.Round(2.0 / scaleY));
		ExportNoteBox.Size = new Size((int)Convert.ToInt16(26.0 / scaleX), (int)Convert.ToInt16(19.0 / scaleY));
		FilterGrid.Location = new Point((int)Math.Round(12.0 / scaleX), (int)Math.Round(55.0 / scaleY));
		FilterGrid.Size = new Size((int)Convert.ToInt16(298.0 / scaleX), (int)Convert.ToInt16(259.0 / scaleY));
		FilterGrid.RowTemplate.Height = (int)Math.Round(22.0 * zoom);
		ModeTextBox.Location = new Point((int)Math.Round(12.0 / scaleX), (int)Math.Round(33.0 / scaleY));
		try
		{
			DataGridViewColumn firstColumn = FilterGrid.Columns[0];
			size = FilterGrid.Size;
			firstColumn.Width = Convert.ToInt32((double)size.Width * 0.3);
			DataGridViewColumn secondColumn = FilterGrid.Columns[1];
			size = FilterGrid.Size;
			secondColumn.Width = Convert.ToInt32((double)size.Width * 0.7);
		}
		catch
		{
		}
		FilterGrid.ColumnHeadersDefaultCellStyle.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(10.0 * zoom), FontStyle.Bold);
		// Same header height rule as HistoryGrid: 23 × zoom, at least 4.
		FilterGrid.ColumnHeadersHeight = Math.Max(4, (int)Math.Round(23.0 * zoom));
		FilterGrid.DefaultCellStyle.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(12.0 * zoom), FontStyle.Bold);
		FilterGrid.AlternatingRowsDefaultCellStyle.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(12.0 * zoom), FontStyle.Bold);
		ExportNameBox.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(10.0 * zoom), FontStyle.Bold);
		ExportPathBox.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(8.0 * zoom), FontStyle.Bold);
		FilterToBox.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(8.0 * zoom), FontStyle.Bold);
		FilterFromBox.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(8.0 * zoom), FontStyle.Bold);
		ExportNoteBox.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(12.0 * zoom), FontStyle.Bold);
		ModeTextBox.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(10.0 * zoom), FontStyle.Bold);
		// The two strips use a 322 × 30 design size instead of 322 × 322. At zoom 1 SettingsPanel
		// is 35 high and scaleY ≈ 0.857, so boxes at design top 7 land at 8 and 16-high boxes
		// become 19.
		float settingsBaseWidth = 322f;
		size = SettingsPanel.Size;
		scaleX = (double)(settingsBaseWidth / (float)size.Width);
		float settingsBaseHeight = 30f;
		size = SettingsPanel.Size;
		scaleY = (double)(settingsBaseHeight / (float)size.Height);
		SettingsMaxBox.Location = new Point((int)Math.Round(7.0 / scaleX), (int)Math.Round(7.0 / scaleY));
		SettingsMinBox.Location = new Point((int)Math.Round(30.0 / scaleX), (int)Math.Round(7.0 / scaleY));
		SettingsUnitBox.Location = new Point((int)Math.Round(121.0 / scaleX), (int)Math.Round(7.0 / scaleY));
		SettingsValueBox.Location = new Point((int)Math.Round(177.0 / scaleX), (int)Math.Round(7.0 / scaleY));
		SettingsNameBox.Location = new Point((int)Math.Round(247.0 / scaleX), (int)Math.Round(7.0 / scaleY));
		SettingsMaxBox.Size = new Size((int)Convert.ToInt16(17.0 / scaleX), (int)Convert.ToInt16(16.0 / scaleY));
		SettingsMinBox.Size = new Size((int)Convert.ToInt16(85.0 / scaleX), (int)Convert.ToInt16(16.0 / scaleY));
		SettingsUnitBox.Size = new Size((int)Convert.ToInt16(50.0 / scaleX), (int)Convert.ToInt16(16.0 / scaleY));
		SettingsValueBox.Size = new Size((int)Convert.ToInt16(64.0 / scaleX), (int)Convert.ToInt16(16.0 / scaleY));
		SettingsNameBox.Size = new Size((int)Convert.ToInt16(64.0 / scaleX), (int)Convert.ToInt16(16.0 / scaleY));
		SettingsMaxBox.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(10.0 * zoom), FontStyle.Bold);
		SettingsMinBox.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(10.0 * zoom), FontStyle.Bold);
		SettingsUnitBox.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(10.0 * zoom), FontStyle.Bold);
		SettingsValueBox.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(10.0 * zoom), FontStyle.Bold);
		SettingsNameBox.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(10.0 * zoom), FontStyle.Bold);
		float exportBaseWidth = 322f;
		size = ExportPanel.Size;
		scaleX = (double)(exportBaseWidth / (float)size.Width);
		float exportBaseHeight = 30f;
		size = ExportPanel.Size;
		scaleY = (double)(exportBaseHeight / (float)size.Height);
		ReportTitleBox.Location = new Point((int)Math.Round(7.0 / scaleX), (int)Math.Round(7.0 / scaleY));
		ReportTitleBox.Size = new Size((int)Convert.ToInt16(304.0 / scaleX), (int)Convert.ToInt16(16.0 / scaleY));
		ReportTitleBox.Font = new Font(CallerCheck.az(968688766), Convert.ToSingle(10.0 * zoom), FontStyle.Bold);
		// UpdateVisibleLayers runs only when OverlayLayer is set, while RefreshViewer runs on
		// every call.
		if (this.OverlayLayer != null)
		{
			this.UpdateVisibleLayers(true);
		}
		this.RefreshViewer();
	}

	private void OnMapMouseWheel(object sender, MouseEventArgs e)
	{
		PerpetuumSoft.Instrumentation.Model.Element element = InstrumentWidget.GetElementAt(e.X, e.Y);
		// Zoom changes only while PositionLocked is false, which RestoreViewState loads from the same
		// INI key SaveViewState writes from LockMenuItem.Checked, and only when the pointer is
		// over none of the four excluded elements; a point over no element is none of them.
		if (!PositionLocked && string.Compare(element?.Name, CallerCheck.az(968695417)) != 0 && string.Compare(element?.Name, CallerCheck.az(968695312)) != 0 && string.Compare(element?.Name, CallerCheck.az(968695339)) != 0 && string.Compare(element?.Name, CallerCheck.az(968695757)) != 0)
		{
			// A standard notch of 120 changes the zoom by 0.03, and a Delta of 240 in one event
			// changes it by 0.06. Forward rotation gives a positive Delta and enlarges the form.
			double delta = (double)e.Delta / 1000.0 / 4.0;
			// WindowZoom is the window's zoom factor; a notch that would drive it to zero or below
			// is not taken, since ApplyZoom needs a positive size.
			if (this.WindowZoom + delta <= 0.0)
			{
				return;
			}
			this.WindowZoom += delta;
			this.ApplyZoom(this.WindowZoom);
			// The state is saved after every accepted notch, so the INI file holds the latest zoom
			// and position.
			this.SaveViewState();
		}
	}

	/// <summary>
	/// The result is in kilometres for any unit string other than the one matched below.
	/// </summary>
	private double ComputeDistance(double lat1, double lon1, double lat2, double lon2, string unit)
	{
		double distance = 0.0;
		// GeometryMath.HaversineDistance returns kilometres; for the matching unit name it is
		// multiplied by 0.539957, the kilometre to nautical mile ratio, so 100 becomes about 54.
		distance = GeometryMath.HaversineDistance(lat1, lon1, lat2, lon2);
		if (unit == CallerCheck.az(968690557))
		{
			distance *= 0.539957;
		}
		return distance;
	}

	private void OnKeyZoom(object sender, KeyEventArgs e)
	{
		// Only the numeric keypad plus and minus change the zoom, by 0.03 per key press to match
		// one wheel notch, never to zero or below; other keys leave it unchanged and save nothing.
		double step = 0.0;
		if (e.KeyCode == Keys.Add)
		{
			step = 0.03;
			this.WindowZoom += step;
			this.ApplyZoom(this.WindowZoom);
			this.SaveViewState();
			return;
		}
		// The guard is checked before subtracting: at 0.05 a press leaves 0.02, and at 0.03 or
		// less nothing happens.
		if (e.KeyCode == Keys.Subtract && this.WindowZoom > 0.03)
		{
			step = -0.03;
			this.WindowZoom += step;
			this.ApplyZoom(this.WindowZoom);
			this.SaveViewState();
		}
	}

	/// <summary>
	/// Each recursive call peels off the last digit in fromBase and adds it back as the next digit
	/// in toBase, so the digits are kept and only their base changes. With 10 and 16, 1234 gives
	/// ((1·16+2)·16+3)·16+4 = 4660, which is 0x1234. Zero returns zero. Up to eight decimal digits
	/// fit, since 0x99999999 is below uint.MaxValue.
	/// </summary>
	private static uint ToBaseDigits(uint value, uint fromBase, uint toBase)
	{
		uint remainder = 0U;
		uint quotient = 0U;
		uint result = 0U;
		remainder = value % fromBase;
		quotient = value / fromBase;
		if (quotient != 0U || remainder != 0U)
		{
			result += ToBaseDigits(quotient, fromBase, toBase) * toBase + remainder;
		}
		return result;
	}

	/// <summary>
	/// Removes two substrings, appends a suffix, then parses the characters at positions 1 to 4.
	/// The returned text is the decimal form of those four digits read as hexadecimal, so "1234"
	/// gives "4660". uint.Parse throws FormatException on non-digits, and Substring throws when
	/// fewer than five characters remain.
	/// </summary>
	private string ShortHexCode(string code)
	{
		uint value = uint.Parse((code.Replace(CallerCheck.az(968691532), string.Empty).Replace(CallerCheck.az(968695783), string.Empty) + CallerCheck.az(968695791)).Substring(1, 4));
		return ToBaseDigits(value, 10U, 16U).ToString();
	}

	/// <summary>
	/// Adds a prefix and a suffix, then reads the first eight characters; eight decimal digits
	/// still fit a uint after conversion. Substring throws if the combined text is shorter than
	/// eight characters.
	/// </summary>
	private string LongHexCode(string code)
	{
		uint value = uint.Parse((CallerCheck.az(968689865) + code + CallerCheck.az(968695791)).Substring(0, 8));
		return ToBaseDigits(value, 10U, 16U).ToString();
	}

	/// <summary>
	/// Works like LongHexCode with a different suffix, reading only the first four characters.
	/// </summary>
	private string MediumHexCode(string code)
	{
		uint value = uint.Parse((CallerCheck.az(968689865) + code + CallerCheck.az(968695804)).Substring(0, 4));
		return ToBaseDigits(value, 10U, 16U).ToString();
	}

	/// <summary>
	/// The position is stored relative to the origin of the screen the form is on, together with
	/// that screen's index in AllScreens. A form at (2020, 100) on a screen starting at (1920, 0)
	/// stores offsets 100 and 100. The lock state and WindowZoom follow, written with the current
	/// culture's ToString.
	/// </summary>
	private void SaveViewState()
	{
		Screen screen = Screen.FromControl(this);
		int screenIndex = Array.IndexOf<Screen>(Screen.AllScreens, screen);
		int x = screen.Bounds.X;
		int y = screen.Bounds.Y;
		Point location = base.Location;
		int offsetX = location.X - x;
		location = base.Location;
		int offsetY = location.Y - y;
		this.WriteIniValue(CallerCheck.az(968695681), CallerCheck.az(968695702), screenIndex.ToString(), this.IniPath);
		this.WriteIniValue(CallerCheck.az(968695681), CallerCheck.az(968695716), offsetX.ToString(), this.IniPath);
		this.WriteIniValue(CallerCheck.az(968695681), CallerCheck.az(968695724), offsetY.ToString(), this.IniPath);
		this.WriteIniValue(CallerCheck.az(968695681), CallerCheck.az(968695732), this.LockMenuItem.Checked.ToString(), this.IniPath);
		this.WriteIniValue(CallerCheck.az(968695621), CallerCheck.az(968695630), this.WindowZoom.ToString(), this.IniPath);
	}

	/// <summary>
	/// Writes six flags to their own section as their ToString text.
	/// </summary>
	private void SaveFlags()
	{
		this.WriteIniValue(CallerCheck.az(968691369), CallerCheck.az(968695646), this.ShowStatusBar.ToString(), this.IniPath);
		this.WriteIniValue(CallerCheck.az(968691369), CallerCheck.az(968695657), this.ShowCoordinates2.ToString(), this.IniPath);
		this.WriteIniValue(CallerCheck.az(968691369), CallerCheck.az(968695672), this.ShowSideMargin.ToString(), this.IniPath);
		this.WriteIniValue(CallerCheck.az(968691369), CallerCheck.az(968695563), this.ConfigLoaded.ToString(), this.IniPath);
		this.WriteIniValue(CallerCheck.az(968691369), CallerCheck.az(968695578), this.IsSimulating.ToString(), this.IniPath);
		this.WriteIniValue(CallerCheck.az(968691369), CallerCheck.az(968695601), this.IsAnimating.ToString(), this.IniPath);
	}

	/// <summary>
	/// Restores only when the X offset key exists, treating a null from ReadIniValue as a missing
	/// key. The offsets are added back to the chosen screen's origin, so the form returns to the
	/// same spot on that screen.
	/// </summary>
	private void RestoreViewState()
	{
		if (this.ReadIniValue(CallerCheck.az(968695681), CallerCheck.az(968695716), this.IniPath) != null)
		{
			int screenIndex;
			if (this.ReadIniValue(CallerCheck.az(968695681), CallerCheck.az(968695702), this.IniPath) != null)
			{
				screenIndex = int.Parse(this.ReadIniValue(CallerCheck.az(968695681), CallerCheck.az(968695702), this.IniPath));
			}
			else
			{
				screenIndex = 0;
			}
			// A saved index beyond the current screens falls back to index 0; for example, index 2
			// with two screens attached becomes 0.
			if (screenIndex > Enumerable.Count<Screen>(Screen.AllScreens) - 1)
			{
				screenIndex = 0;
			}
			Screen screen = Screen.AllScreens[screenIndex];
			int x = screen.Bounds.X;
			int y = screen.Bounds.Y;
			int left = int.Parse(this.ReadIniValue(CallerCheck.az(968695681), CallerCheck.az(968695716), this.IniPath)) + x;
			int top = int.Parse(this.ReadIniValue(CallerCheck.az(968695681), CallerCheck.az(968695724), this.IniPath)) + y;
			base.Location = new Point(left, top);
			// Without a lock key PositionLocked becomes false, and the menu check is set to match,
			// so the next save writes the same value.
			if (this.ReadIniValue(CallerCheck.az(968695681), CallerCheck.az(968695732), this.IniPath) != null)
			{
				this.PositionLocked = bool.Parse(this.ReadIniValue(CallerCheck.az(968695681), CallerCheck.az(968695732), this.IniPath));
			}
			else
			{
				this.PositionLocked = false;
			}
			this.LockMenuItem.Checked = this.PositionLocked;
			// A missing zoom key keeps the WindowZoom already held. double.Parse reads with the
			// current culture, matching the ToString used when saving.
			if (this.ReadIniValue(CallerCheck.az(968695621), CallerCheck.az(968695630), this.IniPath) != null)
			{
				this.WindowZoom = double.Parse(this.ReadIniValue(CallerCheck.az(968695621), CallerCheck.az(968695630), this.IniPath));
			}
		}
		// ApplyZoom runs whether or not a state was found, so the layout always matches
		// WindowZoom after restoring.
		this.ApplyZoom(this.WindowZoom);
	}
}
