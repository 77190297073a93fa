/*
 * Keeps the SQLite tables behind routes and their places up to date, and turns positions into the
 * distance, bearing and time shown on the form. Each database method opens its own connection from
 * AppDataFolder and disposes it in finally, so none of them shares an open connection and none
 * runs inside a transaction. Adding a place to a route plan rebuilds that route's waypoint
 * positions, then its leg distances and bearings, then its running longitude totals, and only then
 * reloads the places. Routes are named by number and are renumbered after a delete, and the names
 * held in Route_Plan, Place and segment follow the new numbers. The rest of the file cycles keypad
 * texts, sends the bearing as a datagram, and exposes form state through paired get and set
 * methods.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Data.SQLite;
using System.Linq;

using TatukGIS.NDK;
using TatukGIS.NDK.WinForms;

using PerpetuumSoft.Framework.Drawing;
using PerpetuumSoft.Instrumentation;
using PerpetuumSoft.Instrumentation.Model;

public sealed partial class MapForm
{
    /// <summary>
    /// Adds a place at the end of the ordering for icon ObjName. DataID is stored as the place's
    /// Name, and its Order_Num is one more than the highest Order_Num for that icon. Latitude and
    /// longitude are stored as text with any comma turned into a dot.
    /// </summary>
    private void AppendPoint(string ObjName, string DataID, string LatGPS, string LongGPS)
    {
        SQLiteCommand oConnInt;
        SQLiteConnection m_dbConnection;
        SQLiteDataReader oReadInt;

        string OrderStr = string.Empty;

        // AppDataFolder is the whole Data Source, so it names the database file itself rather than
        // a folder.
        m_dbConnection = new SQLiteConnection("Data Source=" + AppDataFolder + ";Version=3;");
        try
        {
            m_dbConnection.Open();
            // Only the one row that sorts last by Order_Num is read. An icon with no places leaves
            // OrderStr empty.
            using (SQLiteCommand oCommInt = new SQLiteCommand("SELECT Order_Num FROM Place WHERE Icon = @New_Icon ORDER BY Order_Num DESC LIMIT 1", m_dbConnection))
            {
                oCommInt.Parameters.AddWithValue("@New_Icon", ObjName);
                using (oReadInt = oCommInt.ExecuteReader())
                {
                    if (oReadInt.Read())
                    {
                        OrderStr = oReadInt["Order_Num"].ToString();
                    }
                }
            }
            int CodeInt = 1;
            string CodeStr = string.Empty;
            // No place yet, or a NULL Order_Num read back as an empty string, leaves the code at 1.
            // Otherwise the new place goes one past the highest order for this icon. For example,
            // 7 gives 8.
            if (OrderStr != string.Empty)
            {
                CodeInt = int.Parse(OrderStr) + 1;
            }

            // A coordinate typed with a comma as the decimal separator, such as "48,85", is stored
            // as "48.85".
            LatGPS = LatGPS.Replace(',', '.');
            LongGPS = LongGPS.Replace(',', '.');
            CodeStr = CodeInt.ToString(InvariantCulture);

            oConnInt = new SQLiteCommand(m_dbConnection);
            // The new place starts with Checked 1, Edit_Log 0 and an empty Note_Place.
            oConnInt.CommandText = "INSERT INTO Place (Icon, Order_Num, Name, Lat_Loc, Long_Loc, Checked, Edit_Log, Note_Place) VALUES (@New_Icon, @New_1, @New_2, @New_3, @New_4, 1, 0, '');";
            oConnInt.Parameters.AddWithValue("@New_Icon", ObjName);
            oConnInt.Parameters.AddWithValue("@New_1", CodeStr);
            oConnInt.Parameters.AddWithValue("@New_2", DataID);
            oConnInt.Parameters.AddWithValue("@New_3", LatGPS);
            oConnInt.Parameters.AddWithValue("@New_4", LongGPS);

            oConnInt.ExecuteNonQuery();
            oConnInt.Dispose();
        }
        finally
        {
            m_dbConnection.Dispose();
        }
    }

    /// <summary>
    /// Inserts a place just ahead of an existing one in the icon's ordering. Unlike AppendPoint,
    /// DataID here carries that place's Order_Num as text, and PlaceName is what gets stored as
    /// Name.
    /// </summary>
    private void InsertPoint(string ObjName, string DataID, string PlaceName, string LatGPS, string LongGPS)
    {
        SQLiteConnection m_dbConnection = new SQLiteConnection("Data Source=" + AppDataFolder + ";Version=3;");
        try
        {
            m_dbConnection.Open();
            string CodeStr = string.Empty;
            // DataID must parse as a number in the invariant culture, such as "4" or "4.5". If it
            // does not, double.Parse throws, nothing is inserted, and the finally block still
            // disposes the connection.
            double CodeInt = double.Parse(DataID, InvariantCulture);
            // Subtracting 0.5 gives an Order_Num that sorts just before the given one without
            // renumbering the others. For example, "4" becomes "3.5". DataID is parsed and written
            // back with the invariant culture, as orders are stored.
            CodeInt -= 0.5;
            CodeStr = CodeInt.ToString(InvariantCulture);

            LatGPS = LatGPS.Replace(',', '.');
            LongGPS = LongGPS.Replace(',', '.');

            SQLiteCommand oConnInt = new SQLiteCommand(m_dbConnection);
            oConnInt.CommandText = "INSERT INTO Place (Icon, Order_Num, Name, Lat_Loc, Long_Loc, Checked, Edit_Log, Note_Place) VALUES (@New_Icon, @New_1, @New_2, @New_3, @New_4, 1, 0, '');";
            oConnInt.Parameters.AddWithValue("@New_Icon", ObjName);
            oConnInt.Parameters.AddWithValue("@New_1", CodeStr);
            oConnInt.Parameters.AddWithValue("@New_2", PlaceName);
            oConnInt.Parameters.AddWithValue("@New_3", LatGPS);
            oConnInt.Parameters.AddWithValue("@New_4", LongGPS);
            oConnInt.ExecuteNonQuery();
            oConnInt.Dispose();
        }
        finally
        {
            m_dbConnection.Dispose();
        }
    }

    /// <summary>
    /// Removes route DataID and everything keyed to its name, then closes the gap in the numbering
    /// and refreshes the route list.
    /// </summary>
    private void DeleteRoute(string DataID)
    {
        SQLiteConnection m_dbConnection = new SQLiteConnection("Data Source=" + AppDataFolder + ";Version=3;");
        try
        {
            m_dbConnection.Open();
            SQLiteCommand oConnInt = new SQLiteCommand(m_dbConnection);
            // The plan rows, places and legs that point at the route are deleted before the route
            // itself, so that no route renumbered into its name takes them over.
            oConnInt.CommandText = "DELETE FROM Route_Plan WHERE Parent_Route = @New_1;";
            // This one @New_1 parameter serves the plan, place and segment deletes, because only
            // CommandText changes between them.
            oConnInt.Parameters.AddWithValue("@New_1", DataID);
            oConnInt.ExecuteNonQuery();

            oConnInt.CommandText = "DELETE FROM Place WHERE Icon = @New_1;";
            oConnInt.ExecuteNonQuery();

            oConnInt.CommandText = "DELETE FROM segment WHERE sid = @New_1;";
            oConnInt.ExecuteNonQuery();

            oConnInt.CommandText = "DELETE FROM Route WHERE Name = @New_1;";
            oConnInt.Parameters.AddWithValue("@New_1", DataID);
            oConnInt.ExecuteNonQuery();
            oConnInt.Dispose();
        }
        finally
        {
            m_dbConnection.Dispose();
        }
        // RenumberRoutes runs after this connection has been disposed and opens its own, so it
        // works on the table with the deletes already done. LoadRouteList then shows the new
        // names.
        RenumberRoutes();
        LoadRouteList();
    }

    /// <summary>
    /// Creates an empty route whose Name is one past the name that sorts last in Route, or 1 when
    /// the table is empty. For example, a last name of "3" gives "4".
    /// </summary>
    private void AddRoute()
    {
        SQLiteCommand oConnInt;
        SQLiteConnection m_dbConnection;
        SQLiteDataReader oReadInt;

        string OrderStr = string.Empty;

        int CodeInt = 1;
        m_dbConnection = new SQLiteConnection("Data Source=" + AppDataFolder + ";Version=3;");
        try
        {
            m_dbConnection.Open();
            using (SQLiteCommand oCommInt = new SQLiteCommand("SELECT Name FROM Route ORDER BY Name DESC LIMIT 1", m_dbConnection))
            {
                using (oReadInt = oCommInt.ExecuteReader())
                {
                    if (oReadInt.Read())
                    {
                        OrderStr = oReadInt["Name"].ToString();
                    }
                }
            }
            // int.Parse needs the last name to be an integer string. The names written here and by
            // RenumberRoutes are integer strings.
            if (OrderStr != string.Empty)
            {
                CodeInt = int.Parse(OrderStr) + 1;
            }
            using (oConnInt = new SQLiteCommand(m_dbConnection))
            {
                oConnInt.CommandText = "INSERT INTO Route (Name, Icon, Note) VALUES (@New_Name,@New_Icon,@New_Note);";
                oConnInt.Parameters.AddWithValue("@New_Name", CodeInt.ToString());
                // Icon and Note start as empty strings, not NULL.
                oConnInt.Parameters.AddWithValue("@New_Icon", string.Empty);
                oConnInt.Parameters.AddWithValue("@New_Note", string.Empty);
                oConnInt.ExecuteNonQuery();
            }
        }
        finally
        {
            m_dbConnection.Dispose();
        }
        // The list is reloaded only after the connection has been disposed.
        LoadRouteList();
    }

    /// <summary>
    /// Adds a Route_Plan row that pairs DataID with RoutePlanName, then recomputes the stored
    /// figures for route DataID. The first column is given NULL, so its value is left to the table.
    /// </summary>
    private void AddToRoutePlan(string DataID, string RoutePlanName)
    {
        SQLiteConnection m_dbConnection = new SQLiteConnection("Data Source=" + AppDataFolder + ";Version=3;");
        try
        {
            m_dbConnection.Open();
            SQLiteCommand oConnInt = new SQLiteCommand(m_dbConnection);
            oConnInt.CommandText = "INSERT INTO Route_Plan VALUES (NULL, @New_0, @New_1);";
            oConnInt.Parameters.AddWithValue("@New_0", DataID);
            oConnInt.Parameters.AddWithValue("@New_1", RoutePlanName);
            oConnInt.ExecuteNonQuery();
            oConnInt.Dispose();
        }
        finally
        {
            m_dbConnection.Dispose();
        }
        // These writers run after the insert's connection has been disposed, and each opens its
        // own. LoadRoutePlaces comes last, so the reloaded places show the rewritten values.
        WriteWaypointPositions(DataID);
        WriteLegDistancesAndBearings(DataID);
        WriteRunningTotals(DataID);
        LoadRoutePlaces(DataID);
    }

    /// <summary>
    /// Gives the routes consecutive numeric names starting at 1 and carries each rename into
    /// Route_Plan, Place and segment. For example, names 1, 3 and 4 left after a delete become 1, 2
    /// and 3.
    /// </summary>
    private void RenumberRoutes()
    {
        SQLiteCommand oConnInt;
        SQLiteDataReader oReadInt;
        SQLiteConnection m_dbConnection;

        // i counts the rows read, so the first route becomes "1", the second "2", and so on.
        int i = 0;

        m_dbConnection = new SQLiteConnection("Data Source=" + AppDataFolder + ";Version=3;");
        try
        {
            m_dbConnection.Open();
            // Routes are renamed 1, 2, 3, ... in the order of their names, each once, so no name is
            // taken before its route is renamed. The updates use the same connection while the
            // reader is still open.
            using (oConnInt = new SQLiteCommand("SELECT Name FROM Route ORDER BY Name", m_dbConnection))
            {
                using (oReadInt = oConnInt.ExecuteReader())
                {
                    while (oReadInt.Read())
                    {
                        i++;
                        using (SQLiteCommand oCommInt = new SQLiteCommand(m_dbConnection))
                        {
                            oCommInt.CommandText = "UPDATE Route SET Name = @NEW_1 WHERE Name = @NEW_0;";
                            oCommInt.Parameters.AddWithValue("@NEW_0", oReadInt["Name"].ToString());
                            oCommInt.Parameters.AddWithValue("@NEW_1", i.ToString());
                            oCommInt.ExecuteNonQuery();

                            // Plan rows, places and legs are renamed with their route so that
                            // parent_route, Icon and sid keep pointing at it.
                            oCommInt.CommandText = "UPDATE Route_Plan SET parent_route = @NEW_1 WHERE parent_route = @NEW_0;";
                            oCommInt.Parameters.AddWithValue("@NEW_0", oReadInt["Name"].ToString());
                            oCommInt.Parameters.AddWithValue("@NEW_1", i.ToString());
                            oCommInt.ExecuteNonQuery();

                            oCommInt.CommandText = "UPDATE Place SET Icon = @NEW_1 WHERE Icon = @NEW_0;";
                            oCommInt.ExecuteNonQuery();

                            oCommInt.CommandText = "UPDATE segment SET sid = @NEW_1 WHERE sid = @NEW_0;";
                            oCommInt.ExecuteNonQuery();
                        }
                    }
                }
            }
        }
        finally
        {
            m_dbConnection.Dispose();
        }
    }

    /// <summary>
    /// Writes one row into WayPoint_Real for each place on route DataID, in ORDRE order. It makes
    /// two passes over the same query.
    /// </summary>
    private void WriteWaypointPositions(string DataID)
    {
        int i = 0;
        SQLiteConnection m_dbConnection = new SQLiteConnection("Data Source=" + AppDataFolder + ";Version=3;");
        try
        {
            m_dbConnection.Open();
            // The query joins Itineraire to Place by name and keeps only the rows whose
            // Parent_Route is DataID. Only Nom is read from its results here.
            string RouteID = "SELECT Nom, Long_Loc - lag(Long_Loc, 1,0) OVER (ORDER BY Name) AS LONG_DIFF";
            RouteID = RouteID + " from Itineraire as I INNER JOIN Place as P ON I.Nom=P.name where Parent_Route = @Route_ID";
            RouteID += " ORDER BY ORDRE;";
            string sNomValue = string.Empty;
            string sImageIndex = string.Empty;

            using (SQLiteCommand oConnInt = new SQLiteCommand(RouteID, m_dbConnection))
            {
                oConnInt.Parameters.AddWithValue("@Route_ID", DataID);
                using (SQLiteDataReader oReadInt = oConnInt.ExecuteReader())
                {
                    while (oReadInt.Read())
                    {
                        i++;
                        sNomValue = oReadInt["Nom"].ToString();
                        // In this pass any comma in the name is turned into a dot before the name
                        // is written.
                        sNomValue = sNomValue.Replace(',', '.');
                        // The first pass numbers in thousands. The first waypoint gets "1000", the
                        // third gets "3000".
                        sImageIndex = (i * 1000).ToString(InvariantCulture);

                        using (SQLiteCommand oConnInt2 = new SQLiteCommand(m_dbConnection))
                        {
                            oConnInt2.CommandText = "INSERT OR REPLACE INTO WayPoint_Real VALUES (@New_1, @New_2, @New_0);";
                            oConnInt2.Parameters.AddWithValue("@New_1", DataID);
                            oConnInt2.Parameters.AddWithValue("@New_2", sNomValue);
                            oConnInt2.Parameters.AddWithValue("@New_0", sImageIndex);
                            oConnInt2.ExecuteNonQuery();
                        }
                    }
                }
            }
            // The second pass restarts the count and writes 1, 2, 3, ... for the same names using
            // INSERT OR REPLACE. Which rows it replaces depends on the unique keys of
            // WayPoint_Real.
            i = 0;
            using (SQLiteCommand oConnInt = new SQLiteCommand(RouteID, m_dbConnection))
            {
                oConnInt.Parameters.AddWithValue("@Route_ID", DataID);
                using (SQLiteDataReader oReadInt = oConnInt.ExecuteReader())
                {
                    while (oReadInt.Read())
                    {
                        i++;
                        sNomValue = oReadInt["Nom"].ToString();
                        sImageIndex = i.ToString();

                        using (SQLiteCommand oConnInt2 = new SQLiteCommand(m_dbConnection))
                        {
                            oConnInt2.CommandText = "INSERT OR REPLACE INTO WayPoint_Real VALUES (@New_1, @New_2, @New_0);";
                            oConnInt2.Parameters.AddWithValue("@New_1", DataID);
                            oConnInt2.Parameters.AddWithValue("@New_2", sNomValue);
                            oConnInt2.Parameters.AddWithValue("@New_0", sImageIndex);
                            oConnInt2.ExecuteNonQuery();
                        }
                    }
                }
            }
        }
        finally
        {
            m_dbConnection.Dispose();
        }
    }

    /// <summary>
    /// Stores TOTAL_DIFF on each waypoint after the first: the sum of the longitude changes since
    /// the first waypoint. That sum works out to the waypoint's longitude minus the first one's.
    /// </summary>
    private void WriteRunningTotals(string DataID)
    {
        int i = 0;

        SQLiteConnection m_dbConnection = new SQLiteConnection("Data Source=" + AppDataFolder + ";Version=3;");
        try
        {
            m_dbConnection.Open();
            // lag(Long_Loc, 1, 0) returns 0 for the first row, so that row's LONG_DIFF is its
            // whole longitude. The i > 1 test keeps that value out of the sum.
            using (SQLiteCommand oConn = new SQLiteCommand("SELECT Nom, Long_Loc - lag(Long_Loc, 1,0) OVER (ORDER BY ORDRE) AS LONG_DIFF from Itineraire as I INNER JOIN Place as P ON I.Nom=P.name where Parent_Route = @Route_ID ORDER BY ORDRE;", m_dbConnection))
            {
                oConn.Parameters.AddWithValue("@Route_ID", DataID);
                decimal LONG_DIFF = 0;
                using (SQLiteDataReader rdr = oConn.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        i++;
                        if (i > 1)
                        {
                            // For longitudes 2.0, 2.5 and 3.1, the sums are 0.5 and then 1.1,
                            // stored as "0.50000" and "1.10000". The first waypoint's TOTAL_DIFF
                            // is left as it was.
                            LONG_DIFF = LONG_DIFF + Convert.ToDecimal((rdr["LONG_DIFF"].ToString()), CurrentCulture);
                        }
                        using (SQLiteCommand oConnInt = new SQLiteCommand(m_dbConnection))
                        {
                            if (i > 1)
                            {
                                oConnInt.CommandText = "UPDATE Itineraire SET TOTAL_DIFF = @NEW_0 WHERE PARENT_ROUTE = @NEW_1 AND Nom = @NEW_2;";
                                oConnInt.Parameters.AddWithValue("@NEW_0", LONG_DIFF.ToString("0.00000"));
                                oConnInt.Parameters.AddWithValue("@NEW_1", DataID);
                                oConnInt.Parameters.AddWithValue("@NEW_2", rdr["Nom"].ToString());
                                oConnInt.ExecuteNonQuery();
                            }
                        }
                    }
                }
            }
        }
        finally
        {
            m_dbConnection.Dispose();
        }
    }

    /// <summary>
    /// Records the largest latitude and the largest longitude among route DataID's places in
    /// Leg_Limit. Each query returns exactly one row, because MAX without GROUP BY yields one row
    /// even for an empty route.
    /// </summary>
    private void SaveRouteLimits(string DataID)
    {
        SQLiteCommand oConnInt;
        SQLiteConnection m_dbConnection;
        SQLiteDataReader oReadInt;
        string LatMax = string.Empty;
        string LongMax = string.Empty;

        m_dbConnection = new SQLiteConnection("Data Source=" + AppDataFolder + ";Version=3;");
        try
        {
            m_dbConnection.Open();
            using (oConnInt = new SQLiteCommand("SELECT MAX(Lat_Loc) as MAX_VAL from Itineraire as I INNER JOIN Place as P ON I.Nom=P.name where Parent_Route = @Route_ID;", m_dbConnection))
            {
                oConnInt.Parameters.AddWithValue("@Route_ID", DataID);
                using (oReadInt = oConnInt.ExecuteReader())
                {
                    oReadInt.Read();
                    // For a route with no places MAX is NULL. That is read back as an empty
                    // string, and the empty string is what gets stored.
                    LatMax = oReadInt["MAX_VAL"].ToString();
                }
            }
            using (oConnInt = new SQLiteCommand("SELECT MAX(Long_Loc) as MAX_VAL from Itineraire as I INNER JOIN Place as P ON I.Nom=P.name where Parent_Route = @Route_ID;", m_dbConnection))
            {
                oConnInt.Parameters.AddWithValue("@Route_ID", DataID);
                using (oReadInt = oConnInt.ExecuteReader())
                {
                    oReadInt.Read();
                    LongMax = oReadInt["MAX_VAL"].ToString();
                }
            }

            using (SQLiteCommand oCommInt = new SQLiteCommand(m_dbConnection))
            {
                oCommInt.CommandText = "INSERT OR REPLACE INTO Leg_Limit VALUES (@New_0, @New_1, @New_2);";
                oCommInt.Parameters.AddWithValue("@New_0", DataID);
                oCommInt.Parameters.AddWithValue("@New_1", LatMax);
                oCommInt.Parameters.AddWithValue("@New_2", LongMax);
                oCommInt.ExecuteNonQuery();
            }
        }
        finally
        {
            m_dbConnection.Dispose();
        }
    }

    /// <summary>
    /// Walks route DataID's places in ORDRE order. On each place it stores the distance and initial
    /// bearing of the leg that ends there, measured from the place before it.
    /// </summary>
    private void WriteLegDistancesAndBearings(string DataID)
    {
        SQLiteCommand oConnInt;
        SQLiteDataReader oReadInt;
        SQLiteConnection m_dbConnection;

        int i = 0;
        // _var1 holds the previous place and _var2 the current one. Both start at 0, and _var1 is
        // first set from the first row.
        double _var1LatValue = 0;
        double _var1LongValue = 0;
        double _var2LatValue = 0;
        double _var2LongValue = 0;

        decimal DISTANCE_RESULT;
        decimal BEARING_RESULT;

        m_dbConnection = new SQLiteConnection();
        try
        {
            m_dbConnection.ConnectionString = "Data Source=" + AppDataFolder + ";Version=3;";
            m_dbConnection.Open();

            using (oConnInt = new SQLiteCommand("SELECT Nom, Long_Loc, Lat_Loc from Itineraire as I INNER JOIN Place as P ON I.Nom=P.name where Parent_Route = @Route_ID ORDER BY ORDRE;", m_dbConnection))
            {
                oConnInt.Parameters.AddWithValue("@Route_ID", DataID);
                using (oReadInt = oConnInt.ExecuteReader())
                {
                    while (oReadInt.Read())
                    {
                        i++;
                        using (SQLiteCommand oComm2 = new SQLiteCommand(m_dbConnection))
                        {
                            if (i > 1)
                            {
                                _var2LatValue = Convert.ToDouble(oReadInt["Lat_Loc"].ToString());
                                _var2LongValue = Convert.ToDouble(oReadInt["Long_Loc"].ToString());

                                // The distance is in DistanceUnit, rounded to one decimal and
                                // stored with five places, so 12.34 becomes "12.30000". The
                                // bearing is rounded to whole degrees, so 87.6 becomes "88".
                                DISTANCE_RESULT = Convert.ToDecimal(Math.Round(ComputeDistance(_var1LatValue, _var1LongValue, _var2LatValue, _var2LongValue, DistanceUnit), 1));
                                BEARING_RESULT = Math.Round(Convert.ToDecimal(GeometryMath.InitialBearing(_var1LatValue, _var1LongValue, _var2LatValue, _var2LongValue)));

                                oComm2.CommandText = "UPDATE Itineraire SET DISTANCE = @NEW_2 WHERE PARENT_ROUTE = @NEW_0 AND NOM = @NEW_1;";
                                oComm2.Parameters.AddWithValue("@NEW_0", DataID);
                                oComm2.Parameters.AddWithValue("@NEW_1", oReadInt["Nom"].ToString());
                                oComm2.Parameters.AddWithValue("@NEW_2", DISTANCE_RESULT.ToString("0.00000"));
                                oComm2.ExecuteNonQuery();

                                oComm2.CommandText = "UPDATE Itineraire SET BEARING = @NEW_3 WHERE PARENT_ROUTE = @NEW_0 AND NOM = @NEW_1";
                                oComm2.Parameters.AddWithValue("@NEW_0", DataID);
                                oComm2.Parameters.AddWithValue("@NEW_1", oReadInt["Nom"].ToString());
                                oComm2.Parameters.AddWithValue("@NEW_3", BEARING_RESULT.ToString());
                                oComm2.ExecuteNonQuery();
                            }
                            else
                            {
                                // The first place has no leg before it. Its DISTANCE is set to an
                                // empty string and its BEARING is left unchanged.
                                oComm2.CommandText = "UPDATE Itineraire SET DISTANCE = '' WHERE PARENT_ROUTE = @NEW_0 AND Nom = @NEW_1;";
                                oComm2.Parameters.AddWithValue("@NEW_0", DataID);
                                oComm2.Parameters.AddWithValue("@NEW_1", oReadInt["Nom"].ToString());
                                oComm2.ExecuteNonQuery();
                            }
                            // The previous point moves on only after the updates, so the next row
                            // measures its leg from this place.
                            _var1LatValue = Convert.ToDouble(oReadInt["Lat_Loc"].ToString());
                            _var1LongValue = Convert.ToDouble(oReadInt["Long_Loc"].ToString());
                        }
                    }
                }
            }
        }
        finally
        {
            m_dbConnection.Dispose();
        }
    }

    /// <summary>
    /// Fills four settings boxes: the target name, the distance with its unit, the bearing, and the
    /// time to go.
    /// </summary>
    private void ShowResultLabels(string lblPlace, string lblMyPlace, decimal iMetricResult, decimal bearing, decimal StandardResult)
    {
        SettingsMinBox.Text = lblMyPlace;
        // Only nautical miles and kilometres write the distance, with two decimals and the
        // matching suffix. For any other unit SettingsValueBox keeps its old text.
        if (DistanceUnit == RadianApplication.Distance.Nauticalmile)
        {
            SettingsValueBox.Text = iMetricResult.ToString("0.00") + Nautics;
        }
        else if (DistanceUnit == RadianApplication.Distance.Kilometers)
        {
            SettingsValueBox.Text = iMetricResult.ToString("0.00") + Kilometres;
        }
        // A bearing of exactly 999 shows the NA text instead of a number. Any other value is shown
        // with one decimal after the Brg prefix, so 88 shows as "88.0".
        if (bearing == 999)
        {
            SettingsUnitBox.Text = NA;
        }
        else
        {
            SettingsUnitBox.Text = Brg + bearing.ToString("#0.0");
        }
        // StandardResult is a time in minutes. A time of zero shows the Now text and ends the
        // method.
        if (StandardResult == 0)
        {
            SettingsNameBox.Text = Now;
            return;
        }
        // Above 60 minutes the time is split into whole hours and the remaining minutes. For
        // example, 135.2 gives 2 hours and 15.2 minutes, shown as "2" + H + "15" + Min. Exactly 60
        // takes the other branch and shows as 60 minutes.
        if (StandardResult > 60)
        {
            decimal StandardResultH = decimal.Truncate(StandardResult / 60);
            decimal StandardResultMin = (StandardResult / 60 - StandardResultH) * 60;
            SettingsNameBox.Text = StandardResultH.ToString() + H + StandardResultMin.ToString("#0") + Min;
        }
        else
        {
            SettingsNameBox.Text = StandardResult.ToString() + Min;
        }
    }

    /// <summary>
    /// Computes the distance, bearing and time from point 1 to point 2 at SPEED_VALUE. On arrival
    /// it moves to the next leg of the active route or ends a single-target session, and it shows
    /// the results through ShowResultLabels.
    /// </summary>
    private void ComputeAndShowPace(string lblPlace, string lblMyPlace, double _var1LatValue, double _var1LongValue, double _var2LatValue, double _var2LongValue, double SPEED_VALUE)
    {
        // The distance is in DistanceUnit, rounded to one decimal. It drives both the arrival test
        // and the approach test.
        decimal iMetricResult = Convert.ToDecimal(Math.Round(ComputeDistance(_var1LatValue, _var1LongValue, _var2LatValue, _var2LongValue, DistanceUnit), 1));
        decimal StandardResult = 0;
        decimal BEARING_RESULT = 0;
        bool ExecuteStandard = false;

        double SpeedMetric;

        // With no positive speed, the arrival and approach tests are skipped and only the standard
        // display below runs.
        if (SPEED_VALUE > 0)
        {
            if (RouteActive)
            {
                // Arrival test: once the remaining distance is within ArrivalDistance, the leg
                // number in ActiveLeg moves on by one. Then the next leg is looked up for this route.
                // ActiveLeg must hold an integer or int.Parse throws. The advanced number is kept
                // even if no next leg is found.
                if (iMetricResult <= (decimal)ArrivalDistance)
                {
                    int NUM_ITI = int.Parse(ActiveLeg) + 1;
                    ActiveLeg = NUM_ITI.ToString();
                    if (FindMatchingRecord(ActiveRoute, ActiveLeg))
                    {
                        LegStartLatitude = _var2LatValue;
                        LegStartLongitude = _var2LongValue;
                        LegStartName = lblMyPlace;
                        // After advancing, the distance is measured from the point just reached
                        // (_var2) to the new target, not from the current position.
                        iMetricResult = Convert.ToDecimal(Math.Round(ComputeDistance(LegStartLatitude, LegStartLongitude, TargetLatitude, TargetLongitude, DistanceUnit), 1));

                        if (DistanceUnit == RadianApplication.Distance.Nauticalmile)
                        {
                            // The time in minutes is the distance divided by the speed, times 60.
                            // In nautical miles the speed is used as it is, so 12.0 at 6 gives
                            // 120.0.
                            StandardResult = Math.Round(Convert.ToDecimal(Convert.ToDouble(iMetricResult) / SPEED_VALUE) * 60, 1);
                        }
                        else if (DistanceUnit == RadianApplication.Distance.Kilometers)
                        {
                            // In kilometres the speed is first multiplied by 1.852, the number of
                            // kilometres in a nautical mile. For example, 22.2 km at 6 uses 11.112
                            // and gives 119.9 minutes.
                            SpeedMetric = SPEED_VALUE * 1.852;
                            StandardResult = Math.Round(Convert.ToDecimal(Convert.ToDouble(iMetricResult) / SpeedMetric) * 60, 1);
                        }
                        BEARING_RESULT = Math.Round(Convert.ToDecimal(GeometryMath.InitialBearing(LegStartLatitude, LegStartLongitude, TargetLatitude, TargetLongitude)));
                        ShowResultLabels(LegStartName, TargetName, iMetricResult, BEARING_RESULT, StandardResult);

                        if (SendingBearing)
                        {
                            // With SendingBearing on, the new leg's bearing is sent at once.
                            ShowMessage(BEARING_RESULT);
                        }
                    }
                    else
                    {
                        // No record for the next leg number ends the route. The session is cleared
                        // and the underline set for SendingBearing is removed.
                        ClearSession();
                        if (SendingBearing)
                        {
                            SendingBearing = false;
                            NoteLabel.Font.Underline = FontStyleMode.None;
                        }
                    }
                    // Arrival always hides ExportPanel and sets ExecuteStandard, so the standard
                    // display below does not overwrite the labels on this call. When the route
                    // ends here, no labels are updated at all.
                    ExportPanel.Visible = false;
                    ExecuteStandard = true;
                }
                else if (iMetricResult <= (decimal)ApproachDistance)
                {
                    ReportTitleBox.Text = MoreDest + lblMyPlace;
                    ExportPanel.Visible = true;
                }
            }
            else if (HasSelection)
            {
                if (iMetricResult <= (decimal)ArrivalDistance)
                {
                    ExportPanel.Visible = false;
                    ClearSession();
                    if (SendingBearing)
                    {
                        SendingBearing = false;
                        NoteLabel.Font.Underline = FontStyleMode.None;
                    }
                    ExecuteStandard = true;
                }
                else if (iMetricResult <= (decimal)ApproachDistance)
                {
                    ReportTitleBox.Text = MoreDest + lblMyPlace;
                    ExportPanel.Visible = true;
                }
            }
        }

        // The standard display runs whenever there was no arrival, which includes every call with
        // a SPEED_VALUE of 0 or less.
        if (!ExecuteStandard)
        {
            // Only speeds above 1 give a time. A speed of 1 or less, or a unit other than the two
            // handled, leaves StandardResult at zero, and ShowResultLabels shows zero as the Now
            // text.
            if (SPEED_VALUE > 1)
            {
                if (DistanceUnit == RadianApplication.Distance.Nauticalmile)
                {
                    StandardResult = Math.Round(Convert.ToDecimal(Convert.ToDouble(iMetricResult) / SPEED_VALUE) * 60, 1);
                }
                else if (DistanceUnit == RadianApplication.Distance.Kilometers)
                {
                    SpeedMetric = SPEED_VALUE * 1.852;
                    StandardResult = Math.Round(Convert.ToDecimal(Convert.ToDouble(iMetricResult) / SpeedMetric) * 60, 1);
                }
            }
            else
            {
                StandardResult = 0.00m;
            }
            // Here the bearing runs from point 1 to point 2, the same way the distance was
            // measured.
            BEARING_RESULT = Math.Round(Convert.ToDecimal(GeometryMath.InitialBearing(_var1LatValue, _var1LongValue, _var2LatValue, _var2LongValue)));
            ShowResultLabels(lblPlace, lblMyPlace, iMetricResult, BEARING_RESULT, StandardResult);

            if (SendingBearing)
            {
                ShowMessage(BEARING_RESULT);
            }
        }
    }

    /// <summary>
    /// Sends the bearing as a datagram with the prefix "EN" and no separator, so a bearing of 88
    /// gives "EN88".
    /// </summary>
    private void ShowMessage(decimal bearing)
    {
        MulticastForm.SendDatagram("EN" + bearing.ToString());
    }

    /// <summary>
    /// Steps DisplayText through a fixed cycle of texts chosen by the keypad code, which is matched
    /// against S45 or S135, then shows the result in the box for the current view. StatusText
    /// records the head of the active cycle.
    /// </summary>
    private void CycleKeypadText(string S45, string S135)
    {
        // The branches are tested in order and the first matching code wins. A code that matches
        // none of them leaves both texts unchanged.
        if (S45 == A45 || S135 == C45)
        {
            // A first press, or a press that switches to this cycle, sets both texts to the head
            // R45. Later presses alternate DisplayText between R45 and Gris.
            if (DisplayText == string.Empty || StatusText != R45)
            {
                DisplayText = R45;
                StatusText = R45;
            }
            else if (DisplayText == R45)
            {
                DisplayText = Gris;
            }
            else if (DisplayText == Gris)
            {
                DisplayText = R45;
            }
        }

        else if (S45 == B45 || S135 == D45)
        {
            // Here the cycle is F45, Cyan, Gris, Magenta, then back to F45. Gris appears in
            // several cycles, so StatusText is what decides which step follows it.
            if (DisplayText == string.Empty || StatusText != F45)
            {
                DisplayText = F45;
                StatusText = F45;
            }
            else if (DisplayText == F45)
            {
                DisplayText = Cyan;
            }
            else if (DisplayText == Cyan)
            {
                DisplayText = Gris;
            }
            else if (DisplayText == Gris)
            {
                DisplayText = Magenta;
            }
            else if (DisplayText == Magenta)
            {
                DisplayText = F45;
            }
        }

        else if (S45 == B57 || S135 == D57)
        {
            // If DisplayText holds none of this cycle's texts while StatusText is F57, no step
            // applies and DisplayText stays as it is.
            if (DisplayText == string.Empty || StatusText != F57)
            {
                DisplayText = F57;
                StatusText = F57;
            }
            else if (DisplayText == F57)
            {
                DisplayText = Bleu;
            }
            else if (DisplayText == Bleu)
            {
                DisplayText = Gris;
            }
            else if (DisplayText == Gris)
            {
                DisplayText = Vert;
            }
            else if (DisplayText == Vert)
            {
                DisplayText = F57;
            }
        }

        else if (S45 == B79 || S135 == D79)
        {
            if (DisplayText == string.Empty || StatusText != F79)
            {
                DisplayText = F79;
                StatusText = F79;
            }
            else if (DisplayText == F79)
            {
                DisplayText = Noir;
            }
            else if (DisplayText == Noir)
            {
                DisplayText = Gris;
            }
            else if (DisplayText == Gris)
            {
                DisplayText = Jaune;
            }
            else if (DisplayText == Jaune)
            {
                DisplayText = F79;
            }
        }

        else if (S45 == C09 || S135 == A09)
        {
            if (DisplayText == string.Empty || StatusText != R09)
            {
                DisplayText = R09;
                StatusText = R09;
            }
            else if (DisplayText == R09)
            {
                DisplayText = Rouge;
            }
            else if (DisplayText == Rouge)
            {
                DisplayText = Blanc;
            }
            else if (DisplayText == Blanc)
            {
                DisplayText = Orange;
            }
            else if (DisplayText == Orange)
            {
                DisplayText = R09;
            }
        }

        else if (S45 == A34 || S135 == C34)
        {
            if (DisplayText == string.Empty || StatusText != R34)
            {
                DisplayText = R34;
                StatusText = R34;
            }
            else if (DisplayText == R34)
            {
                DisplayText = RougeEF;
            }
            else if (DisplayText == RougeEF)
            {
                DisplayText = BlancEF;
            }
            else if (DisplayText == BlancEF)
            {
                DisplayText = OrangeEF;
            }
            else if (DisplayText == OrangeEF)
            {
                DisplayText = R34;
            }
        }

        else if (S45 == A56 || S135 == C56)
        {
            if (DisplayText == string.Empty || StatusText != R56)
            {
                // This cycle has five steps: R56, MRouge, MBlanc, MOrange and M56.
                DisplayText = R56;
                StatusText = R56;
            }
            else if (DisplayText == R56)
            {
                DisplayText = MRouge;
            }
            else if (DisplayText == MRouge)
            {
                DisplayText = MBlanc;
            }
            else if (DisplayText == MBlanc)
            {
                DisplayText = MOrange;
            }
            else if (DisplayText == MOrange)
            {
                DisplayText = M56;
            }
            else if (DisplayText == M56)
            {
                DisplayText = R56;
            }
        }

        else if (S45 == A78 || S135 == C78)
        {
            if (DisplayText == string.Empty || StatusText != R78)
            {
                DisplayText = R78;
                StatusText = R78;
            }
            else if (DisplayText == R78)
            {
                DisplayText = MGris;
            }
            else if (DisplayText == MGris)
            {
                DisplayText = MNoir;
            }
            else if (DisplayText == MNoir)
            {
                DisplayText = MJaune;
            }
            else if (DisplayText == MJaune)
            {
                DisplayText = R78;
            }
        }

        else if (S45 == B11 || S135 == D11)
        {
            if (DisplayText == string.Empty || StatusText != F11)
            {
                // This cycle has five steps: F11, Imarie, Gris, BleuIsa and OrangeG.
                DisplayText = F11;
                StatusText = F11;
            }
            else if (DisplayText == F11)
            {
                DisplayText = Imarie;
            }
            else if (DisplayText == Imarie)
            {
                DisplayText = Gris;
            }
            else if (DisplayText == Gris)
            {
                DisplayText = BleuIsa;
            }
            else if (DisplayText == BleuIsa)
            {
                DisplayText = OrangeG;
            }
            else if (DisplayText == OrangeG)
            {
                DisplayText = F11;
            }
        }

        else if (S45 == A33 || S135 == C33)
        {
            if (DisplayText == string.Empty || StatusText != R33)
            {
                // This cycle has three steps: R33, Arouge and Ablanc.
                DisplayText = R33;
                StatusText = R33;
            }
            else if (DisplayText == R33)
            {
                DisplayText = Arouge;
            }
            else if (DisplayText == Arouge)
            {
                DisplayText = Ablanc;
            }
            else if (DisplayText == Ablanc)
            {
                DisplayText = R33;
            }
        }

        // Only these views choose a target box. For any other view, DisplayText is
        // updated but not shown.
        if (CurrentView == ZoomView)
        {
            ExportFormatBox.Text = DisplayText;
        }
        else if (CurrentView == EditView || CurrentView == NewEntryView)
        {
            ExportNoteBox.Text = DisplayText;
        }
    }

    /// <summary>
    /// Always returns false.
    /// </summary>
    public bool IsPaused()
    {
        return false;
    }

    /// <summary>
    /// Reads DisplayMode. SetRowCount goes through SetZoomLevel instead of writing DisplayMode
    /// directly.
    /// </summary>
    public int GetRowCount()
    {
        return DisplayMode;
    }

    public void SetRowCount(int value)
    {
        SetZoomLevel(value);
    }

    public bool IsLocked()
    {
        return ShowCompass;
    }

    /// <summary>
    /// Stores ShowCompass and then calls UpdateVisibleLayers(true). The setters for ShowNorthArrow,
    /// ShowToolbar, ShowCoordinates and ShowHeader follow the same pattern.
    /// </summary>
    public void SetLocked(bool value)
    {
        ShowCompass = value;
        UpdateVisibleLayers(true);
    }

    public bool IsHighlighted()
    {
        return ShowNorthArrow;
    }

    public void SetHighlighted(bool value)
    {
        ShowNorthArrow = value;
        UpdateVisibleLayers(true);
    }

    public bool IsCompact()
    {
        return ShowToolbar;
    }

    public void SetCompact(bool value)
    {
        ShowToolbar = value;
        UpdateVisibleLayers(true);
    }

    public bool IsFrozen()
    {
        return ShowCoordinates;
    }

    public void SetFrozen(bool value)
    {
        ShowCoordinates = value;
        UpdateVisibleLayers(true);
    }

    public bool IsAutoSave()
    {
        return ShowHeader;
    }

    public void SetAutoSave(bool value)
    {
        ShowHeader = value;
        UpdateVisibleLayers(true);
    }

    /// <summary>
    /// The get and set pairs from here on map straight onto HomeLatitude, HomeLongitude,
    /// HomeHeading, Heading, OffsetX and GroundSpeed, with no check and no refresh.
    /// </summary>
    public double GetSpeedFactor()
    {
        return HomeLatitude;
    }

    public void SetSpeedFactor(double value)
    {
        HomeLatitude = value;
    }

    public double GetOffsetX()
    {
        return HomeLongitude;
    }

    public void SetOffsetX(double value)
    {
        HomeLongitude = value;
    }

    public double GetOffsetY()
    {
        return HomeHeading;
    }

    public void SetOffsetY(double value)
    {
        HomeHeading = value;
    }

    public double GetTargetRatio()
    {
        return Heading;
    }

    public void SetTargetRatio(double value)
    {
        Heading = value;
    }

    public double GetMaxValue()
    {
        return OffsetX;
    }

    public void SetMaxValue(double value)
    {
        OffsetX = value;
    }

    public double GetMinValue()
    {
        return GroundSpeed;
    }

    public void SetMinValue(double value)
    {
        GroundSpeed = value;
    }

    public bool IsElementVisible()
    {
        return HeaderGroup.Visible;
    }

    /// <summary>
    /// HeaderGroup is shown only when AutoStart is also true, so IsElementVisible can return false
    /// right after SetElementVisible(true).
    /// </summary>
    public void SetElementVisible(bool value)
    {
        HeaderGroup.Visible = value && AutoStart;
    }

    public bool IsTimerRunning()
    {
        return PowerOn;
    }

    /// <summary>
    /// Works through ApplyRunState, which sets PowerOn only when every step succeeds.
    /// </summary>
    public void SetTimerRunning(bool value)
    {
        ApplyRunState(value);
    }

    /// <summary>
    /// A value of true hides DetailGroup and false shows it. SetLayersActive receives the same
    /// value either way.
    /// </summary>
    private void ApplyVisibilityState(bool value)
    {
        // If any step throws, the exception is dropped and LayersOn keeps its old value.
        try
        {
            if (value)
            {
                DetailGroup.Visible = false;
                SetLayersActive(value);
            }
            else
            {
                DetailGroup.Visible = true;
                SetLayersActive(value);
            }
            LayersOn = value;
        }
        catch { }
    }

    /// <summary>
    /// Starting hides DetailGroup and shows the viewer. Stopping shows DetailGroup, sets the active
    /// view to A09 and hides the viewer, in that order.
    /// </summary>
    private void ApplyRunState(bool value)
    {
        // If any step throws, the exception is dropped and PowerOn keeps its old value.
        // IsTimerRunning then still reports the earlier state.
        try
        {
            if (value)
            {
                DetailGroup.Visible = false;
                ShowViewer();
            }
            else
            {
                DetailGroup.Visible = true;
                SetActiveView(A09);
                HideViewer();
            }
            PowerOn = value;
        }
        catch { }
    }

    /// <summary>
    /// Maps onto MousePressed.
    /// </summary>
    public bool IsExtended()
    {
        return MousePressed;
    }

    public void SetExtended(bool value)
    {
        MousePressed = value;
    }

    /// <summary>
    /// Each SelectMode method passes HandleCommand the current view, an empty first code and one
    /// fixed second code: C34, C56, C78 or D11.
    /// </summary>
    public void SelectModeOne(int S_TP)
    {
        // C34, C56, C78 and D11 are among the S135 codes that CycleKeypadText matches.
        HandleCommand(CurrentView, string.Empty, C34);
    }

    public void SelectModeTwo(int S_TS)
    {
        HandleCommand(CurrentView, string.Empty, C56);
    }

    public void SelectModeThree(int S_ATE)
    {
        HandleCommand(CurrentView, string.Empty, C78);
    }

    public void SelectModeFour(int S_ATC)
    {
        HandleCommand(CurrentView, string.Empty, D11);
    }
}
