/*
 * Builds and refreshes the map's vector layers from a SQLite database and keeps the vehicle
 * marker, view rotation and saved route drawn around the current home position.
 * UpdateVisibleLayers is the hub: it drops and recreates each optional layer for a window of plus
 * or minus two degrees around the rounded home position, and the Load methods fill those layers by
 * querying that same window. DrawAtHeading, RotateView, DrawFrame and SetMarkerRotation move the
 * marker and centre or rotate the view on each refresh. The RebuildingLayers flag is set while
 * layers are replaced so that marker updates and timed redraws pause until the rebuild ends. Route
 * legs read by LoadSegments are drawn as magenta arcs by DrawSegment and feed the target fields
 * that RedrawIfReady uses for pace.
 */
using System;
using System.Data.SQLite;
using System.Drawing;
using System.Windows.Forms;
using TatukGIS.NDK;
using PerpetuumSoft.Instrumentation.Model;

public sealed partial class MapForm : Form
{



    /// <summary>
    /// Creates a vector layer with one text field "f" and adds it to the viewer, with markers and
    /// labels in ErrorBackColor. UpdateVisibleLayers calls it only when ShowToolbar and IsRecording
    /// are both set, and only after deleting any earlier LabelLayer, so the viewer holds at most
    /// one layer from this method at a time.
    /// </summary>
    private void AddPrimaryLabelLayer()
    {
        LabelLayer = new TGIS_LayerVector();
        LabelLayer.Name = "r";
        LabelLayer.AddField("f", TGIS_FieldType.String, 100, 0);
        LabelLayer.Params.Marker.Style = TGIS_MarkerStyle.TriangleUp;
        LabelLayer.Params.Marker.Color = ErrorBackColor;
        LabelLayer.Params.Marker.Size = NormalBorderWidth * -1;
        // Duplicate labels are turned off and the label allocator is disabled, so placement
        // follows only the two Position flags below.
        LabelLayer.Params.Labels.Duplicates = false;
        LabelLayer.Params.Labels.FontColor = ErrorBackColor;
        LabelLayer.Params.Labels.Color = ErrorBackColor;
        LabelLayer.Params.Labels.Position = TGIS_LabelPositions.MiddleLeft | TGIS_LabelPositions.MiddleRight;
        LabelLayer.Params.Labels.Font = new System.Drawing.Font(LabelFontFamily, StatusRadiusX);
        LabelLayer.Params.Labels.Allocator = false;
        LabelLayer.Params.Labels.SmartSize = 0;
        LabelLayer.CachedPaint = false;
        // The layer takes the viewer's coordinate system, so points built with
        // ConvertToViewerPoint land in the same space as the rest of the map.
        LabelLayer.CS = MapViewer.CS;
        // Label text comes from OnPaintShapeLabel, which copies each shape's "f" field into the
        // label value just before the label is drawn.
        LabelLayer.PaintShapeLabel += new TGIS_PaintShapeEvent(OnPaintShapeLabel);
        LabelLayer.Extent = DefaultExtent;
        MapViewer.Add(LabelLayer);
    }

    /// <summary>
    /// Same configuration as AddPrimaryLabelLayer but uses CautionBackColor and assigns RouteLayer.
    /// UpdateVisibleLayers calls it after CreateSecondaryLineLayer, and LoadLabelShapes("f", ...)
    /// then fills it.
    /// </summary>
    private void AddSecondaryLabelLayer()
    {
        RouteLayer = new TGIS_LayerVector();
        RouteLayer.Name = "t";
        RouteLayer.AddField("f", TGIS_FieldType.String, 100, 0);
        RouteLayer.Params.Marker.Style = TGIS_MarkerStyle.TriangleUp;
        RouteLayer.Params.Marker.Color = CautionBackColor;
        RouteLayer.Params.Marker.Size = NormalBorderWidth * -1;
        RouteLayer.Params.Labels.Duplicates = false;
        RouteLayer.Params.Labels.FontColor = CautionBackColor;
        RouteLayer.Params.Labels.Color = CautionBackColor;
        RouteLayer.Params.Labels.Position = TGIS_LabelPositions.MiddleLeft | TGIS_LabelPositions.MiddleRight;
        RouteLayer.Params.Labels.Font = new System.Drawing.Font(LabelFontFamily, StatusRadiusX);
        RouteLayer.Params.Labels.Allocator = false;
        RouteLayer.Params.Labels.SmartSize = 0;
        RouteLayer.CachedPaint = false;
        RouteLayer.CS = MapViewer.CS;
        RouteLayer.PaintShapeLabel += new TGIS_PaintShapeEvent(OnPaintShapeLabel);
        RouteLayer.Extent = DefaultExtent;
        MapViewer.Add(RouteLayer);
    }

    /// <summary>
    /// Adds one magenta two-point arc from the start coordinate to the end coordinate on the layer
    /// that BaseLayer names. If the view is rotated, the refresh timer is stopped and the view is
    /// forced north-up while the points are added, then the rotation at Heading is restored and the
    /// timer restarted. The panel is shown and the viewer updated at the end.
    /// </summary>
    private void DrawSegment(double startLatitude, double startLongitude, double endLatitude, double endLongitude)
    {
        // Records whether the north-up switch was made here, so the rotation and timer are
        // restored only in that case.
        bool paused = false;
        if (NorthUp == false)
        {
            paused = true;
            RefreshTimer.Stop();
            NorthUp = true;
            RotateView(HomeLatitude, HomeLongitude, 0, true);
            // DrawFrame calls UpdateVisibleLayers(false), so this step can trigger a full layer
            // rebuild before the arc is created.
            DrawFrame(HomeLatitude, HomeLongitude, Heading, true, false);
        }
        // The line goes on the overlay layer BaseLayer, so this throws if that layer is absent.
        TGIS_Shape shape = ((TGIS_LayerVector)(MapViewer.Get(BaseLayer.Name))).CreateShape(TGIS_ShapeType.Arc);
        shape.Params.Line.Color = System.Drawing.Color.Magenta;
        shape.Params.Line.Width = -2;
        // Points are added between Lock(Extent) and Unlock; the arc has one part holding exactly
        // two points.
        shape.Lock(TGIS_Lock.Extent);
        shape.AddPart();
        // ConvertToViewerPoint takes longitude first, so the latitude and longitude arguments are
        // swapped here.
        shape.AddPoint(ConvertToViewerPoint(startLongitude, startLatitude));
        shape.AddPoint(ConvertToViewerPoint(endLongitude, endLatitude));
        shape.Unlock();

        // NorthUp must be set back to false before RotateView, because RedrawIfReady and
        // DrawAtHeading use NorthUp to choose between recentring and rotating.
        if (paused == true)
        {
            NorthUp = false;
            RotateView(HomeLatitude, HomeLongitude, Heading, true);
            RefreshTimer.Start();
        }
        MapViewer.Update();
        SettingsPanel.Visible = true;
    }

    /// <summary>
    /// Opens its own connection to the database file at AppDataFolder and reads every row of
    /// segment id segmentId in pid order. Each consecutive pair of rows is drawn with DrawSegment,
    /// so n rows give n − 1 arcs and a single row draws nothing. With showRoute true, it also sets
    /// the leg start and target from the first two rows and computes pace. UpdateVisibleLayers
    /// calls it with showRoute false to redraw the active route after a rebuild.
    /// </summary>
    private void LoadSegments(string segmentId, bool showRoute)
    {
        int rowCount = 0;
        string query;
        SQLiteDataReader reader;
        // With FailIfMissing=False, System.Data.SQLite creates an empty database file if none
        // exists, and ForeignKeys=True turns on foreign key enforcement for this connection.
        SQLiteConnection connection = new SQLiteConnection("Data Source=" + AppDataFolder + "; Version=3; FailIfMissing=False; ForeignKeys=True;");
        try
        {
            string latitudeText = string.Empty;
            string longitudeText = string.Empty;
            double latitude = 0;
            double longitude = 0;
            double previousLatitude = 0;
            double previousLongitude = 0;

            connection.Open();

            query = "SELECT s.pid,";
            query = query + " s.lat, s.lng, s.n";
            query += " FROM segment s";


            query += " WHERE s.sid = @sid";
            query += " ORDER BY s.pid";
            SQLiteCommand command = new SQLiteCommand(query, connection);
            try
            {
                command.Parameters.AddWithValue("@sid", segmentId);
                reader = command.ExecuteReader();
                try
                {
                    // Rows come in pid order, so each arc joins a point to the one read just
                    // before it.
                    while (reader.Read())
                    {
                        latitudeText = reader["lat"].ToString();
                        longitudeText = reader["lng"].ToString();
                        rowCount++;
                        // The first row only seeds previousLatitude and previousLongitude.
                        // Example: rows A, B, C draw A–B on row two and B–C on row three.
                        if (rowCount > 1)
                        {
                            latitude = Convert.ToDouble(latitudeText);
                            longitude = Convert.ToDouble(longitudeText);
                            DrawSegment(previousLatitude, previousLongitude, latitude, longitude);
                        }

                        previousLatitude = Convert.ToDouble(latitudeText);
                        previousLongitude = Convert.ToDouble(longitudeText);
                    }

                }
                finally
                {
                    if (reader != null) reader.Dispose();
                }
            }
            finally
            {
                command.Dispose();
            }
            // The query is rerun to read the first two rows: row one fills the leg's start, row two
            // fills the target and the target line is drawn from row one to row two.
            if (showRoute == true)
            {
                // The counter is reset because the second pass uses the same rowCount logic with a
                // fresh reader on the same open connection.
                rowCount = 0;
                SQLiteCommand routeCommand = new SQLiteCommand(query, connection);
                try
                {
                    routeCommand.Parameters.AddWithValue("@sid", segmentId);
                    SQLiteDataReader routeReader = routeCommand.ExecuteReader();
                    try
                    {
                        while (routeReader.Read())
                        {
                            rowCount++;
                            if (rowCount > 1)
                            {
                                TargetLatitude = Convert.ToDouble(routeReader["lat"].ToString());
                                TargetLongitude = Convert.ToDouble(routeReader["lng"].ToString());
                                TargetName = routeReader["n"].ToString();
                                if (rowCount == 2)
                                {
                                    ComputeAndShowPace(LegStartName, TargetName, LegStartLatitude, LegStartLongitude, TargetLatitude, TargetLongitude, GroundSpeed);
                                    // Returning here stops after row two; the enclosing finally
                                    // blocks still dispose the reader, command and connection.
                                    return;
                                }
                            }
                            LegStartLatitude = Convert.ToDouble(routeReader["lat"].ToString());
                            LegStartLongitude = Convert.ToDouble(routeReader["lng"].ToString());
                            LegStartName = routeReader["n"].ToString();
                        }
                        // Reached only when fewer than two rows exist. With one row, the LegStart
                        // fields hold that row, the target fields are left as they were, and no
                        // pace is computed.
                        return;
                    }
                    finally
                    {
                        if (routeReader != null) routeReader.Dispose();
                    }
                }
                finally
                {
                    routeCommand.Dispose();
                }
            }
        }
        finally
        {
            connection.Dispose();
        }
    }

    /// <summary>
    /// Looks up rows of the segment table matching both segmentId and trackId on a connection of
    /// its own. The first row returned sets TargetLatitude, TargetLongitude and TargetName, and the
    /// method returns true. Any later rows are counted but ignored. It returns false and leaves the
    /// target fields untouched when nothing matches.
    /// </summary>
    private bool FindMatchingRecord(string segmentId, string trackId)
    {
        int rowCount = 0;
        bool found = false;
        SQLiteConnection connection = new SQLiteConnection("Data Source=" + AppDataFolder + "; Version=3; FailIfMissing=False; ForeignKeys=True;");
        try
        {
            connection.Open();

            SQLiteCommand command = new SQLiteCommand("SELECT s.pid,"
            + " s.lat, s.lng, s.n"
            + " FROM segment s"
            + " WHERE s.sid = @sid"
            + " AND s.tid = @tid", connection);
            try
            {
                command.Parameters.AddWithValue("@sid", segmentId);
                command.Parameters.AddWithValue("@tid", trackId);
                SQLiteDataReader reader = command.ExecuteReader();
                try
                {
                    while (reader.Read())
                    {
                        rowCount++;
                        // The query has no ORDER BY, so the row that counts as first is whichever
                        // one SQLite returns first.
                        if (rowCount == 1)
                        {
                            TargetLatitude = Convert.ToDouble(reader["lat"].ToString());
                            TargetLongitude = Convert.ToDouble(reader["lng"].ToString());
                            TargetName = reader["n"].ToString();

                            found = true;
                        }
                    }

                }
                finally
                {
                    if (reader != null) reader.Dispose();
                }
            }
            finally
            {
                command.Dispose();
            }
        }
        finally
        {
            connection.Dispose();
        }
        return found;
    }

    /// <summary>
    /// Shared paint handler for both label layers. It copies the shape's "f" field into the layer's
    /// label value and then draws that one label, so each shape shows its own text even though the
    /// value lives on the layer. Any exception, such as a shape without that field, is swallowed so
    /// the remaining labels still paint.
    /// </summary>
    private void OnPaintShapeLabel(object sender, TGIS_PaintShapeEventArgs e)
    {
        try
        {
            TGIS_Shape shape = e.Shape;
            shape.Layer.Params.Labels.Value = shape.GetField("f").ToString();
            shape.DrawLabel();
        }
        catch
        {
        }
    }



    /// <summary>
    /// Removes every shape from BaseLayer and resets the leg, target and route state, then hides
    /// the settings and export panels. After this, RedrawIfReady stops computing pace because
    /// TargetLatitude is 0, and UpdateVisibleLayers no longer redraws a leg or route.
    /// </summary>
    private void ClearSession()
    {
        // The viewer is locked while shapes are deleted, so it does not repaint between deletions.
        MapViewer.Lock();
        TGIS_Shape shape = BaseLayer.FindFirst();
        while (shape != null)
        {
            // Each shape is made editable before Delete, and the next shape is fetched from the
            // layer's FindFirst/FindNext cursor after the deletion.
            shape.MakeEditable();
            shape.Delete();
            shape = BaseLayer.FindNext();
        }
        MapViewer.Unlock();
        TargetLatitude = 0;
        TargetLongitude = 0;
        LegStartName = string.Empty;
        TargetName = string.Empty;
        HasSelection = false;
        RouteActive = false;
        ActiveRoute = string.Empty;
        ActiveLeg = string.Empty;
        SettingsPanel.Visible = false;
        ExportPanel.Visible = false;
    }

    /// <summary>
    /// Rebuilds the layer set when force is true or when the home position comes within one degree
    /// of the current window's edge. It returns true only when a rebuild happened. The window is
    /// four degrees square around the rounded home position, and every Load call below queries that
    /// same window by passing the same rounded centre.
    /// </summary>
    private bool UpdateVisibleLayers(bool force)
    {
        bool updated = false;
        if (force == false)
        {
            // Example: with limits from a centre of 45 (North 47, South 43), home latitude 45.3
            // passes, because 46.3 < 47 and 44.3 > 43. Home latitude 46.0 forces a rebuild,
            // because 47 >= 47. On the first call the limits are whatever the fields hold.
            if (HomeLatitude + 1 >= NorthLimit || HomeLatitude - 1 <= SouthLimit || HomeLongitude + 1 >= EastLimit || HomeLongitude - 1 <= WestLimit)
            {
                force = true;
            }
        }
        if (force)
        {
            // RebuildingLayers stays true during the rebuild so SetMarkerRotation and RedrawIfReady
            // skip work while layers are being replaced, and it is reset to false at the end.
            RebuildingLayers = true;
            // Math.Round uses banker's rounding by default, so 45.5 becomes 46 and 44.5 becomes
            // 44. The same rounded value is what the Load methods receive.
            NorthLimit = System.Math.Round(HomeLatitude) + 2;
            SouthLimit = System.Math.Round(HomeLatitude) - 2;
            EastLimit = System.Math.Round(HomeLongitude) + 2;
            WestLimit = System.Math.Round(HomeLongitude) - 2;

            // The overlay and base layers are removed here and recreated only near the end, after
            // all feature layers, so they end up added to the viewer after them.
            if (OverlayLayer != null)
            {
                MapViewer.Delete(OverlayLayer.Name);
                OverlayLayer = null;
            }

            if (BaseLayer != null)
            {
                MapViewer.Delete(BaseLayer.Name);
                BaseLayer = null;
            }

            // Each optional layer follows the same pattern: delete any existing instance, then
            // either recreate and reload it when its Show flag is set or leave it null. A layer's
            // Active flag is set from a separate setting, so a rebuilt layer can exist but stay
            // hidden.
            if (ShowNorthArrow == true)
            {
                if (PointsLayer != null)
                {
                    MapViewer.Delete(PointsLayer.Name);
                    PointsLayer = null;
                }

                CreatePointLabelLayer();
                LoadPointShapes(System.Math.Round(HomeLatitude), System.Math.Round(HomeLongitude));
                PointsLayer.Active = ShowSideMargin;
            }
            else
            {
                if (PointsLayer != null)
                {
                    MapViewer.Delete(PointsLayer.Name);
                    PointsLayer = null;
                }
            }

            if (ShowCoordinates == true)
            {
                if (BoundaryLayer != null)
                {
                    MapViewer.Delete(BoundaryLayer.Name);
                    BoundaryLayer = null;
                }

                CreateSymbolLabelLayer();
                LoadBoundaryShapes(System.Math.Round(HomeLatitude), System.Math.Round(HomeLongitude));
                BoundaryLayer.Active = ShowCoordinates2;
            }
            else
            {
                if (BoundaryLayer != null)
                {
                    MapViewer.Delete(BoundaryLayer.Name);
                    BoundaryLayer = null;
                }
            }

            if (ShowHeader == true)
            {
                if (GridLayer2 != null)
                {
                    MapViewer.Delete(GridLayer2.Name);
                    GridLayer2 = null;
                }

                CreateCircleLabelLayer();
                LoadGridShapes(System.Math.Round(HomeLatitude), System.Math.Round(HomeLongitude));
                GridLayer2.Active = ConfigLoaded;
            }
            else
            {
                if (GridLayer2 != null)
                {
                    MapViewer.Delete(GridLayer2.Name);
                    GridLayer2 = null;
                }
            }

            // Two line layers ("e" into GridLayer and "f" into ContoursLayer) are rebuilt here,
            // each with an optional label layer. LabelLayer and RouteLayer are deleted even when
            // IsRecording is false, so they stay null unless recording is on.
            if (ShowToolbar == true)
            {
                if (GridLayer != null)
                {
                    MapViewer.Delete(GridLayer.Name);
                    GridLayer = null;
                }
                if (LabelLayer != null)
                {
                    MapViewer.Delete(LabelLayer.Name);
                    LabelLayer = null;
                }

                CreateLabeledLineLayer();
                LoadLineFeatures("e", System.Math.Round(HomeLatitude), System.Math.Round(HomeLongitude));
                GridLayer.Active = IsSimulating;
                // LoadLabelShapes runs after AddPrimaryLabelLayer because it needs LabelLayer to
                // exist.
                if (IsRecording)
                {
                    AddPrimaryLabelLayer();
                    LoadLabelShapes("e", System.Math.Round(HomeLatitude), System.Math.Round(HomeLongitude));
                    LabelLayer.Active = IsSimulating;
                }

                if (ContoursLayer != null)
                {
                    MapViewer.Delete(ContoursLayer.Name);
                    ContoursLayer = null;
                }
                if (RouteLayer != null)
                {
                    MapViewer.Delete(RouteLayer.Name);
                    RouteLayer = null;
                }

                CreateSecondaryLineLayer();
                LoadLineFeatures("f", System.Math.Round(HomeLatitude), System.Math.Round(HomeLongitude));
                ContoursLayer.Active = IsAnimating;
                if (IsRecording)
                {
                    AddSecondaryLabelLayer();
                    LoadLabelShapes("f", System.Math.Round(HomeLatitude), System.Math.Round(HomeLongitude));
                    RouteLayer.Active = IsAnimating;
                }
            }
            else
            {
                if (GridLayer != null)
                {
                    MapViewer.Delete(GridLayer.Name);
                    GridLayer = null;
                }
                if (ContoursLayer != null)
                {
                    MapViewer.Delete(ContoursLayer.Name);
                    ContoursLayer = null;
                }
                if (LabelLayer != null)
                {
                    MapViewer.Delete(LabelLayer.Name);
                    LabelLayer = null;
                }
                if (RouteLayer != null)
                {
                    MapViewer.Delete(RouteLayer.Name);
                    RouteLayer = null;
                }
            }
            if (ShowCompass == true)
            {
                if (ParcelLayer != null)
                {
                    MapViewer.Delete(ParcelLayer.Name);
                    ParcelLayer = null;
                }

                CreateLineLabelLayer();
                LoadFeatureShapes("1", System.Math.Round(HomeLatitude), System.Math.Round(HomeLongitude));
                ParcelLayer.Active = ShowStatusBar;
            }
            else
            {
                if (ParcelLayer != null)
                {
                    MapViewer.Delete(ParcelLayer.Name);
                    ParcelLayer = null;
                }
            }

            // The marker and buildings layers depend on ShowCompass as well as their own flag;
            // with ShowCompass off, both are deleted.
            if (ShowMarkerLayer && ShowCompass)
            {
                if (MarkerLayer != null)
                {
                    MapViewer.Delete(MarkerLayer.Name);
                    MarkerLayer = null;
                }

                CreateThinLineLayer();
                LoadFeatureShapes("2", System.Math.Round(HomeLatitude), System.Math.Round(HomeLongitude));
                MarkerLayer.Active = ShowStatusBar;
            }
            else
            {
                if (MarkerLayer != null)
                {
                    MapViewer.Delete(MarkerLayer.Name);
                    MarkerLayer = null;
                }
            }

            if (ShowBuildingsLayer && ShowCompass)
            {
                if (BuildingsLayer != null)
                {
                    MapViewer.Delete(BuildingsLayer.Name);
                    BuildingsLayer = null;
                }

                CreateMarkerLabelLayer();
                LoadPointFeatures(System.Math.Round(HomeLatitude), System.Math.Round(HomeLongitude));
                BuildingsLayer.Active = ShowStatusBar;
            }
            else
            {
                if (BuildingsLayer != null)
                {
                    MapViewer.Delete(BuildingsLayer.Name);
                    BuildingsLayer = null;
                }
            }

            // The saved leg and route are redrawn only after the overlay is recreated, because
            // DrawSegment adds its arcs to the layer named by BaseLayer, which was set to null
            // above.
            CreateOverlayLayer();
            if (HasSelection == true)
            {
                // Redraws the single selected leg from the stored LegStart and Target coordinates.
                DrawSegment(LegStartLatitude, LegStartLongitude, TargetLatitude, TargetLongitude);
            }
            if (RouteActive == true)
            {
                LoadSegments(ActiveRoute, false);
            }
            // CreateMarkerLayer runs last among the layer steps, and RebuildingLayers is cleared
            // only after RefreshViewer. Until then, SetMarkerRotation ignores calls.
            CreateMarkerLayer();
            RefreshViewer();
            RebuildingLayers = false;

            updated = true;
        }
        return updated;
    }

    /// <summary>
    /// Maps a level from 0 to 6 to a viewer zoom that halves at each step (0.096 / 2^level, so
    /// level 3 gives 0.012). Any other level keeps the previous ViewerZoom but still updates
    /// DisplayMode. It then applies the zoom, activates layer set DisplayMode + 1, stores the
    /// visible extent, and derives the recentring thresholds that IsPointOutsideView uses.
    /// </summary>
    private void SetZoomLevel(int level)
    {
        if (level == 0)
        {
            ViewerZoom = 0.096;
        }
        else if (level == 1)
        {
            ViewerZoom = 0.048;
        }
        else if (level == 2)
        {
            ViewerZoom = 0.024;
        }
        else if (level == 3)
        {
            ViewerZoom = 0.012;
        }
        else if (level == 4)
        {
            ViewerZoom = 0.006;
        }
        else if (level == 5)
        {
            ViewerZoom = 0.003;
        }
        else if (level == 6)
        {
            ViewerZoom = 0.0015;
        }
        DisplayMode = level;
        SetViewerZoom(ViewerZoom);
        // The active layer index is one more than the level, so level 0 activates index 1.
        SetLayerActive(DisplayMode + 1);
        VisibleXMin = MapViewer.VisibleExtent.XMin;
        VisibleXMax = MapViewer.VisibleExtent.XMax;
        VisibleYMin = MapViewer.VisibleExtent.YMin;
        VisibleYMax = MapViewer.VisibleExtent.YMax;
        // The thresholds are a tenth of the visible width and height. Example: an extent 2.0 wide
        // and 1.0 tall gives steps of 0.2 and 0.1.
        RecentreStepX = ((VisibleXMax - VisibleXMin) * 0.1);
        RecentreStepY = ((VisibleYMax - VisibleYMin) * 0.1);
    }

    /// <summary>
    /// Returns true when the given position, converted to viewer coordinates, lies at least
    /// RecentreStepX or RecentreStepY from ViewCenterX or ViewCenterY on either axis. ViewCenterX
    /// and ViewCenterY are written by DrawFrame when its updateCenter argument is true.
    /// </summary>
    private bool IsPointOutsideView(double latitude, double longitude)
    {
        double distanceY = 0;
        double distanceX = 0;
        // The axes are compared separately as absolute differences, so the test region is a
        // rectangle and not a circle.
        TGIS_Point point = ConvertToViewerPoint(longitude, latitude);
        if (point.Y > ViewCenterY)
        {
            distanceY = point.Y - ViewCenterY;
        }
        else
        {
            distanceY = ViewCenterY - point.Y;
        }
        if (point.X > ViewCenterX)
        {
            distanceX = point.X - ViewCenterX;
        }
        else
        {
            distanceX = ViewCenterX - point.X;
        }
        // A point counts as outside once it is a tenth of the visible extent from the stored
        // centre on either axis; RecentreStepX and RecentreStepY are set in SetZoomLevel.
        if (distanceY >= RecentreStepY || distanceX >= RecentreStepX)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Entry point for one position update. In north-up mode, the view recentres through DrawFrame
    /// once the position leaves the recentring box; otherwise only the marker is moved and turned
    /// to the heading. In rotated mode, RotateView handles both the view and the marker.
    /// </summary>
    private void DrawAtHeading(double latitude, double longitude, double heading)
    {
        if (NorthUp)
        {
            if (IsPointOutsideView(latitude, longitude) == true)
            {
                DrawFrame(latitude, longitude, heading, true, false);
            }
            else
            {
                SetMarkerRotation(latitude, longitude, heading, true);
            }
        }
        else
        {
            RotateView(latitude, longitude, heading, false);
        }
    }

    /// <summary>
    /// Keeps the map turned so the travel heading points up. When the heading differs from
    /// ViewHeading by more than 5 degrees, or force is set, the view is reset and re-rotated to the
    /// new heading, and the marker is drawn at angle 0. Smaller changes leave the view rotation
    /// alone and turn only the marker by the relative angle.
    /// </summary>
    private void RotateView(double latitude, double longitude, double heading, bool force)
    {
        double delta = 0.0;
        double angle = 0.0;
        // All rotation resets, marker moves and re-rotations happen between Lock and Unlock, so
        // the viewer does not repaint in the brief unrotated state.
        MapViewer.Lock();
        // The difference is a plain absolute value with no wrap at 360, so 358 versus 3 counts as
        // 355 and takes the full re-rotate path.
        double difference = ViewHeading - heading;
        if (difference < 0)
        {
            difference = difference * -1;
        }
        if (difference > 5 || force == true)
        {
            // Rotation is set to zero before the outside-view test and the marker move, so both
            // work in unrotated viewer coordinates.
            SetViewerRotation(0, CenterLatitude, CenterLongitude);
            if (IsPointOutsideView(latitude, longitude) == true)
            {
                DrawFrame(latitude, longitude, 0, true, false);
            }
            else
            {
                SetMarkerRotation(latitude, longitude, 0, true);
            }
            // The heading in degrees is negated and converted to radians (times pi/180), so a 90
            // degree heading turns the map 90 degrees the other way and the travel direction
            // points up.
            SetViewerRotation(heading * -1 * 0.017453292519943295, CenterLatitude, CenterLongitude);
            ViewHeading = heading;
        }
        else
        {
            // The marker angle is the heading relative to the current view rotation, wrapped into
            // range. Example: heading 3 with ViewHeading 358 gives delta -355, so the angle is 5.
            delta = 0.0 + (heading - ViewHeading);
            // Example: heading 10 with ViewHeading 12 gives delta −2 and angle 358. A delta of
            // exactly 0 takes this branch too and gives 360.
            if (delta >= 360)
            {
                angle = delta - 360;
            }
            else if (delta <= 0)
            {
                angle = 360 + delta;
            }
            else
            {
                angle = delta;
            }

            SetViewerRotation(0, CenterLatitude, CenterLongitude);
            if (IsPointOutsideView(latitude, longitude) == true)
            {
                DrawFrame(latitude, longitude, angle, true, false);
            }
            else
            {
                SetMarkerRotation(latitude, longitude, angle, true);
            }
            // The view is re-rotated to the stored ViewHeading, not the new heading, which keeps
            // the view fixed until the difference exceeds 5 degrees.
            SetViewerRotation(ViewHeading * -1 * 0.017453292519943295, CenterLatitude, CenterLongitude);
        }
        MapViewer.Unlock();
    }

    /// <summary>
    /// Recentres the map on a position and places the marker there. It optionally first stores the
    /// viewer's centre in ViewCenterX and ViewCenterY, then lets UpdateVisibleLayers rebuild the
    /// layers if needed, then moves the view and the marker. StartLatitude and StartLongitude are
    /// then set to the new position.
    /// </summary>
    private void DrawFrame(double latitude, double longitude, double heading, bool updateCenter, bool forceLayers)
    {
        if (updateCenter == true)
        {
            ViewCenterX = MapViewer.Center.X;
            ViewCenterY = MapViewer.Center.Y;
        }
        // The rebuild runs before the marker is moved; it clears RebuildingLayers when it ends, so
        // the SetMarkerRotation call below is not skipped.
        UpdateVisibleLayers(forceLayers);
        SetViewerCenter(latitude, longitude);
        SetMarkerRotation(latitude, longitude, heading, false);
        StartLongitude = longitude;
        StartLatitude = latitude;
        // Processes pending Windows messages before returning, so the form can repaint and handle
        // input during a run of redraws.
        System.Windows.Forms.Application.DoEvents();
    }

    /// <summary>
    /// Moves SelectedShape to the position and sets its symbol rotation to the heading in radians.
    /// The whole method does nothing while RebuildingLayers is true. With keepStart true, it first
    /// records the marker's current first point as the start coordinates; with false, the caller
    /// sets them.
    /// </summary>
    private void SetMarkerRotation(double latitude, double longitude, double heading, bool keepStart)
    {
        if (RebuildingLayers == false)
        {
            double radians = heading * 0.017453292519943295;
            // GetPoint(0, 0) is the first point of the first part, which is the marker's position
            // before it moves.
            if (keepStart == true)
            {
                StartLongitude = SelectedShape.GetPoint(0, 0).X;
                StartLatitude = SelectedShape.GetPoint(0, 0).Y;
            }
            SelectedShape.SetPosition(ConvertToViewerPoint(longitude, latitude), null, 0);
            SelectedShape.Params.Marker.SymbolRotate = radians;
        }
    }

    /// <summary>
    /// Timer or event handler that forwards to RedrawIfReady.
    /// </summary>
    private void OnRefreshRequested(object sender, EventArgs e)
    {
        RedrawIfReady();
    }

    /// <summary>
    /// Redraws at the home position and heading only when no rebuild is running and both LayersOn
    /// and PowerOn are set. When a target is set, it then recomputes pace from the current home
    /// position to the target.
    /// </summary>
    private void RedrawIfReady()
    {
        if (RebuildingLayers == false && LayersOn == true && PowerOn == true)
        {
            DrawAtHeading(HomeLatitude, HomeLongitude, Heading);
            // TargetLatitude of 0 means no target; ClearSession sets it to 0, and LoadSegments or
            // FindMatchingRecord set it.
            if (TargetLatitude != 0)
            {
                ComputeAndShowPace(LegStartName, TargetName, HomeLatitude, HomeLongitude, TargetLatitude, TargetLongitude, GroundSpeed);
            }
        }
    }

    /// <summary>
    /// Pauses refreshes and returns the view to north-up before opening the modal options dialog.
    /// After the dialog closes, it reloads settings and view settings, forces a layer rebuild, and
    /// cycles layer activation off and on. It then sets the active view and restarts the timer.
    /// </summary>
    private void ShowOptions(object sender, EventArgs e)
    {
        RefreshTimer.Stop();
        NorthUp = true;
        RotateView(HomeLatitude, HomeLongitude, 0, true);
        DrawFrame(HomeLatitude, HomeLongitude, Heading, true, false);

        PitchLabel.Text = "ag";
        OptionsForm dialog = new OptionsForm();
        dialog.ShowDialog();
        dialog.Dispose();

        // ApplySettings runs after the dialog is disposed, so it reads whatever the dialog saved.
        ApplySettings();
        LoadViewSettings();
        UpdateVisibleLayers(true);
        SetLayersActive(false);
        SetLayersActive(true);
        SetActiveView(CallerCheck.az(968690489));
        RefreshTimer.Start();
    }

    /// <summary>
    /// Loads settings and applies the footer visibility and saved view state. The refresh timer's
    /// interval is changed only when PollIntervalMs differs from the current one; the timer is
    /// disabled while the interval is set and enabled afterwards.
    /// </summary>
    private void ApplySettings()
    {
        LoadSettings();

        FooterGroup.Visible = FooterVisible;
        RestoreViewState();
        if (PollIntervalMs != RefreshTimer.Interval)
        {
            RefreshTimer.Enabled = false;
            RefreshTimer.Interval = PollIntervalMs;
            RefreshTimer.Enabled = true;
        }
    }

    /// <summary>
    /// On mouse move over the instrument widget, shows a hand cursor over any element in the listed
    /// names and removes the context menu from both the widget and the map. Over any other element,
    /// it restores the default cursor and ContextMenu on both.
    /// </summary>
    private void UpdateCursorForElement(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        Element element = InstrumentWidget.GetElementAt(e.X, e.Y);
        // Names are compared with string.Compare using culture-sensitive, case-sensitive rules;
        // the match must be exact.
        if (string.Compare(element.Name, "cv") == 0 || string.Compare(element.Name, "cw") == 0 || string.Compare(element.Name, "cx") == 0 || string.Compare(element.Name, "cs") == 0 || string.Compare(element.Name, "ct") == 0 || string.Compare(element.Name, "cu") == 0 || string.Compare(element.Name, "cp") == 0 || string.Compare(element.Name, "cq") == 0 || string.Compare(element.Name, "de") == 0 || string.Compare(element.Name, "df") == 0 || string.Compare(element.Name, "dg") == 0 || string.Compare(element.Name, "dd") == 0 || string.Compare(element.Name, "db") == 0 || string.Compare(element.Name, "dc") == 0 || string.Compare(element.Name, "cz") == 0 || string.Compare(element.Name, "da") == 0 || string.Compare(element.Name, "cy") == 0 || string.Compare(element.Name, "cz") == 0 || string.Compare(element.Name, "da") == 0 || string.Compare(element.Name, "eb") == 0 || string.Compare(element.Name, "ec") == 0 || string.Compare(element.Name, "ed") == 0 || string.Compare(element.Name, "do") == 0 || string.Compare(element.Name, "dp") == 0 || string.Compare(element.Name, "dq") == 0 || string.Compare(element.Name, "dn") == 0)
        {
            Cursor = Cursors.Hand;
            InstrumentWidget.ContextMenuStrip = null;
            MapViewer.ContextMenuStrip = null;
        }
        else
        {
            Cursor = Cursors.Default;
            InstrumentWidget.ContextMenuStrip = ContextMenu;
            MapViewer.ContextMenuStrip = ContextMenu;
        }
    }

    /// <summary>
    /// Builds polylines from segment rows whose tid equals layerId and whose points fall inside a
    /// four-degree box around the given centre. Rows are sorted by sid then pid, so the points of
    /// each sid arrive together and in order. A change of sid starts a new arc: on MarkerLayer when
    /// layerId is "2", otherwise on ParcelLayer. It uses the shared Database connection, not a
    /// connection of its own.
    /// </summary>
    private void LoadFeatureShapes(string layerId, double latitude, double longitude)
    {
        SQLiteDataReader reader;
        TGIS_Shape shape = null;
        double pointLatitude;
        double pointLongitude;
        bool isNewSegment;
        string currentSegment = string.Empty;
        isNewSegment = true;
        string query = "SELECT pid,"
                    + " lat, lng, sid"
                    + " FROM segment"
                    + " WHERE tid = @tid";
        // The bounding box filters individual points, so a segment crossing the box edge is loaded
        // only with its points inside the box.
        string latitudeRange = " AND lat BETWEEN @latMin AND @latMax";
        string longitudeRange = " AND lng BETWEEN @lngMin AND @lngMax"
                    + " ORDER BY sid, pid";

        SQLiteCommand command = new SQLiteCommand(query + latitudeRange + longitudeRange, Database);
        try
        {
            command.Parameters.AddWithValue("@tid", layerId);
            command.Parameters.AddWithValue("@latMin", latitude - 2);
            command.Parameters.AddWithValue("@latMax", latitude + 2);
            command.Parameters.AddWithValue("@lngMin", longitude - 2);
            command.Parameters.AddWithValue("@lngMax", longitude + 2);
            reader = command.ExecuteReader();
            try
            {
                while (reader.Read())
                {
                    // A row that throws shows its message in a message box, and reading continues
                    // with the next row.
                    try
                    {
                        int segmentNumber;
                        // Rows whose sid is not an integer are skipped entirely.
                        bool isNumber = int.TryParse(reader["sid"].ToString(), out segmentNumber);
                        if (isNumber)
                        {
                            if (currentSegment == reader["sid"].ToString())
                            {
                                isNewSegment = false;
                            }
                            else
                            {
                                isNewSegment = true;
                            }

                            // Example: rows (sid 7, pid 1), (7, 2), (9, 1) give an arc for sid 7
                            // with two points and then start a new arc for sid 9.
                            if (isNewSegment == true)
                            {
                                currentSegment = reader["sid"].ToString();
                                if (layerId == "2")
                                {
                                    shape = MarkerLayer.CreateShape(TGIS_ShapeType.Arc);
                                }
                                else
                                {
                                    shape = ParcelLayer.CreateShape(TGIS_ShapeType.Arc);
                                }
                                // Each new arc is locked when created and unlocked after each
                                // later point is added.
                                shape.Lock(TGIS_Lock.Extent);
                                pointLongitude = double.Parse(reader["lng"].ToString());
                                pointLatitude = double.Parse(reader["lat"].ToString());
                                shape.AddPart();
                                shape.AddPoint(ConvertToViewerPoint(pointLongitude, pointLatitude));
                            }
                            else
                            {
                                pointLongitude = double.Parse(reader["lng"].ToString());
                                pointLatitude = double.Parse(reader["lat"].ToString());
                                shape.AddPoint(ConvertToViewerPoint(pointLongitude, pointLatitude));
                                shape.SetField("f", string.Format("v", reader["sid"].ToString()));
                                shape.Unlock();
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        System.Windows.Forms.MessageBox.Show(ex.Message);
                    }
                }

                return;
            }
            finally
            {
                if (reader != null) reader.Dispose();
            }
        }
        finally
        {
            command.Dispose();
        }
    }

    /// <summary>
    /// Adds one point shape to BuildingsLayer for each tpoint row whose pid is an integer and whose
    /// position falls inside the four-degree box around the given centre. It uses the shared
    /// Database connection. A row that fails to convert or add shows a message box and reading
    /// continues.
    /// </summary>
    private void LoadPointFeatures(double latitude, double longitude)
    {
        string query = "SELECT pid,"
        + " lat, lng, n";
        string rangeFilter = " FROM tpoint"
        + " WHERE lat BETWEEN @latMin AND @latMax"
        + " AND lng BETWEEN @lngMin AND @lngMax";
        SQLiteDataReader reader;
        SQLiteCommand command;
        command = new SQLiteCommand(query + rangeFilter, Database);
        try
        {
            command.Parameters.AddWithValue("@latMin", latitude - 2);
            command.Parameters.AddWithValue("@latMax", latitude + 2);
            command.Parameters.AddWithValue("@lngMin", longitude - 2);
            command.Parameters.AddWithValue("@lngMax", longitude + 2);
            reader = command.ExecuteReader();
            try
            {
                while (reader.Read())
                {
                    double pointLatitude;
                    int pointNumber;
                    // Rows whose pid does not parse as an integer are skipped without a message.
                    bool isNumber = int.TryParse(reader["pid"].ToString(), out pointNumber);
                    if (isNumber)
                    {
                        try
                        {
                            double pointLongitude;
                            TGIS_Shape shape = BuildingsLayer.CreateShape(TGIS_ShapeType.Point);
                            shape.Lock(TGIS_Lock.Extent);
                            pointLongitude = double.Parse(reader["lng"].ToString());
                            pointLatitude = double.Parse(reader["lat"].ToString());
                            shape.AddPart();
                            shape.AddPoint(ConvertToViewerPoint(pointLongitude, pointLatitude));
                            shape.SetField("f", string.Format("w", reader["n"]).ToString());
                            shape.Unlock();
                        }
                        catch (System.Exception ex)
                        {
                            System.Windows.Forms.MessageBox.Show(ex.Message);
                        }
                    }
                }
            }
            finally
            {
                if (reader != null) reader.Dispose();
            }
        }
        finally
        {
            command.Dispose();
        }
    }

    /// <summary>
    /// Same row grouping as LoadFeatureShapes, but the arcs go to GridLayer when layerId is "e" and
    /// to ContoursLayer otherwise. UpdateVisibleLayers calls it with "e" after
    /// CreateLabeledLineLayer and with "f" after CreateSecondaryLineLayer, so the target layer
    /// exists before any shape is created.
    /// </summary>
    private void LoadLineFeatures(string layerId, double latitude, double longitude)
    {
        SQLiteDataReader reader;
        TGIS_Shape shape = null;
        double pointLatitude;
        double pointLongitude;
        bool isNewSegment;
        string currentSegment = string.Empty;
        isNewSegment = true;
        string query = "SELECT pid,"
                    + " lat, lng, sid"
                    + " FROM segment"
                    + " WHERE tid = @tid";
        string latitudeRange = " AND lat BETWEEN @latMin AND @latMax";
        string longitudeRange = " AND lng BETWEEN @lngMin AND @lngMax"
                    + " ORDER BY sid, pid";

        SQLiteCommand command = new SQLiteCommand(query + latitudeRange + longitudeRange, Database);
        try
        {
            command.Parameters.AddWithValue("@tid", layerId);
            command.Parameters.AddWithValue("@latMin", latitude - 2);
            command.Parameters.AddWithValue("@latMax", latitude + 2);
            command.Parameters.AddWithValue("@lngMin", longitude - 2);
            command.Parameters.AddWithValue("@lngMax", longitude + 2);
            reader = command.ExecuteReader();
            try
            {
                while (reader.Read())
                {
                    try
                    {
                        int segmentNumber;
                        bool isNumber = int.TryParse(reader["sid"].ToString(), out segmentNumber);
                        if (isNumber == true)
                        {
                            // Only the sid of the previous valid row is tracked, so a change of
                            // sid always starts a new arc; this relies on the ORDER BY sid, pid in
                            // the query.
                            if (currentSegment == reader["sid"].ToString())
                            {
                                isNewSegment = false;
                            }
                            else
                            {
                                isNewSegment = true;
                            }

                            if (isNewSegment == true)
                            {
                                currentSegment = reader["sid"].ToString();
                                // Any layerId other than "e" goes to ContoursLayer.
                                if (layerId == "e")
                                {
                                    shape = GridLayer.CreateShape(TGIS_ShapeType.Arc);
                                }
                                else
                                {
                                    shape = ContoursLayer.CreateShape(TGIS_ShapeType.Arc);
                                }
                                shape.Lock(TGIS_Lock.Extent);
                                pointLongitude = double.Parse(reader["lng"].ToString());
                                pointLatitude = double.Parse(reader["lat"].ToString());
                                shape.AddPart();
                                shape.AddPoint(ConvertToViewerPoint(pointLongitude, pointLatitude));
                            }
                            else
                            {
                                pointLongitude = double.Parse(reader["lng"].ToString());
                                pointLatitude = double.Parse(reader["lat"].ToString());
                                shape.AddPoint(ConvertToViewerPoint(pointLongitude, pointLatitude));
                                shape.SetField("f", string.Format("s", reader["sid"].ToString()));
                                shape.Unlock();
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        System.Windows.Forms.MessageBox.Show(ex.Message);
                    }
                }

                return;
            }
            finally
            {
                if (reader != null) reader.Dispose();
            }
        }
        finally
        {
            command.Dispose();
        }
    }
}
