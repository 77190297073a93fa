using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Text;
using System.Windows.Forms;
using TatukGIS.NDK;

/// <summary>
/// The map data file, the user's route file, and the pages and layers filled from them.
/// </summary>
public sealed partial class MapForm
{
    /// <summary>
    /// GetPrivateProfileString returns the number of characters copied. A key that is present but
    /// empty therefore counts as missing and gives null. With capacity 256, a longer value is cut
    /// to 255 characters, one place being kept for the terminating null.
    /// </summary>
    private string ReadIniValue(string section, string key, string filePath)
    {
        var capacity = 256;
        var value = new StringBuilder(capacity);
        if (GetPrivateProfileString(section, key, string.Empty, value, capacity, filePath) != 0)
        {
            return value.ToString();
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Returns false when the write fails. The Win32 call creates the file and section if they do
    /// not exist.
    /// </summary>
    private bool WriteIniValue(string section, string key, string value, string filePath)
    {
        return WritePrivateProfileString(section, key, value, filePath);
    }

    private void InitializeLayers()
    {
        // Both data files are looked for next to the program assembly, not in the current
        // directory.
        string programFolder = Path.GetDirectoryName(typeof(MapForm).Assembly.Location);
        // FailIfMissing makes Open throw when MapData.db3 is absent instead of creating an empty
        // file. This connection stays open, and BoxCommand queries run on it.
        Database = new SQLiteConnection("Data Source=" + Path.Combine(programFolder, "MapData.db3") + ";Version=3;FailIfMissing=True;");
        Database.Open();
        // The route file is made from the schema script on first start.
        if (!File.Exists(AppDataFolder))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(AppDataFolder));
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + AppDataFolder + ";Version=3;"))
            {
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand(File.ReadAllText(Path.Combine(programFolder, "Schema.sql")), connection))
                {
                    // All statements in the script text run in this one ExecuteNonQuery call.
                    command.ExecuteNonQuery();
                }
            }
        }
        // The whole Web Mercator world.
        DefaultExtent = new TGIS_Extent { XMin = -20037508.34, YMin = -20037508.34, XMax = 20037508.34, YMax = 20037508.34 };
        SetViewerBackColor(BackgroundColor);
    }

    private void LoadZoomOptions()
    {
        FillLayerTable(string.Empty, string.Empty, string.Empty, CallerCheck.az(968692513), HomeLatitude, HomeLongitude, 2);
        string nearest = GetFeatureNameAt(HomeLatitude, HomeLongitude);
        // A row is selected only when a name comes back. An empty result leaves the selection as
        // it was.
        if (nearest != string.Empty)
        {
            SelectRowByName(nearest);
        }
    }

    private void RefreshFilterGrid(string table, string field)
    {
        FilterCount = PopulateResultGrid(table, string.Empty, string.Empty, string.Empty, field, ExportNameBox.Text, field);
    }

    /// <summary>
    /// The route list: RouteCount counts its rows.
    /// </summary>
    private void LoadRouteList()
    {
        // The grid is cleared before the file is opened. If opening or reading throws, the grid is
        // left empty and RouteCount keeps its old value.
        SettingsGrid.Rows.Clear();
        using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + AppDataFolder + ";Version=3;"))
        {
            connection.Open();
            using (SQLiteCommand command = new SQLiteCommand("SELECT Name, Icon, Note FROM Route ORDER BY Name", connection))
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // A NULL column reads as DBNull, whose ToString is empty, so no cell gets a
                    // null.
                    SettingsGrid.Rows.Add(reader["Name"].ToString(), reader["Icon"].ToString(), reader["Note"].ToString());
                }
            }
        }
        RouteCount = SettingsGrid.Rows.Count;
        if (RouteCount > 0)
        {
            SettingsGrid.CurrentCell = SettingsGrid.Rows[0].Cells[0];
            UpdateRouteLabels(0);
        }
    }

    /// <summary>
    /// The places of a route in order, with their leg values from the route plan; PlaceCount
    /// counts the rows.
    /// </summary>
    private void LoadRoutePlaces(string route)
    {
        HistoryGrid.Rows.Clear();
        using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + AppDataFolder + ";Version=3;"))
        {
            connection.Open();
            // The LEFT JOIN keeps places with no matching itinerary row, and their leg cells are
            // then empty. A place matching several itinerary rows appears once for each.
            using (SQLiteCommand command = new SQLiteCommand("SELECT P.Name, P.Order_Num, I.BEARING, I.DISTANCE, I.TOTAL_DIFF, P.Lat_Loc, P.Long_Loc, P.Icon"
                + " FROM Place P LEFT JOIN Itineraire I ON I.Nom = P.Name AND I.Parent_Route = P.Icon"
                + " WHERE P.Icon = @route ORDER BY P.Order_Num", connection))
            {
                command.Parameters.AddWithValue("@route", route);
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // There are eight cells, in the column order of the SELECT. HistoryGrid's
                        // columns must follow that order.
                        object[] cells = new object[8];
                        for (int i = 0; i < 8; i++)
                        {
                            cells[i] = reader[i].ToString();
                        }
                        HistoryGrid.Rows.Add(cells);
                    }
                }
            }
        }
        PlaceCount = HistoryGrid.Rows.Count;
        if (PlaceCount > 0)
        {
            HistoryGrid.CurrentCell = HistoryGrid.Rows[0].Cells[0];
        }
    }

    /// <summary>
    /// Writes a route's places as its legs: leg 1 is the first place, and so on.
    /// </summary>
    private void WriteRouteLegs(string route)
    {
        using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + AppDataFolder + ";Version=3;"))
        {
            connection.Open();
            // The route's old segments are deleted first, so writing again replaces them instead
            // of adding duplicates.
            using (SQLiteCommand command = new SQLiteCommand("DELETE FROM segment WHERE sid = @sid", connection))
            {
                command.Parameters.AddWithValue("@sid", route);
                command.ExecuteNonQuery();
            }
            using (SQLiteCommand command = new SQLiteCommand("INSERT INTO segment (pid, sid, tid, lat, lng, n)"
                + " SELECT Order_Num, Icon, (SELECT COUNT(*) FROM Place Q WHERE Q.Icon = P.Icon AND Q.Order_Num <= P.Order_Num), Lat_Loc, Long_Loc, Name"
                + " FROM Place P WHERE Icon = @sid", connection))
            {
                command.Parameters.AddWithValue("@sid", route);
                command.ExecuteNonQuery();
            }
        }
    }

    private void DrawRouteLegs(string route)
    {
        LoadSegments(route, false);
    }

    /// <summary>
    /// The nearest page: the points of one category within the layers' two-degree box, nearest
    /// first. Airports go to RouteGrid, navigation points to WaypointGrid.
    /// </summary>
    private void ShowCategory(string category)
    {
        bool airports = category == CallerCheck.az(968691390);
        string tid = category == CallerCheck.az(968691274) ? "l" : category == CallerCheck.az(968691264) ? "k" : "g";
        // The box is centred on the position rounded to whole degrees, and Math.Round rounds
        // halves to even. For example 45.4 gives 45 and a box of 43 to 47, and 44.5 gives 44.
        // Distances below still use the unrounded position.
        double latitude = Math.Round(HomeLatitude);
        double longitude = Math.Round(HomeLongitude);
        List<object[]> rows = new List<object[]>();
        using (SQLiteCommand command = BoxCommand(airports ? "SELECT pid, lat, lng, n, '' AS f FROM tpoint WHERE" : "SELECT pid, lat, lng, n, f FROM navpoint WHERE tid = @tid AND", latitude, longitude))
        {
            if (!airports)
            {
                command.Parameters.AddWithValue("@tid", tid);
            }
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    double pointLatitude = Convert.ToDouble(reader["lat"]);
                    double pointLongitude = Convert.ToDouble(reader["lng"]);
                    double distance = Math.Round(ComputeDistance(HomeLatitude, HomeLongitude, pointLatitude, pointLongitude, DistanceUnit), 1);
                    rows.Add(airports
                        ? new object[] { reader["n"].ToString(), reader["pid"].ToString(), distance, pointLatitude, pointLongitude }
                        : new object[] { reader["n"].ToString(), reader["pid"].ToString(), reader["f"].ToString(), distance, pointLatitude, pointLongitude });
                }
            }
        }
        int distanceColumn = airports ? 2 : 3;
        // BoxCommand adds no ORDER BY, so the nearest-first order comes only from this sort.
        // List.Sort is not stable, so rows with equal rounded distances may come in any order.
        rows.Sort((a, b) => ((double)a[distanceColumn]).CompareTo((double)b[distanceColumn]));
        DataGridView grid = airports ? RouteGrid : WaypointGrid;
        grid.Rows.Clear();
        foreach (object[] row in rows)
        {
            grid.Rows.Add(row);
        }
        RouteGrid.Visible = airports;
        WaypointGrid.Visible = !airports;
        // The radio buttons take the frequency of the current row: the two NAV receivers for
        // VORs, the ADF for NDBs.
        CoordinatesLabel.Text = tid == "k" && !airports ? "NAV1" : string.Empty;
        ScaleLabel.Text = tid == "k" && !airports ? "NAV2" : string.Empty;
        NoteLabel.Text = tid == "l" && !airports ? "ADF" : string.Empty;
        NearestCount = rows.Count;
        if (NearestCount > 0)
        {
            grid.CurrentCell = grid.Rows[0].Cells[0];
        }
    }

    /// <summary>
    /// A query on the map data file limited to the two-degree box around a rounded position.
    /// </summary>
    private SQLiteCommand BoxCommand(string select, double latitude, double longitude)
    {
        // The select text must end in WHERE or AND so the box condition joins it. BETWEEN includes
        // both ends, and the range is plain arithmetic: at longitude 179 it spans 177 to 181.
        SQLiteCommand command = new SQLiteCommand(select + " lat BETWEEN @latMin AND @latMax AND lng BETWEEN @lngMin AND @lngMax", Database);
        command.Parameters.AddWithValue("@latMin", latitude - 2);
        command.Parameters.AddWithValue("@latMax", latitude + 2);
        command.Parameters.AddWithValue("@lngMin", longitude - 2);
        command.Parameters.AddWithValue("@lngMax", longitude + 2);
        return command;
    }

    private void LoadPointShapes(double latitude, double longitude)
    {
        LoadNavpointShapes("k", PointsLayer, latitude, longitude);
    }

    private void LoadBoundaryShapes(double latitude, double longitude)
    {
        LoadNavpointShapes("l", BoundaryLayer, latitude, longitude);
    }

    private void LoadGridShapes(double latitude, double longitude)
    {
        LoadNavpointShapes("g", GridLayer2, latitude, longitude);
    }

    /// <summary>
    /// Tid "e" labels the grid lines on LabelLayer, any other tid the contour lines on RouteLayer.
    /// </summary>
    private void LoadLabelShapes(string tid, double latitude, double longitude)
    {
        LoadNavpointShapes(tid, tid == "e" ? LabelLayer : RouteLayer, latitude, longitude);
    }

    private void LoadNavpointShapes(string tid, TGIS_LayerVector layer, double latitude, double longitude)
    {
        using (SQLiteCommand command = BoxCommand("SELECT pid, lat, lng, n FROM navpoint WHERE tid = @tid AND", latitude, longitude))
        {
            command.Parameters.AddWithValue("@tid", tid);
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    TGIS_Shape shape = layer.CreateShape(TGIS_ShapeType.Point);
                    shape.Lock(TGIS_Lock.Extent);
                    shape.AddPart();
                    // Longitude is passed before latitude, the same order as for the marker shape.
                    shape.AddPoint(ConvertToViewerPoint(Convert.ToDouble(reader["lng"]), Convert.ToDouble(reader["lat"])));
                    shape.SetField("f", reader["n"].ToString());
                    shape.Unlock();
                }
            }
        }
    }
}
