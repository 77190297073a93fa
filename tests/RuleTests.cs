using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using TatukGIS.NDK;
using TatukGIS.NDK.WinForms;
using Xunit;
using static Harness;

/// <summary>
/// The rules, branches and error paths the jobs rest on.
/// </summary>
public class RuleTests
{
    private static string Id(int id) => CallerCheck.az(id);

    [Fact]
    public void DistancesAreNauticalMilesOrKilometresByTheUnitSetting()
    {
        using (MapForm map = StartMap())
        {
            double nm = (double)Call(map, "ComputeDistance", 0.0, 0.0, 0.0, 1.0, Id(968690557));
            double km = (double)Call(map, "ComputeDistance", 0.0, 0.0, 0.0, 1.0, Id(968690433));
            // One degree of longitude on the equator is about 111.2 km.
            Assert.Equal(111.2, km, 1);
            // Nautical miles are kilometres × 0.539957.
            Assert.Equal(km * 0.539957, nm, 6);
        }
    }

    [Fact]
    public void PaceShowsUnitBearingAndTimeToGo()
    {
        using (MapForm map = StartMap())
        {
            // One degree east at 10 kt is 60.10 nm at bearing 090, and 6.01 h rounds to 6 h 1 min.
            Call(map, "ComputeAndShowPace", string.Empty, "B", 0.0, 0.0, 0.0, 1.0, 10.0);
            Assert.Equal("60.10 nm", Get<TextBox>(map, "SettingsValueBox").Text);
            Assert.Equal("BRG 90.0", Get<TextBox>(map, "SettingsUnitBox").Text);
            Assert.Equal("6 h 1 min", Get<TextBox>(map, "SettingsNameBox").Text);
            Call(map, "ComputeAndShowPace", string.Empty, "B", 0.0, 0.0, 0.0, 1.0, 1.0);
            // At 1 kt the same leg shows Now instead of a time.
            Assert.Equal("Now", Get<TextBox>(map, "SettingsNameBox").Text);
        }
    }

    [Fact]
    public void ArrivalAdvancesTheRouteLegOrEndsTheRoute()
    {
        using (MapForm map = StartMap())
        {
            Call(map, "AppendPoint", "1", "A", "0", "0");
            Call(map, "AppendPoint", "1", "B", "0", "1");
            Call(map, "WriteRouteLegs", "1");
            Set(map, "RouteActive", true);
            Set(map, "ActiveRoute", "1");
            Set(map, "ActiveLeg", "1");
            // 0.001° short of B on the equator is about 0.06 nm, which counts as arrival at 100 kt
            // and moves the leg from 1 to 2.
            Call(map, "ComputeAndShowPace", "A", "B", 0.0, 0.999, 0.0, 1.0, 100.0);
            Assert.Equal("2", Get<string>(map, "ActiveLeg"));
            Assert.Equal("B", Get<string>(map, "TargetName"));
            Assert.True(Get<bool>(map, "RouteActive"));
            // Arriving on the last leg ends the route.
            Call(map, "ComputeAndShowPace", "A", "B", 0.0, 0.999, 0.0, 1.0, 100.0);
            Assert.False(Get<bool>(map, "RouteActive"));
        }
    }

    [Fact]
    public void ArrivalAtADirectToTargetClearsItAndStandingStillDoesNot()
    {
        using (MapForm map = StartMap())
        {
            Set(map, "HasSelection", true);
            // At zero speed the same 0.06 nm does not count as arrival.
            Call(map, "ComputeAndShowPace", string.Empty, "T", 0.0, 0.999, 0.0, 1.0, 0.0);
            Assert.True(Get<bool>(map, "HasSelection"));
            // 0.01°, about 0.6 nm, is not arrival, but it shows the export panel.
            Call(map, "ComputeAndShowPace", string.Empty, "T", 0.0, 0.99, 0.0, 1.0, 100.0);
            Assert.True(Get<bool>(map, "HasSelection"));
            Assert.True(Get<Panel>(map, "ExportPanel").Visible);
            Call(map, "ComputeAndShowPace", string.Empty, "T", 0.0, 0.999, 0.0, 1.0, 100.0);
            Assert.False(Get<bool>(map, "HasSelection"));
        }
    }

    [Fact]
    public void RadioCodeIsTheFrequencyDigitsReadAsHexadecimal()
    {
        using (MapForm map = StartMap())
        {
            Assert.Equal("5200", Call(map, "ShortHexCode", "11450"));
        }
    }

    [Fact]
    public void KeypadCyclesWithinAGroupAndRestartsInAnother()
    {
        using (MapForm map = StartMap())
        {
            var seen = new List<string>();
            for (int i = 0; i < 5; i++)
            {
                Call(map, "CycleKeypadText", string.Empty, "C34");
                seen.Add(Get<string>(map, "DisplayText"));
            }
            // The same key with no earlier text goes through four texts and then back to the
            // first.
            Assert.Equal(new[] { "R34", "RougeEF", "BlancEF", "OrangeEF", "R34" }, seen);
            Call(map, "CycleKeypadText", "B45", string.Empty);
            // A key from another group starts again from that group's first text.
            Assert.Equal("F45", Get<string>(map, "DisplayText"));
            Call(map, "CycleKeypadText", string.Empty, "D45");
            Assert.Equal("Cyan", Get<string>(map, "DisplayText"));
        }
    }

    [Fact]
    public void FirstRouteAndFirstPlaceAreNumberedOneAndInsertsGoBefore()
    {
        using (MapForm map = StartMap())
        {
            Call(map, "AddRoute");
            Call(map, "AddRoute");
            Assert.Equal(2L, Scalar(map, "SELECT MAX(Name) FROM Route"));
            // A comma decimal is accepted and stored as 46.5.
            Call(map, "AppendPoint", "1", "A", "46,5", "6.9");
            Call(map, "AppendPoint", "1", "B", "46.6", "7.0");
            // Inserting at position 2 puts C before the place that held it.
            Call(map, "InsertPoint", "1", "2", "C", "46.55", "6.95");
            Assert.Equal("A C B", Scalar(map, "SELECT group_concat(Name, ' ') FROM (SELECT Name FROM Place ORDER BY Order_Num)"));
            Assert.Equal(46.5, Scalar(map, "SELECT Lat_Loc FROM Place WHERE Name = 'A'"));
        }
    }

    [Fact]
    public void PlanGivesTheFirstLegNoDistanceAndTotalsTheRest()
    {
        using (MapForm map = StartMap())
        {
            // Planned in another order than their names, so that each leg is taken from the one
            // before it in the plan.
            Call(map, "AppendPoint", "1", "A", "0", "0");
            Call(map, "AppendPoint", "1", "C", "0", "1");
            Call(map, "AppendPoint", "1", "B", "1", "1");
            foreach (string place in new[] { "A", "C", "B" })
            {
                Call(map, "AddToRoutePlan", "1", place);
            }
            // The first planned place has no leg; C lies 1° east of A, 60.10 nm away, and B lies
            // due north of C, bearing 0.
            Assert.Equal(string.Empty, Scalar(map, "SELECT DISTANCE FROM Itineraire WHERE Nom = 'A'"));
            Assert.Equal("60.10000", Scalar(map, "SELECT DISTANCE FROM Itineraire WHERE Nom = 'C'"));
            Assert.Equal("1.00000", Scalar(map, "SELECT TOTAL_DIFF FROM Itineraire WHERE Nom = 'C'"));
            Assert.Equal("0", Scalar(map, "SELECT BEARING FROM Itineraire WHERE Nom = 'B'"));
            Assert.Equal("1.00000", Scalar(map, "SELECT TOTAL_DIFF FROM Itineraire WHERE Nom = 'B'"));
            Assert.Equal(3, Get<int>(map, "PlaceCount"));
        }
    }

    [Fact]
    public void DeletingARouteRenumbersTheRestWithTheirPlacesPlansAndLegs()
    {
        using (MapForm map = StartMap())
        {
            for (int i = 0; i < 3; i++)
            {
                Call(map, "AddRoute");
            }
            Call(map, "AppendPoint", "2", "Y", "0", "0");
            Call(map, "AppendPoint", "3", "A", "0", "0");
            Call(map, "AppendPoint", "3", "B", "0", "1");
            Call(map, "AddToRoutePlan", "3", "A");
            Call(map, "AddToRoutePlan", "3", "B");
            Call(map, "WriteRouteLegs", "3");
            // Route 3 becomes 2 in Route, Itineraire, Place (the Icon column) and segment
            // together.
            Call(map, "DeleteRoute", "2");
            Assert.Equal("1 2", Scalar(map, "SELECT group_concat(Name, ' ') FROM (SELECT Name FROM Route ORDER BY Name)"));
            Assert.Equal("2 2", Scalar(map, "SELECT group_concat(Parent_Route, ' ') FROM Itineraire"));
            Assert.Equal("2 2", Scalar(map, "SELECT group_concat(Icon, ' ') FROM Place"));
            Assert.Equal(2L, Scalar(map, "SELECT COUNT(*) FROM segment WHERE sid = '2'"));
            Assert.Equal(2, Get<int>(map, "RouteCount"));
        }
    }

    [Fact]
    public void ZoomStopsAtItsEnds()
    {
        using (MapForm map = StartMap())
        {
            Harness.Fly(map, 46.5, 6.9, 0, 0);
            // Zoom runs from 0 to 6; a step past either end leaves it unchanged.
            map.SetRowCount(6);
            map.RunAction17(0);
            Assert.Equal(6, map.GetRowCount());
            map.SetRowCount(0);
            map.RunAction18(0);
            Assert.Equal(0, map.GetRowCount());
        }
    }

    [Fact]
    public void LayerRebuildKeepsOneLayerOfEachName()
    {
        using (MapForm map = StartMap())
        {
            Harness.Fly(map, 46.5, 6.9, 0, 0);
            Call(map, "UpdateVisibleLayers", true);
            // A second rebuild must replace the layers, not add copies of them.
            Call(map, "UpdateVisibleLayers", true);
            TGIS_List items = ((TGIS_Viewer)Get<TGIS_ViewerWnd>(map, "MapViewer")).Items;
            var names = new HashSet<string>();
            for (int i = 0; i < items.Count; i++)
            {
                Assert.True(names.Add(((TGIS_LayerAbstract)items[i]).Name));
            }
        }
    }

    [Fact]
    public void LockedPositionIgnoresTheWheel()
    {
        using (MapForm map = StartMap())
        {
            Get<ToolStripMenuItem>(map, "LockMenuItem").Checked = true;
            // While locked the wheel is ignored and the width stays at 494.
            Call(map, "OnMapMouseWheel", map, new MouseEventArgs(MouseButtons.None, 0, 20, 20, 120));
            Assert.Equal(494, map.Width);
            Get<ToolStripMenuItem>(map, "LockMenuItem").Checked = false;
            Call(map, "OnMapMouseWheel", map, new MouseEventArgs(MouseButtons.None, 0, 60, 60, 120));
            Assert.Equal(509, map.Width);
        }
    }

    [Fact]
    public void SimulatorReachesOnlyMapFormsOwnPublicMethods()
    {
        using (MapForm map = StartMap())
        {
            // Hide and ApplyZoom are sent but have no effect; the test waits only on SetOffsetX.
            Simulate(map, () => map.GetOffsetX() != 0, "Hide", "ApplyZoom 2", "SetOffsetX 6.9");
            Assert.Equal(6.9, map.GetOffsetX());
            Assert.True(map.Visible);
            Assert.Equal(494, map.Width);
        }
    }
}
