/*
 * Drives a TatukGIS map viewer and SQLite-backed search grids on the form. The viewer setters move
 * themselves onto the UI thread through Invoke when called from another thread, then change layer
 * visibility, colour, zoom, centre, rotation or visibility. ConvertToViewerPoint turns geographic
 * coordinates into the viewer's coordinate system for the centre and rotation setters. The search
 * methods build SQL text by concatenation and run it on the shared Database connection. They fill
 * either FilterGrid row by row or SensorTable, which SensorGrid shows through SensorBinding.
 * SelectRowByName and SelectRowByTitle move SensorBinding, so FillLayerTable must have filled
 * SensorTable first.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using TatukGIS.NDK;

public sealed partial class MapForm : System.Windows.Forms.Form
{
    private void SetLayerActive(int graf)
    {
        // Off the UI thread, the call is rerun through Invoke, which blocks until the UI thread
        // has finished it. The return keeps the calling thread from going on to touch the viewer
        // itself.
        if (MapViewer.InvokeRequired)
        {
            ActivateLayersHandler activate = new ActivateLayersHandler(SetLayerActive);
            this.Invoke(activate, new object[] { graf });
            return;
        }
        // Any exception, such as a setting that Boolean.Parse cannot read, ends the whole loop
        // silently, so layers after that point keep their current Active state.
        try
        {
            int index = 0;
            string file = string.Empty;
            TGIS_LayerAbstract layer = null;
            // The loop position does three jobs. It names the INI section, indexes LayerNames for
            // the layer file, and counts the layers. LayerFiles and LayerNames must stay in the
            // same order and have the same length.
            foreach (object o in LayerFiles)
            {
                // The key is built from the loop index and the graf number, so each layer has its
                // own setting for each graf value. A null result leaves that layer as it is, and
                // the value is read a second time below for parsing.
                if (ReadIniValue(CallerCheck.az(968689734) + index.ToString(), CallerCheck.az(968692094) + graf.ToString(), IniPath) != null)
                {
                    file = LayerNames[index].ToString();
                    layer = MapViewer.Get(file);
                    if (Boolean.Parse(ReadIniValue(CallerCheck.az(968689734) + index.ToString(), CallerCheck.az(968692094) + graf.ToString(), IniPath)))
                        layer.Active = true;
                    else
                        layer.Active = false;
                }
                index++;
            }
        }
        catch
        {
        }
    }
    private void SetViewerBackColor(Color c)
    {
        // Same marshalling as SetLayerActive, with an else branch in place of the early return;
        // the zoom, refresh, show and hide methods below follow it too.
        if (MapViewer.InvokeRequired)
        {
            SetBackColorHandler setBackColor = new SetBackColorHandler(SetViewerBackColor);
            this.Invoke(setBackColor, new object[] { c });
        }
        else
        {
            MapViewer.BackColor = c;
        }
    }
    private void RefreshViewer()
    {
        if (MapViewer.InvokeRequired)
        {
            RefreshViewerHandler update = new RefreshViewerHandler(RefreshViewer);
            this.Invoke(update);
        }
        else
        {
            MapViewer.Update();
        }
    }
    private void SetViewerZoom(double zoom)
    {
        if (MapViewer.InvokeRequired)
        {
            SetZoomHandler setZoom = new SetZoomHandler(SetViewerZoom);
            this.Invoke(setZoom, new object[] { zoom });
        }
        else
        {
            MapViewer.Zoom = zoom;
        }
    }

    private void SetViewerCenter(double x, double y)
    {
        if (MapViewer.InvokeRequired)
        {
            SetCenterHandler setCenter = new SetCenterHandler(SetViewerCenter);
            this.Invoke(setCenter, new object[] { x, y });
        }
        else
        {
            // The first argument x goes in as the second coordinate of the viewer point and is
            // stored as CenterLatitude, while y becomes the first coordinate and CenterLongitude.
            MapViewer.Center = ConvertToViewerPoint(y, x);
            CenterLatitude = x;
            CenterLongitude = y;
            // Update runs after the centre changes; SetViewerZoom makes no such call.
            MapViewer.Update();
        }
    }
    /// <summary>
    /// Parameters arrive as angle, y, x but are handed to ConvertToViewerPoint as x, y, so the
    /// third argument becomes the point's first coordinate.
    /// </summary>
    private void SetViewerRotation(double angle, double y, double x)
    {
        if (MapViewer.InvokeRequired)
        {
            SetRotationHandler setRotation = new SetRotationHandler(SetViewerRotation);
            this.Invoke(setRotation, new object[] { angle, y, x });
        }
        else
        {
            MapViewer.RotationPoint = ConvertToViewerPoint(x, y);
            MapViewer.RotationAngle = angle;
        }
    }
    private void ShowViewer()
    {
        if (MapViewer.InvokeRequired)
        {
            ShowViewerHandler show = new ShowViewerHandler(ShowViewer);
            this.Invoke(show);
        }
        else
        {
            MapViewer.Visible = true;
        }
    }
    private void HideViewer()
    {
        if (MapViewer.InvokeRequired)
        {
            HideViewerHandler hide = new HideViewerHandler(HideViewer);
            this.Invoke(hide);
        }
        else
        {
            MapViewer.Visible = false;
        }
    }
    /// <summary>
    /// Returns the input unchanged when the viewer already uses GeographicCoordinateSystem;
    /// otherwise converts it through MapCoordinateSystem.FromCS with GeographicCoordinateSystem as
    /// the source.
    /// </summary>
    private TGIS_Point ConvertToViewerPoint(double x, double y)
    {
        TGIS_Point p = new TGIS_Point(x, y);
        TGIS_Point p2 = new TGIS_Point();
        if (MapViewer.InvokeRequired)
        {
            ConvertPointHandler convert = new ConvertPointHandler(ConvertToViewerPoint);
            // Invoke returns the delegate's result as object, so the point is cast back from it.
            p2 = (TGIS_Point)this.Invoke(convert, new object[] { x, y });
        }
        else
        {
            if (MapViewer.CS == GeographicCoordinateSystem)
                p2 = p;
            else
                p2 = MapCoordinateSystem.FromCS(GeographicCoordinateSystem, p);
        }
        return p2;
    }
    private void HandleViewerMouseUp(object sender, MouseEventArgs e)
    {
        // Releasing the button ends any press state and restores the default cursor.
        this.MousePressed = false;
        this.Cursor = Cursors.Default;
    }

    private void HandleFormClosed(object sender, FormClosedEventArgs e)
    {
        
    }

    private void HandleFormLoad(object sender, EventArgs e)
    {
    }

    private void HandleResultRowSelected(object sender, EventArgs e)
    {
        try
        {
            // Takes the first cell of the first selected row as the name. With no selected row or
            // an empty cell, the indexing or ToString throws and the catch ignores it, so the
            // detail boxes keep their old text.
            ShowLayerDetails(SensorGrid.Rows[SensorGrid.SelectedRows[0].Index].Cells[0].Value.ToString());
        }
        catch
        {
        }
    }

    private void HandleSavePositionClicked(object sender, EventArgs e)
    {
        SaveViewState();
    }

    private int PopulateResultGrid(string tabela, string kriterium, string tp, string nagore, string redosled, string predmet, string pole)
    {
        // The grid is hidden while it is rebuilt; the early returns below leave it hidden and
        // empty.
        FilterGrid.Rows.Clear();
        FilterGrid.Visible = false;
        int rows = 0;
        if (predmet == string.Empty)
            return rows;

        string queryIzbor, queryPocetok, queryTip;
        string queryKriterim = string.Empty;
        string prvaKolona, vtoraKolona, vtorRedosled;
        bool soBroevi = false;

        // tabela picks one of four query setups. Only the first adds filter pieces from kriterium,
        // tp and nagore, and only it sets soBroevi, which stores x and y as numbers. Any other
        // tabela returns 0.
        if (tabela == CallerCheck.az(968691390))
        {
            queryIzbor = CallerCheck.az(968697753);
            if (kriterium == CallerCheck.az(968697547))
            {
                if (tp == string.Empty && nagore == string.Empty)
                    queryKriterim = CallerCheck.az(968697699);
                else
                    queryKriterim = CallerCheck.az(968697613);
            }
            if (tp == CallerCheck.az(968697564))
            {
                if (nagore == string.Empty)
                    queryKriterim += CallerCheck.az(968697646);
                else
                    queryKriterim += CallerCheck.az(968702153);
            }
            if (nagore == CallerCheck.az(968697568))
                queryKriterim += CallerCheck.az(968702185);
            queryPocetok = CallerCheck.az(968702658);
            prvaKolona = CallerCheck.az(968696925);
            vtoraKolona = CallerCheck.az(968702023);
            vtorRedosled = CallerCheck.az(968693734);
            queryTip = redosled == vtorRedosled ? CallerCheck.az(968702115) : CallerCheck.az(968702089);
            soBroevi = true;
        }
        else if (tabela == CallerCheck.az(968691274))
        {
            queryIzbor = CallerCheck.az(968702033);
            queryPocetok = CallerCheck.az(968702703);
            prvaKolona = CallerCheck.az(968697207);
            vtoraKolona = CallerCheck.az(968702431);
            vtorRedosled = CallerCheck.az(968697589);
            queryTip = redosled == vtorRedosled ? CallerCheck.az(968702007) : CallerCheck.az(968701977);
        }
        else if (tabela == CallerCheck.az(968691264))
        {
            queryIzbor = CallerCheck.az(968702448);
            queryPocetok = CallerCheck.az(968702703);
            prvaKolona = CallerCheck.az(968697116);
            vtoraKolona = CallerCheck.az(968702318);
            vtorRedosled = CallerCheck.az(968697589);
            queryTip = redosled == vtorRedosled ? CallerCheck.az(968702294) : CallerCheck.az(968702392);
        }
        else if (tabela == CallerCheck.az(968692466))
        {
            queryIzbor = CallerCheck.az(968702332);
            queryPocetok = CallerCheck.az(968702703);
            // This setup has no first column, so the first grid cell stays empty on every row and
            // the pole match falls back to vtoraKolona.
            prvaKolona = null;
            vtoraKolona = CallerCheck.az(968697541);
            vtorRedosled = CallerCheck.az(968697589);
            queryTip = CallerCheck.az(968702250);
        }
        else
        {
            return rows;
        }

        string kolona = string.Empty;
        // pole picks the column the search term is matched against; a value matching neither
        // branch leaves kolona empty.
        if (pole == CallerCheck.az(968692513))
            kolona = prvaKolona ?? vtoraKolona;
        else if (pole == CallerCheck.az(968693734))
            kolona = vtoraKolona;

        // Single quotes in predmet are doubled so the term stays one SQL literal: it's becomes
        // it''s.
        string querySQLite = queryIzbor + queryKriterim
            + queryPocetok + kolona + CallerCheck.az(968702678) + predmet.Replace("'", "''") + CallerCheck.az(968702692)
            + queryTip;
        using (SQLiteCommand komanda = new SQLiteCommand(querySQLite, Database))
        using (SQLiteDataReader reader = komanda.ExecuteReader())
        {
            while (reader.Read())
            {
                string prva = prvaKolona == null ? string.Empty : reader[prvaKolona].ToString();
                string vtora = reader[vtoraKolona].ToString();
                string x = reader[CallerCheck.az(968699896)].ToString();
                string y = reader[CallerCheck.az(968699785)].ToString();
                // double.Parse uses the current culture and throws on a value it cannot read;
                // nothing in this method catches that.
                if (soBroevi)
                    FilterGrid.Rows.Add(prva, vtora, double.Parse(x), double.Parse(y));
                else
                    FilterGrid.Rows.Add(prva, vtora, x, y);
                rows++;
            }
        }

        // redosled sorts ascending by the first or the second grid column; any other value keeps
        // the order the rows were read in.
        if (redosled == CallerCheck.az(968692513))
            FilterGrid.Sort(FilterGrid.Columns[0], ListSortDirection.Ascending);
        else if (redosled == vtorRedosled)
            FilterGrid.Sort(FilterGrid.Columns[1], ListSortDirection.Ascending);
        // The first row becomes current only when at least one row was read.
        if (rows > 0)
            FilterGrid.CurrentCell = FilterGrid.Rows[0].Cells[0];
        FilterGrid.Visible = true;
        return rows;
    }
    private int FillLayerTable(string tabela, string kriterium, string tp, string nagore, double dx, double dy, int r)
    {
        // Table and grid are emptied first so rows from an earlier search do not mix with the new
        // result.
        SensorTable.Clear();
        SensorGrid.DataSource = null;
        SensorGrid.Rows.Clear();
        string querySelect = "", queryKriterim = "", queryPriblizno = "", queryNagore = "";
        int rows = 0;
        querySelect = CallerCheck.az(968697753);
        if (tabela == CallerCheck.az(968697547)) 
        {
            if (kriterium == string.Empty && tp == string.Empty)
                queryKriterim = CallerCheck.az(968697699);
            else
                queryKriterim = CallerCheck.az(968697613);
        }
       
        if (kriterium == CallerCheck.az(968697564))
        {
            if (tp == string.Empty)
                queryKriterim += CallerCheck.az(968697646);
            else
                queryKriterim += CallerCheck.az(968702153);
        }
        if (tp == CallerCheck.az(968697568))           
            queryKriterim += CallerCheck.az(968702185);

       
        // The position filter is added only when both dx and dy are non-zero. For dx 21.4, dy 41.9
        // and r 1 the ranges are 20.4 to 22.4 and 40.9 to 42.9. InvariantCulture keeps the decimal
        // separator a dot in the SQL.
        if (dx != 0 && dy != 0)
        {
            queryPriblizno = CallerCheck.az(968696858) +
                (dx - r).ToString(InvariantCulture) + CallerCheck.az(968696883) +
                (dx + r).ToString(InvariantCulture);
            queryNagore = CallerCheck.az(968697288) +
                (dy - r).ToString(InvariantCulture) + CallerCheck.az(968697312) +
                (dy + r).ToString(InvariantCulture);
        }

        string queryTip = string.Empty;
        // The first value and any unrecognised value give the same ordering piece; only the second
        // value gives the other one.
        if (nagore == CallerCheck.az(968692513))
        {
            queryTip = CallerCheck.az(968702089);
        }
        else if (nagore == CallerCheck.az(968697589))
        {
            queryTip = CallerCheck.az(968702115);
        }
        else
        {
            queryTip = CallerCheck.az(968702089);
        }
        string querySQLite = querySelect
            + queryKriterim + queryPriblizno + queryNagore + queryTip;
        using (SQLiteDataAdapter pa = new SQLiteDataAdapter(querySQLite, Database))
        {
            // Fill returns the number of rows added to SensorTable, which becomes the return
            // value.
            rows = pa.Fill(SensorTable);
        }

        // Binding through SensorTable.DefaultView lets the row finders below sort that view and
        // move SensorBinding.Position.
        SensorBinding.DataSource = SensorTable.DefaultView;
        SensorGrid.DataSource = SensorBinding;
        // Hiding columns 2 and 3 needs the query to return at least four columns.
        SensorGrid.Columns[2].Visible = false;
        SensorGrid.Columns[3].Visible = false;
        return rows;
    }

    private void SelectRowByName(string ime)
    {
        // Select filters by the name, quotes doubled, and orders matches by one column;
        // GetUpperBound(0) >= 0 means at least one row matched.
        DataRow[] najdeni = SensorTable.Select(CallerCheck.az(968702717) + ime.Replace("'", "''") + CallerCheck.az(968702692), CallerCheck.az(968696925));
        if (najdeni.GetUpperBound(0) >= 0)
        {
            // DataView.Find searches on the Sort column, so Sort is set first. The first match's
            // value is then looked up, and its view index becomes the binding position, which
            // moves SensorGrid's current row.
            SensorTable.DefaultView.Sort = CallerCheck.az(968696925);
            SensorBinding.Position = SensorTable.DefaultView.Find(najdeni[0][CallerCheck.az(968696925)].ToString());
        }
    }

    private void SelectRowByTitle(string naslov)
    {
        // Same steps as SelectRowByName, on a different column.
        DataRow[] najdeni = SensorTable.Select(CallerCheck.az(968702602) + naslov.Replace("'", "''") + CallerCheck.az(968702692), CallerCheck.az(968702023));
        if (najdeni.GetUpperBound(0) >= 0)
        {
            SensorTable.DefaultView.Sort = CallerCheck.az(968702023);
            SensorBinding.Position = SensorTable.DefaultView.Find(najdeni[0][CallerCheck.az(968702023)].ToString());
        }
    }

    private void ShowLayerDetails(string ime)
    {
        NotesBox.Clear();
        LogBox.Clear();
        // naizmenicno flips between 0 and 1, so rows 1, 3 and 5 go to NotesBox and rows 2 and 4 to
        // LogBox.
        int naizmenicno = 0;
        using (SQLiteCommand komanda = new SQLiteCommand(CallerCheck.az(968702637) + ime.Replace("'", "''") + CallerCheck.az(968702571), Database))
        using (SQLiteDataReader reader = komanda.ExecuteReader())
        {
            while (reader.Read())
            {
                // Each line joins two columns of the row, with fixed strings between and after
                // them.
                string red = reader[CallerCheck.az(968702477)].ToString() + CallerCheck.az(968696246) + reader[CallerCheck.az(968702415)].ToString() + CallerCheck.az(968702482);
                if (naizmenicno == 0)
                {
                    NotesBox.AppendText(red);
                    naizmenicno++;
                }
                else
                {
                    LogBox.AppendText(red);
                    naizmenicno--;
                }
            }
        }
    }

    private string GetFeatureNameAt(double x, double y)
    {
        string ime = string.Empty;
        string queryIzbor = CallerCheck.az(968702490);
        // The search box reaches 0.06 on each side of the point: x 21.50 gives 21.44 to 21.56.
        string queryX = CallerCheck.az(968697180) + (x - 0.06).ToString(InvariantCulture)
            + CallerCheck.az(968696883) + (x + 0.06).ToString(InvariantCulture);
        string queryY = CallerCheck.az(968697288) + (y - 0.06).ToString(InvariantCulture)
            + CallerCheck.az(968697312) + (y + 0.06).ToString(InvariantCulture);
        using (SQLiteCommand komanda = new SQLiteCommand(queryIzbor + queryX + queryY, Database))
        using (SQLiteDataReader reader = komanda.ExecuteReader())
        {
            // Every matching row overwrites ime, so the last row read wins; with no match the
            // empty string is returned.
            while (reader.Read())
            {
                ime = reader[CallerCheck.az(968696925)].ToString();
            }
        }
        return ime;
    }

    protected override void Dispose(bool disposing)
    {
        // Components is disposed only on an explicit dispose, before the base form releases its
        // own resources.
        if (disposing && Components != null)
        {
            Components.Dispose();
        }
        base.Dispose(disposing);
    }
}
