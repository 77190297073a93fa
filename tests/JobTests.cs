using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using PerpetuumSoft.Instrumentation.Model;
using TatukGIS.NDK;
using TatukGIS.NDK.WinForms;
using Xunit;
using static Harness;

/// <summary>
/// One test for each job of the program, from its start.
/// </summary>
public class JobTests
{
    private static string Id(int id) => CallerCheck.az(id);

    [Fact]
    public void StartLoadsSettingsFaceLayersAndTimer()
    {
        using (MapForm map = StartMap())
        {
            TGIS_ViewerWnd viewer = Get<TGIS_ViewerWnd>(map, "MapViewer");
            Assert.NotNull(viewer.Get(Id(968691264)));
            Assert.NotNull(viewer.Get(Id(968696478)));
            Assert.Equal(Id(968690489), Get<string>(map, "CurrentView"));
            Assert.True(Get<Timer>(map, "RefreshTimer").Enabled);
            // AppDataFolder is a file path; the route database exists right after start.
            Assert.True(File.Exists(Get<string>(map, "AppDataFolder")));
        }
    }

    [Fact]
    public void DatagramsFromTheSimulatorMoveAndTurnTheMap()
    {
        using (MapForm map = StartMap())
        {
            // Waits on the last datagram's effect, the running timer, before checking what the
            // earlier ones set.
            Simulate(map, map.IsTimerRunning, "SetSpeedFactor 46.5", "SetOffsetX 6.9", "SetTargetRatio 30", "SetTimerRunning True");
            // One refresh so the viewer follows the new position.
            Call(map, "RedrawIfReady");
            TGIS_ViewerWnd viewer = Get<TGIS_ViewerWnd>(map, "MapViewer");
            // Center X is in spherical Mercator metres: 6378137 × 6.9° in radians is about 768,104
            // m, within half a metre.
            Assert.Equal(6378137 * 6.9 * Math.PI / 180, viewer.Center.X, 0);
            // A heading of 30° turns the map by −30°, in radians about −0.5236, so the track
            // points up.
            Assert.Equal(-30 * Math.PI / 180, viewer.RotationAngle, 6);
            Assert.NotNull(Get<TGIS_LayerVector>(map, "PointsLayer").FindFirst());
        }
    }

    [Fact]
    public void MainPageButtonsZoomTurnAndToggleLayers()
    {
        using (MapForm map = StartMap())
        {
            Fly(map, 46.5, 6.9, 0, 0);
            Press(map, 968693486);
            Assert.Equal(2, map.GetRowCount());
            // The new zoom step is written to the settings file at once, not only on closing.
            Assert.Equal("2", OptionsForm.ReadSetting(Id(968691369), Id(968692094), Get<string>(map, "IniPath")));
            Press(map, 968692837);
            Assert.True(Get<bool>(map, "NorthUp"));
            TGIS_LayerVector points = Get<TGIS_LayerVector>(map, "PointsLayer");
            Press(map, 968693052);
            Assert.False(points.Active);
        }
    }

    [Fact]
    public void DirectToFromTheNearestPageShowsTheLegAndArrivalClearsIt()
    {
        using (MapForm map = StartMap())
        using (UdpClient receiver = CaptureDatagrams())
        {
            Fly(map, 46.5, 6.9, 0, 120);
            Press(map, 968693189);
            // The first rows are the places nearest 46.5, 6.9, taken from the shipped data.
            Assert.Equal("APTA", Get<DataGridView>(map, "RouteGrid").Rows[0].Cells[0].Value);
            Press(map, 968693029);
            Assert.Equal("NDBA", Get<DataGridView>(map, "WaypointGrid").Rows[0].Cells[0].Value);
            Press(map, 968693213);
            Assert.True(Get<bool>(map, "HasSelection"));
            // The chosen target's distance, bearing and time to go fill the boxes as soon as it is
            // selected.
            Assert.EndsWith(" nm", Get<TextBox>(map, "SettingsValueBox").Text);
            Assert.StartsWith("BRG ", Get<TextBox>(map, "SettingsUnitBox").Text);
            Assert.NotNull(Get<TGIS_LayerVector>(map, "BaseLayer").FindFirst());
            Press(map, 968692917);
            Call(map, "RedrawIfReady");
            Assert.StartsWith("EN", Receive(receiver));
            // 46.51, 6.885 is NDBA's position, so at 120 kt this refresh counts as arrival and
            // clears the target.
            Fly(map, 46.51, 6.885, 0, 120);
            Assert.False(Get<bool>(map, "HasSelection"));
        }
    }

    [Fact]
    public void AdfButtonSendsTheNdbFrequencyAndItsCodes()
    {
        using (MapForm map = StartMap())
        using (UdpClient receiver = CaptureDatagrams())
        {
            Fly(map, 46.5, 6.9, 0, 0);
            Press(map, 968693189);
            Press(map, 968693029);
            Press(map, 968692917);
            // One button sends three datagrams in this order: the frequency, then two codes.
            Assert.Equal(Id(968698077) + "356", Receive(receiver));
            Assert.StartsWith(Id(968698086), Receive(receiver));
            Assert.StartsWith(Id(968698090), Receive(receiver));
        }
    }

    [Fact]
    public void RouteIsCreatedPlannedActivatedAndDeleted()
    {
        using (MapForm map = StartMap())
        {
            Fly(map, 46.5, 6.9, 0, 0);
            Press(map, 968692781);
            Press(map, 968693135);
            // In an empty database the first route is numbered 1.
            Assert.Equal("1", Get<string>(map, "OpenRoute"));
            // The edit page's search that feeds these has hidden SQL, so the places go in directly.
            Call(map, "AppendPoint", "1", "APTA", "46.505", "6.905");
            Call(map, "AppendPoint", "1", "NDBA", "46.51", "6.885");
            // Reloaded so the page shows the appended places.
            Call(map, "LoadRoutePlaces", "1");
            Press(map, 968693236);
            Press(map, 968693322);
            Press(map, 968693236);
            Assert.NotEqual(string.Empty, Scalar(map, "SELECT DISTANCE FROM Itineraire WHERE Nom = 'NDBA'").ToString());
            Press(map, 968693158);
            Press(map, 968693213);
            // The route's legs are stored as one segment row per place, so two here.
            Assert.Equal(2L, Scalar(map, "SELECT COUNT(*) FROM segment WHERE sid = '1'"));
            Press(map, 968692781);
            Press(map, 968693099);
            Assert.True(Get<bool>(map, "RouteActive"));
            Assert.Equal("NDBA", Get<string>(map, "TargetName"));
            Press(map, 968692781);
            Press(map, 968692994);
            Assert.False(Get<bool>(map, "RouteActive"));
            Press(map, 968693236);
            // Deleting the only route leaves the Route table empty.
            Assert.Equal(0L, Scalar(map, "SELECT COUNT(*) FROM Route"));
        }
    }

    [Fact]
    public void KeypadTextOnTheSearchPageCyclesAppendsAndErases()
    {
        using (MapForm map = StartMap())
        {
            Fly(map, 46.5, 6.9, 0, 0);
            Press(map, 968693213);
            map.SelectModeOne(0);
            map.SelectModeOne(0);
            // Two presses of the same key move one step along its texts.
            Assert.Equal("RougeEF", Get<TextBox>(map, "ExportNoteBox").Text);
            map.RunAction19(0);
            Assert.Equal("RougeEF", Get<TextBox>(map, "ExportNameBox").Text);
            map.RunAction20(0);
            Assert.Equal("RougeE", Get<TextBox>(map, "ExportNameBox").Text);
        }
    }

    [Fact]
    public void WindowZoomAndPositionAreSavedAndRestored()
    {
        using (MapForm map = StartMap())
        {
            map.Location = new Point(120, 80);
            Call(map, "OnKeyZoom", map, new KeyEventArgs(Keys.Add));
            // One zoom step widens the default 494 to 509.
            Assert.Equal(509, map.Width);
            Call(map, "HandleSavePositionClicked", map, EventArgs.Empty);
            map.Close();
        }
        // Same settings folder as before, so this form reads what the first one saved.
        using (MapForm map = new MapForm())
        {
            map.Show();
            Pump();
            Assert.Equal(new Point(120, 80), map.Location);
            Assert.Equal(509, map.Width);
            // Shrinking stops at the last step that leaves the window a size.
            for (int i = 0; i < 40; i++)
            {
                Call(map, "OnKeyZoom", map, new KeyEventArgs(Keys.Subtract));
            }
            Call(map, "OnMapMouseWheel", map, new MouseEventArgs(MouseButtons.None, 0, 1, 1, -120));
            // After forty steps down, one more wheel turn leaves WindowZoom between 0.001 and
            // 0.03.
            Assert.InRange(Get<double>(map, "WindowZoom"), 0.001, 0.03);
        }
    }

    [Fact]
    public void OptionsFromTheContextMenuSaveTheProfileAndReturnToTheMap()
    {
        using (MapForm map = StartMap())
        using (Timer closer = new Timer { Interval = 100 })
        {
            Fly(map, 46.5, 6.9, 0, 0);
            closer.Tick += (sender, e) =>
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form is OptionsForm dialog)
                    {
                        // Stopped first so that a later tick cannot act on a dialog that is
                        // closing.
                        closer.Stop();
                        Get<NumericUpDown>(dialog, "sizeUpDown").Value = 5;
                        Get<CheckBox>(dialog, "checkBox3").Checked = false;
                        Call(dialog, "OnOkClick", dialog, EventArgs.Empty);
                        return;
                    }
                }
            };
            closer.Start();
            // The options entry is found by position; reordering the menu changes which entry is
            // clicked.
            Get<ContextMenuStrip>(map, "ContextMenu").Items[2].PerformClick();
            Assert.Equal(Id(968690489), Get<string>(map, "CurrentView"));
            Assert.True(Get<TGIS_ViewerWnd>(map, "MapViewer").Visible);
        }
        // A new dialog reads the profile that OK saved.
        using (OptionsForm options = new OptionsForm())
        {
            options.Show();
            Pump();
            Assert.Equal(5, Get<NumericUpDown>(options, "sizeUpDown").Value);
            Assert.False(Get<CheckBox>(options, "checkBox3").Checked);
        }
    }

    [Fact]
    public void NetworkWindowWritesItsFieldsOnClosingAndReadsThemAtStart()
    {
        string folder = NewSettingsFolder();
        // The HOME folder exists before the program below is started with HOME among its
        // arguments.
        Directory.CreateDirectory(Path.Combine(folder, "HOME"));
        using (MulticastForm link = new MulticastForm())
        {
            link.Show();
            Get<TextBox>(link, "port_TextBox").Text = "5500";
            Get<TextBox>(link, "multicastAdr_TextBox").Text = "239.1.1.1";
            // Closing is what writes the fields.
            link.Close();
        }
        using (MulticastForm link = new MulticastForm())
        {
            link.Show();
            Pump();
            Assert.Equal("5500", Get<TextBox>(link, "port_TextBox").Text);
            Assert.Equal("239.1.1.1", Get<TextBox>(link, "multicastAdr_TextBox").Text);
        }
        // Nine arguments name no multicast group: the program starts with the window that asks.
        string exe = typeof(MapForm).Assembly.Location;
        // The child process inherits XDG_CONFIG_HOME, so it writes under the same folder.
        using (Process program = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" 5500 HOME 127.0.0.1 5501 a b c d HOME") { UseShellExecute = false }))
        {
            string routes = Path.Combine(folder, "MFDGPS", "Routes.db3");
            DateTime until = DateTime.Now.AddSeconds(30);
            // The route database appearing shows that the main form started; the loop also stops
            // if the program exits or thirty seconds pass.
            while (!File.Exists(routes) && !program.HasExited && DateTime.Now < until)
            {
                Pump(100);
            }
            // Read before Kill, and the program is killed so that no process outlives the test.
            bool started = File.Exists(routes);
            if (!program.HasExited)
            {
                program.Kill();
            }
            Assert.True(started);
        }
    }

    [Fact]
    public void HostSurfaceSetsZoomLayerFamiliesHeaderAndPower()
    {
        using (MapForm map = StartMap())
        {
            Fly(map, 46.5, 6.9, 0, 0);
            map.SetRowCount(4);
            // Row count 4 sets the viewer zoom to 0.006.
            Assert.Equal(0.006, Get<TGIS_ViewerWnd>(map, "MapViewer").Zoom);
            map.RunAction17(0);
            Assert.Equal(5, map.GetRowCount());
            map.SetLocked(false);
            Assert.Null(Get<TGIS_ViewerWnd>(map, "MapViewer").Get(Id(968691390)));
            map.SetElementVisible(false);
            Assert.False(map.IsElementVisible());
            // Switching the timer off shows the detail group and hides the map.
            map.SetTimerRunning(false);
            Assert.True(Get<Group>(map, "DetailGroup").Visible);
            Assert.False(Get<TGIS_ViewerWnd>(map, "MapViewer").Visible);
        }
    }

    [Fact]
    public void UserLayerFileNamedInTheSettingsIsLoaded()
    {
        string ini = "[" + Id(968690898) + "]\r\n" + Id(968691616) + "=mine\r\n";
        string folder = NewSettingsFolder();
        // The file must exist before the form loads; an empty one is enough for the layer to be
        // added.
        File.WriteAllText(folder + Id(968691459) + "mine" + Id(968696331), string.Empty);
        MapForm map = new MapForm();
        // The form is built first only to read IniPath; Show comes after the lines are written.
        File.WriteAllText(Get<string>(map, "IniPath"), ini);
        using (map)
        {
            map.Show();
            Pump();
            Assert.NotNull(Get<TGIS_ViewerWnd>(map, "MapViewer").Get(Id(968696378)));
        }
    }
}
