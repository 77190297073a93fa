/*
 * Dispatches the map window's button and key commands. HandleCommand first moves itself onto the
 * UI thread. Then, only while LayersOn and PowerOn are both true, it picks a branch by the view
 * name it is given. Within that branch it tests the input against pairs of button and key ids
 * through IsPressed and acts on the first pair that matches. Branches change shared form state
 * such as DisplayMode, NorthUp, RouteActive, SendingBearing, HasSelection and the layers' Active
 * flags, move grid rows, refresh filter results, send datagrams through MulticastForm or switch
 * views with SetActiveView. NavigateTo turns a chosen row into a travel target, UpdateRouteLabels
 * sets the route list captions from RouteActive and ActiveRoute, and GetFilterPointName picks the
 * name of a point added from the filter grid.
 */
using System.ComponentModel;
using System.Windows.Forms;

using PerpetuumSoft.Framework.Drawing;
using TatukGIS.NDK;

/// <summary>
/// Command handling of the map window.
/// </summary>
public sealed partial class MapForm : Form
{
    /// <summary>
    /// Handles a button or key command according to the view now shown.
    /// </summary>
    /// <param name="view">The view shown.</param>
    /// <param name="button">The button pressed.</param>
    /// <param name="key">The key pressed.</param>
    private void HandleCommand(string view, string button, string key)
    {
        // Controls may only be touched from the thread that created them. A call from any other
        // thread is sent again through Invoke with the same three arguments, and this call then
        // returns. Invoke is synchronous, so the calling thread waits until the UI thread has
        // handled the command.
        if (this.InvokeRequired)
        {
            // The CommandHandler delegate wraps this same method, so the marshalled call goes
            // through the InvokeRequired test again, finds it false and falls through to the
            // dispatch below.
            CommandHandler handler = new CommandHandler(HandleCommand);
            this.Invoke(handler, new object[] { view, button, key });
            return;
        }
        // If either LayersOn or PowerOn is false, every command is ignored, including the view
        // switches.
        if (LayersOn && PowerOn)
        {
            // Each view branch tests its pairs in a fixed order and acts on the first match only,
            // so an input that fits two pairs is handled by the earlier one.
            if (view == CallerCheck.az(968690489))
            {
                if (IsPressed(button, key, 968693486, 968693345))
                {
                    // Raises DisplayMode by one and holds it at 6. From 5 it becomes 6; from 6 it
                    // computes 7 and is clamped back to 6, yet the ini value is still rewritten
                    // and SetZoomLevel is still called.
                    int mode = DisplayMode + 1;
                    if (mode > 6)
                    {
                        mode = 6;
                    }
                    // The mode is written to the ini file before DisplayMode is set, and zoom in
                    // and zoom out use the same section and key.
                    WriteIniValue(CallerCheck.az(968691369), CallerCheck.az(968692094), mode.ToString(), IniPath);
                    // DisplayMode is assigned before SetZoomLevel runs, and SetZoomLevel also
                    // receives the mode as its argument.
                    DisplayMode = mode;
                    SetZoomLevel(mode);
                }
                else if (IsPressed(button, key, 968693499, 968693373))
                {
                    // The lower bound is 0. From 0 the result is -1, which is clamped back to 0
                    // and written again.
                    int mode = DisplayMode - 1;
                    if (mode < 0)
                    {
                        mode = 0;
                    }
                    WriteIniValue(CallerCheck.az(968691369), CallerCheck.az(968692094), mode.ToString(), IniPath);
                    DisplayMode = mode;
                    SetZoomLevel(mode);
                }
                else if (IsPressed(button, key, 968692869, 968694820))
                {
                    // The label layer can't be toggled while no user layer is named.
                    if (UserLayerName != CallerCheck.az(968691580))
                    {
                        // Item 1 of the viewer is taken as the label layer. If that item is not a
                        // TGIS_LayerAbstract, the as cast yields null. Its Active flag and
                        // IsLabelVisible are then left unchanged, but PitchLabel is still set from
                        // the current IsLabelVisible.
                        TGIS_LayerAbstract layer = ((TGIS_Viewer)MapViewer).Items[1] as TGIS_LayerAbstract;
                        if (layer != null)
                        {
                            layer.Active = !layer.Active;
                            IsLabelVisible = layer.Active;
                        }
                        // While labels are hidden, PitchLabel shows one of two texts chosen by
                        // NorthUp. Showing labels clears it.
                        if (!IsLabelVisible)
                        {
                            PitchLabel.Text = NorthUp ? CallerCheck.az(968692428) : CallerCheck.az(968692435);
                        }
                        else
                        {
                            PitchLabel.Text = string.Empty;
                            // Showing labels while the map is track up turns it north up and
                            // redraws the frame at the home position.
                            if (!NorthUp)
                            {
                                NorthUp = true;
                                RotateView(HomeLatitude, HomeLongitude, 0d, true);
                                DrawFrame(HomeLatitude, HomeLongitude, Heading, true, false);
                            }
                        }
                    }
                }
                else if (IsPressed(button, key, 968692917, 968694840))
                {
                    if (RouteActive || HasSelection)
                    {
                        // Bearing sending can be toggled only while a route is loaded or a target
                        // is chosen. The underline on NoteLabel is set from SendingBearing after
                        // each toggle, so the two always agree.
                        SendingBearing = !SendingBearing;
                        NoteLabel.Font.Underline = SendingBearing ? FontStyleMode.True : FontStyleMode.False;
                    }
                }
                else if (IsPressed(button, key, 968692837, 968695260))
                {
                    // Switching the view state is allowed only when labels are hidden or no
                    // user layer is named.
                    if (UserLayerName == CallerCheck.az(968691580) || !IsLabelVisible)
                    {
                        RefreshTimer.Stop();
                        // Track up rotates the view by Heading around the home position. North up
                        // rotates it to 0 and also redraws the frame, as the label toggle does.
                        // Both branches set PitchLabel to the matching text.
                        if (NorthUp)
                        {
                            NorthUp = false;
                            RotateView(HomeLatitude, HomeLongitude, Heading, true);
                            PitchLabel.Text = CallerCheck.az(968692435);
                        }
                        else
                        {
                            NorthUp = true;
                            RotateView(HomeLatitude, HomeLongitude, 0d, true);
                            DrawFrame(HomeLatitude, HomeLongitude, Heading, true, false);
                            PitchLabel.Text = CallerCheck.az(968692428);
                        }
                        // NorthUp is stored as the text of a bool ("True" or "False") under the
                        // section named by the same string that identifies this view.
                        WriteIniValue(CallerCheck.az(968690489), CallerCheck.az(968691697), NorthUp.ToString(), IniPath);
                        RefreshTimer.Start();
                    }
                }
                else if (IsPressed(button, key, 968693099, 968695164))
                {
                    // Cycles through three states in order. With both flags false, GridLayer and
                    // LabelLayer go on and IsSimulating becomes true. With IsSimulating true,
                    // ContoursLayer and RouteLayer go on and IsAnimating becomes true. With
                    // IsAnimating true, all four layers go off and both flags become false. The
                    // flags change only when the guarding layer exists, so a null GridLayer keeps
                    // the cycle in its first state.
                    if (!IsSimulating && !IsAnimating)
                    {
                        if (GridLayer != null)
                        {
                            GridLayer.Active = true;
                            IsSimulating = true;
                            ContoursLayer.Active = false;
                            IsAnimating = false;
                        }
                        if (LabelLayer != null)
                        {
                            LabelLayer.Active = true;
                            RouteLayer.Active = false;
                        }
                    }
                    else if (IsSimulating)
                    {
                        if (ContoursLayer != null)
                        {
                            GridLayer.Active = false;
                            IsSimulating = false;
                            ContoursLayer.Active = true;
                            IsAnimating = true;
                        }
                        if (LabelLayer != null)
                        {
                            LabelLayer.Active = false;
                            RouteLayer.Active = true;
                        }
                    }
                    else if (IsAnimating)
                    {
                        GridLayer.Active = false;
                        IsSimulating = false;
                        ContoursLayer.Active = false;
                        IsAnimating = false;
                        if (LabelLayer != null)
                        {
                            LabelLayer.Active = false;
                            RouteLayer.Active = false;
                        }
                    }
                    // SetZoomLevel is called again with the unchanged DisplayMode after every
                    // press of this pair, even when no flag changed.
                    SetZoomLevel(DisplayMode);
                }
                else if (IsPressed(button, key, 968692994, 968695053))
                {
                    // Each of the three layers is flipped on its own, so they stay in step only if
                    // they started in step. ShowStatusBar is overwritten for each layer that
                    // exists and ends up matching the last non-null one, in the order Parcel,
                    // Marker, Buildings.
                    if (ParcelLayer != null)
                    {
                        ParcelLayer.Active = !ParcelLayer.Active;
                        ShowStatusBar = ParcelLayer.Active;
                    }
                    if (MarkerLayer != null)
                    {
                        MarkerLayer.Active = !MarkerLayer.Active;
                        ShowStatusBar = MarkerLayer.Active;
                    }
                    if (BuildingsLayer != null)
                    {
                        BuildingsLayer.Active = !BuildingsLayer.Active;
                        ShowStatusBar = BuildingsLayer.Active;
                    }
                }
                else if (IsPressed(button, key, 968693029, 968695058))
                {
                    if (BoundaryLayer != null)
                    {
                        BoundaryLayer.Active = !BoundaryLayer.Active;
                        ShowCoordinates2 = BoundaryLayer.Active;
                    }
                }
                else if (IsPressed(button, key, 968693052, 968695075))
                {
                    // Follows the same toggle pattern as BoundaryLayer, here pairing PointsLayer
                    // with ShowSideMargin, and below GridLayer2 with ConfigLoaded. When the layer
                    // is null, its flag keeps its old value.
                    if (PointsLayer != null)
                    {
                        PointsLayer.Active = !PointsLayer.Active;
                        ShowSideMargin = PointsLayer.Active;
                    }
                }
                else if (IsPressed(button, key, 968693463, 968695088))
                {
                    if (GridLayer2 != null)
                    {
                        GridLayer2.Active = !GridLayer2.Active;
                        ConfigLoaded = GridLayer2.Active;
                    }
                }
                else if (IsPressed(button, key, 968692757, 968695280))
                {
                    // Four pairs open other views by name. The map view has no pair of its own
                    // here; the sensor, route and nearest-list branches reach it with the pair
                    // 968692861/968695266.
                    SetActiveView(CallerCheck.az(968692356));
                }
                else if (IsPressed(button, key, 968692781, 968695174))
                {
                    SetActiveView(CallerCheck.az(968692286));
                }
                else if (IsPressed(button, key, 968693189, 968695188))
                {
                    SetActiveView(CallerCheck.az(968692520));
                }
                else if (IsPressed(button, key, 968693213, 968695194))
                {
                    SetActiveView(CallerCheck.az(968692980));
                }
                else if (IsPressed(button, key, 968693236, 968695211))
                {
                    // Acts only while HasSelection is true. It ends the target session and clears
                    // its captions. SendingBearing is also turned off together with its underline,
                    // so the flag and the NoteLabel style still agree once the note text is
                    // cleared.
                    if (HasSelection)
                    {
                        ClearSession();
                        DescriptionLabel.Text = string.Empty;
                        if (SendingBearing)
                        {
                            SendingBearing = false;
                            NoteLabel.Font.Underline = FontStyleMode.False;
                        }
                        NoteLabel.Text = string.Empty;
                    }
                }
                ((TGIS_Viewer)MapViewer).Update();
            }
            else if (view == CallerCheck.az(968692356))
            {
                // row and lastRow are read before any pair is tested, so SensorGrid must have a
                // current row whenever this view handles input. lastRow is the number of items in
                // the binding source behind SensorGrid, minus one.
                int row = SensorGrid.CurrentRow.Index;
                int lastRow = SensorGrid.BindingContext[SensorGrid.DataSource].Count - 1;
                if (IsPressed(button, key, 968692861, 968695266))
                {
                    SetActiveView(CallerCheck.az(968690489));
                }
                else if (IsPressed(button, key, 968692781, 968695174))
                {
                    SetActiveView(CallerCheck.az(968692286));
                }
                else if (IsPressed(button, key, 968693189, 968695188))
                {
                    SetActiveView(CallerCheck.az(968692520));
                }
                else if (IsPressed(button, key, 968693213, 968695194))
                {
                    ClearSession();
                    // Latitude, longitude and name come from cells 2, 3 and 0 of the current row.
                    // double.Parse uses the current culture, so the formatted cell text must use
                    // its decimal separator. A parse failure throws after ClearSession has already
                    // run and before NavigateTo is reached.
                    double latitude = double.Parse(SensorGrid.Rows[row].Cells[2].FormattedValue.ToString());
                    double longitude = double.Parse(SensorGrid.Rows[row].Cells[3].FormattedValue.ToString());
                    string name = SensorGrid.Rows[row].Cells[0].FormattedValue.ToString();
                    NavigateTo(latitude, longitude, name);
                }
                else if (IsPressed(button, key, 968693236, 968695211))
                {
                    // Switches the sort between columns 0 and 1 and keeps the same entry selected.
                    // Both names of the selected row are captured before sorting, then the row is
                    // found again with SelectRowByName for column 0 or SelectRowByTitle for column
                    // 1. SelectedRows[0] requires at least one selected row.
                    string firstName = SensorGrid.SelectedRows[0].Cells[0].Value.ToString();
                    string secondName = SensorGrid.SelectedRows[0].Cells[1].Value.ToString();
                    // A grid sorted by column 1 is re-sorted by column 0, ascending, and
                    // AltitudeBox is shown. Any other sort state, including no sort at all, leads
                    // to column 1 with LongitudeBox shown.
                    if (SensorGrid.SortedColumn == SensorGrid.Columns[1])
                    {
                        AltitudeBox.Visible = true;
                        LongitudeBox.Visible = false;
                        SensorGrid.Sort(SensorGrid.Columns[0], ListSortDirection.Ascending);
                        if (firstName != string.Empty)
                        {
                            SelectRowByName(firstName);
                        }
                    }
                    else
                    {
                        AltitudeBox.Visible = false;
                        LongitudeBox.Visible = true;
                        SensorGrid.Sort(SensorGrid.Columns[1], ListSortDirection.Ascending);
                        if (secondName != string.Empty)
                        {
                            SelectRowByTitle(secondName);
                        }
                    }
                }
                else if (IsPressed(button, key, 968693135, 968695224))
                {
                    // Clears the typed search text and the pending text, then selects the row
                    // named by GetFeatureNameAt for the home position, unless that name is empty.
                    LatitudeBox.Text = string.Empty;
                    ExportFormatBox.Text = string.Empty;
                    DisplayText = string.Empty;
                    string nearest = GetFeatureNameAt(HomeLatitude, HomeLongitude);
                    if (nearest != string.Empty)
                    {
                        SelectRowByName(nearest);
                    }
                }
                else if (IsPressed(button, key, 968693411, 968693256))
                {
                    // Removes the last character of LatitudeBox, so "ABC" becomes "AB", and clears
                    // ExportFormatBox and DisplayText. It then selects a row by the shortened
                    // text. When the text becomes empty, it falls back to the row nearest the home
                    // position, as the previous pair does.
                    if (LatitudeBox.Text.Length > 0)
                    {
                        string text = LatitudeBox.Text;
                        LatitudeBox.Text = text.Substring(0, text.Length - 1);
                        ExportFormatBox.Text = string.Empty;
                        DisplayText = string.Empty;
                        if (LatitudeBox.Text != string.Empty)
                        {
                            // If the grid is sorted by column 0, the search uses SelectRowByName.
                            // Any other sort, including none, uses SelectRowByTitle.
                            if (SensorGrid.SortedColumn == SensorGrid.Columns[0])
                            {
                                SelectRowByName(LatitudeBox.Text);
                            }
                            else
                            {
                                SelectRowByTitle(LatitudeBox.Text);
                            }
                        }
                        else
                        {
                            string nearest = GetFeatureNameAt(HomeLatitude, HomeLongitude);
                            if (nearest != string.Empty)
                            {
                                SelectRowByName(nearest);
                            }
                        }
                    }
                }
                else if (IsPressed(button, key, 968693399, 968693286))
                {
                    // Appends ExportFormatBox's text to LatitudeBox, so "AB" plus "C" gives "ABC".
                    // It then clears ExportFormatBox and DisplayText and searches by the longer
                    // text. Nothing happens while ExportFormatBox is empty.
                    if (ExportFormatBox.Text != string.Empty)
                    {
                        LatitudeBox.Text = LatitudeBox.Text + ExportFormatBox.Text;
                        ExportFormatBox.Text = string.Empty;
                        DisplayText = string.Empty;
                        if (SensorGrid.SortedColumn == SensorGrid.Columns[0])
                        {
                            SelectRowByName(LatitudeBox.Text);
                        }
                        else
                        {
                            SelectRowByTitle(LatitudeBox.Text);
                        }
                    }
                }
                else if (IsPressed(button, key, 968693322, 968693309))
                {
                    // Row moves stop at both ends. With lastRow 4, row 4 does not move forward,
                    // and row 0 does not move back. Only CurrentCell changes, and it lands on
                    // column 0 of the new row.
                    if (row < lastRow)
                    {
                        SensorGrid.CurrentCell = SensorGrid.Rows[row + 1].Cells[0];
                    }
                }
                else if (IsPressed(button, key, 968693438, 968693707))
                {
                    if (row > 0)
                    {
                        SensorGrid.CurrentCell = SensorGrid.Rows[row - 1].Cells[0];
                    }
                }
                else
                {
                    // Any input that matches none of the pairs above is passed, unchanged, to
                    // CycleKeypadText.
                    CycleKeypadText(button, key);
                }
            }
            else if (view == CallerCheck.az(968692286))
            {
                int row = 0;
                int lastRow = 0;
                // With zero routes, row and lastRow stay 0, so the up/down moves do nothing.
                if (RouteCount > 0)
                {
                    // RouteCount, not the grid's own row count, bounds the route list, so the two
                    // must agree for row + 1 and the Rows lookups to stay valid.
                    row = SettingsGrid.CurrentRow.Index;
                    lastRow = RouteCount - 1;
                }
                if (IsPressed(button, key, 968692861, 968695266))
                {
                    SetActiveView(CallerCheck.az(968690489));
                }
                else if (IsPressed(button, key, 968692757, 968695280))
                {
                    SetActiveView(CallerCheck.az(968692356));
                }
                else if (IsPressed(button, key, 968693189, 968695188))
                {
                    SetActiveView(CallerCheck.az(968692520));
                }
                else if (IsPressed(button, key, 968693213, 968695194))
                {
                    SetActiveView(CallerCheck.az(968692980));
                }
                else if (IsPressed(button, key, 968693236, 968695211))
                {
                    if (RouteCount > 0)
                    {
                        // Deletes the route whose name is in column 0 of the current row. With no
                        // routes, the pair does nothing.
                        DeleteRoute(SettingsGrid.Rows[row].Cells[0].Value.ToString());
                    }
                }
                else if (IsPressed(button, key, 968693135, 968695224))
                {
                    // The new route is assumed to be the last row. RouteCount must be at least 1
                    // after AddRoute, otherwise index -1 is used.
                    AddRoute();
                    SettingsGrid.CurrentCell = SettingsGrid.Rows[RouteCount - 1].Cells[0];
                    // OpenRoute holds the name of the route that the history view edits. That view
                    // saves the route's limits and clears OpenRoute when it returns here.
                    OpenRoute = SettingsGrid.Rows[SettingsGrid.CurrentRow.Index].Cells[0].Value.ToString();
                    SetActiveView(CallerCheck.az(968692613));
                }
                else if (IsPressed(button, key, 968693158, 968695113))
                {
                    if (RouteCount > 0)
                    {
                        OpenRoute = SettingsGrid.Rows[row].Cells[0].Value.ToString();
                        SetActiveView(CallerCheck.az(968692613));
                    }
                }
                else if (IsPressed(button, key, 968693322, 968693309))
                {
                    if (row < lastRow)
                    {
                        SettingsGrid.CurrentCell = SettingsGrid.Rows[row + 1].Cells[0];
                        // UpdateRouteLabels receives the new row index, so the captions match the
                        // row just moved to.
                        UpdateRouteLabels(row + 1);
                    }
                }
                else if (IsPressed(button, key, 968693438, 968693707))
                {
                    if (row > 0)
                    {
                        SettingsGrid.CurrentCell = SettingsGrid.Rows[row - 1].Cells[0];
                        UpdateRouteLabels(row - 1);
                    }
                }
                else if (IsPressed(button, key, 968693099, 968695164))
                {
                    // Only one route can be loaded at a time. RouteActive marks that a route is
                    // loaded, and ActiveRoute keeps its name for UpdateRouteLabels.
                    if (RouteCount > 0 && !RouteActive)
                    {
                        // First clears any earlier target, then loads the segments of the route
                        // named in the current row. It records that name in ActiveRoute, sets
                        // ActiveLeg, marks the route as loaded and returns to the map view.
                        ClearSession();
                        LoadSegments(SettingsGrid.Rows[row].Cells[0].Value.ToString(), true);
                        // ActiveRoute is what UpdateRouteLabels compares against to blank the
                        // captions of the loaded route's row.
                        ActiveRoute = SettingsGrid.Rows[row].Cells[0].Value.ToString();
                        ActiveLeg = CallerCheck.az(968690678);
                        RouteActive = true;
                        SetActiveView(CallerCheck.az(968690489));
                    }
                }
                else if (IsPressed(button, key, 968692994, 968695053) && RouteActive)
                {
                    // RouteActive is part of the condition, so with no route loaded this pair
                    // matches nothing in this view and the input is ignored.
                    if (SendingBearing)
                    {
                        SendingBearing = false;
                        NoteLabel.Font.Underline = FontStyleMode.False;
                    }
                    NoteLabel.Text = string.Empty;
                    ClearSession();
                    // ModeLabel receives a fixed text and MessageLabel is emptied before the route
                    // fields are reset.
                    ModeLabel.Text = CallerCheck.az(968692690);
                    MessageLabel.Text = string.Empty;
                    RouteActive = false;
                    ActiveRoute = string.Empty;
                    ActiveLeg = string.Empty;
                    // RouteActive is now false, so this always restores the action texts for the
                    // current row.
                    UpdateRouteLabels(row);
                }
            }
            else if (view == CallerCheck.az(968692613))
            {
                int row = 0;
                int lastRow = 0;
                // PlaceCount is used as the row count of the history grid. With zero rows,
                // navigation and opening are skipped.
                if (PlaceCount > 0)
                {
                    row = HistoryGrid.CurrentRow.Index;
                    lastRow = PlaceCount - 1;
                }
                if (IsPressed(button, key, 968692781, 968695174))
                {
                    // The limits are saved under OpenRoute before the name is cleared. Clearing it
                    // first would save them under an empty name.
                    SaveRouteLimits(OpenRoute);
                    OpenRoute = string.Empty;
                    SetActiveView(CallerCheck.az(968692286));
                }
                else if (IsPressed(button, key, 968693236, 968695211))
                {
                    if (PlaceCount > 0)
                    {
                        // Passes cell 7 and then cell 0 of the current row to AddToRoutePlan, in
                        // that order.
                        AddToRoutePlan(HistoryGrid.Rows[row].Cells[7].Value.ToString(), HistoryGrid.Rows[row].Cells[0].Value.ToString());
                    }
                }
                else if (IsPressed(button, key, 968693135, 968695224))
                {
                    // Both of these pairs open the filter editor, each with a different
                    // ActiveMode. This one also sets RouteText to the 1-based number of the
                    // current row, so index 2 gives "3", or to a fixed string when the list is
                    // empty. RouteText is later passed to InsertPoint.
                    ActiveMode = CallerCheck.az(968692596);
                    RouteText = PlaceCount > 0 ? (row + 1).ToString() : CallerCheck.az(968689865);
                    SetActiveView(CallerCheck.az(968692652));
                }
                else if (IsPressed(button, key, 968693158, 968695113))
                {
                    ActiveMode = CallerCheck.az(968694540);
                    SetActiveView(CallerCheck.az(968692652));
                }
                else if (IsPressed(button, key, 968693322, 968693309))
                {
                    if (row < lastRow)
                    {
                        HistoryGrid.CurrentCell = HistoryGrid.Rows[row + 1].Cells[0];
                    }
                }
                else if (IsPressed(button, key, 968693438, 968693707) && row > 0)
                {
                    // The row > 0 test is part of the else-if condition, so at row 0 this pair
                    // matches nothing and the input has no effect.
                    HistoryGrid.CurrentCell = HistoryGrid.Rows[row - 1].Cells[0];
                }
            }
            else if (view == CallerCheck.az(968692652) || view == CallerCheck.az(968692980))
            {
                // The filter grid serves two views. With the editor's view name, isEditing is true
                // and the confirm pairs write route legs or add points to OpenRoute. With the
                // other name, confirming navigates to the chosen row instead.
                bool isEditing = view == CallerCheck.az(968692652);
                int row = 0;
                int lastRow = 0;
                // filterMode is rebuilt on every call from whichever of FilterFromBox and
                // FilterToBox is visible, so the boxes' visibility is where the mode is kept.
                string filterMode = CallerCheck.az(968692513);
                if (FilterFromBox.Visible)
                {
                    filterMode = CallerCheck.az(968693734);
                }
                // FilterCount bounds the filter grid rows. When it is 0, row and lastRow stay 0
                // and both row moves do nothing.
                if (FilterCount > 0)
                {
                    row = FilterGrid.CurrentRow.Index;
                    lastRow = FilterCount - 1;
                }
                if (IsPressed(button, key, 968692861, 968695266))
                {
                    // Four pairs choose a category by writing its name into ExportPathBox, then
                    // refresh the grid with it and filterMode. Later refreshes reuse
                    // ExportPathBox.Text, so the category stays until another of these pairs is
                    // pressed.
                    ExportPathBox.Text = CallerCheck.az(968692466);
                    RefreshFilterGrid(ExportPathBox.Text, filterMode);
                }
                else if (IsPressed(button, key, 968692757, 968695280))
                {
                    ExportPathBox.Text = CallerCheck.az(968691264);
                    RefreshFilterGrid(ExportPathBox.Text, filterMode);
                }
                else if (IsPressed(button, key, 968692781, 968695174))
                {
                    ExportPathBox.Text = CallerCheck.az(968691274);
                    RefreshFilterGrid(ExportPathBox.Text, filterMode);
                }
                else if (IsPressed(button, key, 968693189, 968695188))
                {
                    ExportPathBox.Text = CallerCheck.az(968691390);
                    RefreshFilterGrid(ExportPathBox.Text, filterMode);
                }
                else if (IsPressed(button, key, 968693213, 968695194))
                {
                    // Acts only while BearingLabel is non-empty. In the editor it writes, reloads
                    // and redraws the legs of OpenRoute, in that order, and returns to the history
                    // view. Otherwise it clears the session and navigates to the current filter
                    // row, skipping NavigateTo when no row is selected.
                    if (BearingLabel.Text != string.Empty)
                    {
                        if (isEditing)
                        {
                            WriteRouteLegs(OpenRoute);
                            LoadRoutePlaces(OpenRoute);
                            DrawRouteLegs(OpenRoute);
                            SetActiveView(CallerCheck.az(968692613));
                        }
                        else
                        {
                            ClearSession();
                            if (FilterGrid.SelectedRows.Count > 0)
                            {
                                // The guard counts SelectedRows, but the cells are read from
                                // CurrentRow through Value, not FormattedValue, and parsed with
                                // the current culture.
                                double latitude = double.Parse(FilterGrid.CurrentRow.Cells[2].Value.ToString());
                                double longitude = double.Parse(FilterGrid.CurrentRow.Cells[3].Value.ToString());
                                string name = FilterGrid.CurrentRow.Cells[0].Value.ToString();
                                NavigateTo(latitude, longitude, name);
                            }
                        }
                    }
                }
                else if (IsPressed(button, key, 968693236, 968695211))
                {
                    // Swapping which box is visible flips filterMode to match. The typed and
                    // pending text are cleared, and the grid is refreshed with the new mode.
                    if (FilterFromBox.Visible)
                    {
                        FilterToBox.Visible = true;
                        FilterFromBox.Visible = false;
                        filterMode = CallerCheck.az(968692513);
                    }
                    else
                    {
                        FilterToBox.Visible = false;
                        FilterFromBox.Visible = true;
                        filterMode = CallerCheck.az(968693734);
                    }
                    ExportNameBox.Text = string.Empty;
                    ExportNoteBox.Text = string.Empty;
                    RefreshFilterGrid(ExportPathBox.Text, filterMode);
                }
                else if (IsPressed(button, key, 968693135, 968695224))
                {
                    ExportNameBox.Text = string.Empty;
                    ExportNoteBox.Text = string.Empty;
                    DisplayText = string.Empty;
                    RefreshFilterGrid(ExportPathBox.Text, filterMode);
                }
                else if (IsPressed(button, key, 968693411, 968693256))
                {
                    // Removes the last character of ExportNameBox and clears the pending text in
                    // ExportNoteBox. Every change in this view refreshes the whole grid rather
                    // than selecting a row.
                    if (ExportNameBox.Text.Length > 0)
                    {
                        string text = ExportNameBox.Text;
                        ExportNameBox.Text = text.Substring(0, text.Length - 1);
                        ExportNoteBox.Text = string.Empty;
                        DisplayText = string.Empty;
                        RefreshFilterGrid(ExportPathBox.Text, filterMode);
                    }
                }
                else if (IsPressed(button, key, 968693399, 968693286))
                {
                    // Appends the pending text and refreshes even when ExportNoteBox is empty.
                    ExportNameBox.Text = ExportNameBox.Text + ExportNoteBox.Text;
                    ExportNoteBox.Text = string.Empty;
                    DisplayText = string.Empty;
                    RefreshFilterGrid(ExportPathBox.Text, filterMode);
                }
                else if (IsPressed(button, key, 968693158, 968695113))
                {
                    // In the navigation view this pair returns to the map. In the editor,
                    // ActionLabel's text chooses between append and insert. Append stays in this
                    // view. Insert then writes, reloads and redraws the legs and returns to the
                    // history view.
                    if (!isEditing)
                    {
                        SetActiveView(CallerCheck.az(968690489));
                    }
                    else if (ActionLabel.Text == CallerCheck.az(968692624))
                    {
                        if (FilterCount > 0)
                        {
                            // Latitude and longitude are passed as the text of cells 2 and 3,
                            // without parsing. The point name comes from GetFilterPointName.
                            AppendPoint(OpenRoute, GetFilterPointName(), FilterGrid.CurrentRow.Cells[2].Value.ToString(), FilterGrid.CurrentRow.Cells[3].Value.ToString());
                            ExportNameBox.Text = string.Empty;
                            ExportNoteBox.Text = string.Empty;
                            RefreshFilterGrid(ExportPathBox.Text, filterMode);
                        }
                    }
                    else if (ActionLabel.Text == CallerCheck.az(968692634))
                    {
                        if (FilterCount > 0)
                        {
                            InsertPoint(OpenRoute, RouteText, GetFilterPointName(), FilterGrid.CurrentRow.Cells[2].Value.ToString(), FilterGrid.CurrentRow.Cells[3].Value.ToString());
                            ExportNameBox.Text = string.Empty;
                            ExportNoteBox.Text = string.Empty;
                            RefreshFilterGrid(ExportPathBox.Text, filterMode);
                        }
                        // These three calls and the view switch run whether or not a point was
                        // inserted, so insert mode always goes back to the history view.
                        WriteRouteLegs(OpenRoute);
                        LoadRoutePlaces(OpenRoute);
                        DrawRouteLegs(OpenRoute);
                        SetActiveView(CallerCheck.az(968692613));
                    }
                }
                else if (IsPressed(button, key, 968693322, 968693309))
                {
                    if (row < lastRow)
                    {
                        FilterGrid.CurrentCell = FilterGrid.Rows[row + 1].Cells[0];
                    }
                }
                else if (IsPressed(button, key, 968693438, 968693707))
                {
                    if (row > 0)
                    {
                        FilterGrid.CurrentCell = FilterGrid.Rows[row - 1].Cells[0];
                    }
                }
                else
                {
                    CycleKeypadText(button, key);
                }
            }
            else if (view == CallerCheck.az(968692520))
            {
                int row = 0;
                // lastRow comes from NearestCount whichever grid is visible, so both grids are
                // bounded by the same count.
                int lastRow = NearestCount - 1;
                // row comes from whichever of RouteGrid and WaypointGrid is visible, with
                // RouteGrid checked first. If neither grid is visible, row stays 0.
                if (RouteGrid.Visible)
                {
                    row = RouteGrid.CurrentRow.Index;
                }
                else if (WaypointGrid.Visible)
                {
                    row = WaypointGrid.CurrentRow.Index;
                }
                if (IsPressed(button, key, 968692861, 968695266))
                {
                    SetActiveView(CallerCheck.az(968690489));
                }
                else if (IsPressed(button, key, 968692757, 968695280))
                {
                    SetActiveView(CallerCheck.az(968692356));
                }
                else if (IsPressed(button, key, 968692781, 968695174))
                {
                    SetActiveView(CallerCheck.az(968692286));
                }
                else if (IsPressed(button, key, 968693213, 968695194))
                {
                    // The two grids keep coordinates in different columns: RouteGrid in cells 3
                    // and 4, WaypointGrid in cells 4 and 5. If neither grid is visible, NavigateTo
                    // receives 0, 0 and an empty name.
                    ClearSession();
                    double latitude = 0d;
                    double longitude = 0d;
                    string name = string.Empty;
                    if (RouteGrid.Visible)
                    {
                        latitude = double.Parse(RouteGrid.Rows[row].Cells[3].FormattedValue.ToString());
                        longitude = double.Parse(RouteGrid.Rows[row].Cells[4].FormattedValue.ToString());
                        name = RouteGrid.Rows[row].Cells[0].FormattedValue.ToString();
                    }
                    else if (WaypointGrid.Visible)
                    {
                        // When cell 0 of a waypoint is empty, the name falls back to cell 1, the
                        // same rule GetFilterPointName applies.
                        latitude = double.Parse(WaypointGrid.Rows[row].Cells[4].FormattedValue.ToString());
                        longitude = double.Parse(WaypointGrid.Rows[row].Cells[5].FormattedValue.ToString());
                        name = WaypointGrid.Rows[row].Cells[0].FormattedValue.ToString();
                        if (name == string.Empty)
                        {
                            name = WaypointGrid.Rows[row].Cells[1].FormattedValue.ToString();
                        }
                    }
                    NavigateTo(latitude, longitude, name);
                }
                else if (IsPressed(button, key, 968693322, 968693309))
                {
                    if (row < lastRow)
                    {
                        if (RouteGrid.Visible)
                        {
                            // Moves follow the same visibility order as the row lookup, so the
                            // grid whose row was read is the grid that moves.
                            RouteGrid.CurrentCell = RouteGrid.Rows[row + 1].Cells[0];
                        }
                        else if (WaypointGrid.Visible)
                        {
                            WaypointGrid.CurrentCell = WaypointGrid.Rows[row + 1].Cells[0];
                        }
                    }
                }
                else if (IsPressed(button, key, 968693438, 968693707))
                {
                    if (row > 0)
                    {
                        if (RouteGrid.Visible)
                        {
                            RouteGrid.CurrentCell = RouteGrid.Rows[row - 1].Cells[0];
                        }
                        else if (WaypointGrid.Visible)
                        {
                            WaypointGrid.CurrentCell = WaypointGrid.Rows[row - 1].Cells[0];
                        }
                    }
                }
                else if (IsPressed(button, key, 968692994, 968695053))
                {
                    if (MessageLabel.Text != string.Empty)
                    {
                        // Each of these four pairs acts only while its caption is non-empty. It
                        // sets LanguageTextBox to one of two texts chosen by DistanceUnit, then
                        // shows a category by one of the names the filter view writes into
                        // ExportPathBox.
                        LanguageTextBox.Text = DistanceUnit == CallerCheck.az(968690557) ? CallerCheck.az(968692542) : CallerCheck.az(968692947);
                        ShowCategory(CallerCheck.az(968691390));
                    }
                }
                else if (IsPressed(button, key, 968693029, 968695058))
                {
                    if (CurrentLabel.Text != string.Empty)
                    {
                        LanguageTextBox.Text = DistanceUnit == CallerCheck.az(968690557) ? CallerCheck.az(968693739) : CallerCheck.az(968693646);
                        ShowCategory(CallerCheck.az(968691274));
                    }
                }
                else if (IsPressed(button, key, 968693052, 968695075))
                {
                    if (LevelLabel.Text != string.Empty)
                    {
                        LanguageTextBox.Text = DistanceUnit == CallerCheck.az(968690557) ? CallerCheck.az(968693677) : CallerCheck.az(968693568);
                        ShowCategory(CallerCheck.az(968691264));
                    }
                }
                else if (IsPressed(button, key, 968693463, 968695088))
                {
                    if (FooterLabel.Text != string.Empty)
                    {
                        LanguageTextBox.Text = DistanceUnit == CallerCheck.az(968690557) ? CallerCheck.az(968693607) : CallerCheck.az(968693627);
                        ShowCategory(CallerCheck.az(968692466));
                    }
                }
                else if (IsPressed(button, key, 968692869, 968694820))
                {
                    if (CoordinatesLabel.Text != string.Empty)
                    {
                        // These three pairs read cell 2 from WaypointGrid at the row index found
                        // above, whichever grid is visible. Each sends two datagrams: a prefix
                        // plus FormatCompactValue of the value, then a second prefix plus
                        // ShortHexCode of the value's current-culture text.
                        double value = double.Parse(WaypointGrid.Rows[row].Cells[2].FormattedValue.ToString());
                        MulticastForm.SendDatagram(CallerCheck.az(968693535) + FormatCompactValue(value));
                        string code = ShortHexCode(value.ToString());
                        MulticastForm.SendDatagram(CallerCheck.az(968693548) + code);
                    }
                }
                else if (IsPressed(button, key, 968692893, 968694826))
                {
                    if (ScaleLabel.Text != string.Empty)
                    {
                        double value = double.Parse(WaypointGrid.Rows[row].Cells[2].FormattedValue.ToString());
                        MulticastForm.SendDatagram(CallerCheck.az(968693564) + FormatCompactValue(value));
                        string code = ShortHexCode(value.ToString());
                        MulticastForm.SendDatagram(CallerCheck.az(968698061) + code);
                    }
                }
                else if (IsPressed(button, key, 968692917, 968694840))
                {
                    if (NoteLabel.Text != string.Empty)
                    {
                        double value = double.Parse(WaypointGrid.Rows[row].Cells[2].FormattedValue.ToString());
                        // This pair sends three datagrams instead of two: the value formatted by
                        // FormatPaddedValue, then LongHexCode and MediumHexCode of its text, each
                        // after its own prefix.
                        MulticastForm.SendDatagram(CallerCheck.az(968698077) + FormatPaddedValue(value));
                        string longCode = LongHexCode(value.ToString());
                        MulticastForm.SendDatagram(CallerCheck.az(968698086) + longCode);
                        string mediumCode = MediumHexCode(value.ToString());
                        MulticastForm.SendDatagram(CallerCheck.az(968698090) + mediumCode);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Whether the given button or key was pressed.
    /// </summary>
    private static bool IsPressed(string button, string key, int buttonId, int keyId)
    {
        // A pair matches when either the button equals the string for buttonId or the key equals
        // the string for keyId, so one input source is enough. CallerCheck.az is called for both
        // ids on every test, and one input may be tested against many pairs.
        return button == CallerCheck.az(buttonId) || key == CallerCheck.az(keyId);
    }

    /// <summary>
    /// Sets the travel target and returns to the map view.
    /// </summary>
    private void NavigateTo(double latitude, double longitude, string name)
    {
        // The leg always starts at the current home position with an empty start name. The pace is
        // computed with GroundSpeed and the segment is drawn before HasSelection is set and the
        // view switches.
        TargetLatitude = latitude;
        TargetLongitude = longitude;
        TargetName = name;
        LegStartLatitude = HomeLatitude;
        LegStartLongitude = HomeLongitude;
        LegStartName = string.Empty;
        ComputeAndShowPace(LegStartName, TargetName, LegStartLatitude, LegStartLongitude, TargetLatitude, TargetLongitude, GroundSpeed);
        DrawSegment(LegStartLatitude, LegStartLongitude, TargetLatitude, TargetLongitude);
        HasSelection = true;
        SetActiveView(CallerCheck.az(968690489));
    }

    /// <summary>
    /// Updates the route list's captions for the chosen row.
    /// </summary>
    private void UpdateRouteLabels(int row)
    {
        // Captions are blanked only for the row of the loaded route. Every other row, and every
        // row while no route is loaded, gets the two fixed captions. The row must be a valid
        // SettingsGrid index, because column 0 is read for the comparison.
        bool isActiveRoute = RouteActive && ActiveRoute == SettingsGrid.Rows[row].Cells[0].Value.ToString();
        ActionLabel.Text = isActiveRoute ? string.Empty : CallerCheck.az(968692713);
        DescriptionLabel.Text = isActiveRoute ? string.Empty : CallerCheck.az(968692723);
    }

    /// <summary>
    /// The name of the point chosen in the filter grid.
    /// </summary>
    private string GetFilterPointName()
    {
        // Column 0 is used when its text is non-empty, and column 1 otherwise. Both reads call
        // Value.ToString() on the current row, so the grid needs a current row with non-null cell
        // values.
        if (FilterGrid.CurrentRow.Cells[0].Value.ToString() != string.Empty)
        {
            return FilterGrid.CurrentRow.Cells[0].Value.ToString();
        }
        return FilterGrid.CurrentRow.Cells[1].Value.ToString();
    }
}
