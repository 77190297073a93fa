using System;
using System.Windows.Forms;

internal static class Program
{
    [STAThread]
    private static void Main()
    {
        Application.EnableVisualStyles();
        // The network window reads the command line, opens the multicast link and starts Manager.
        MulticastForm link = new MulticastForm();
        link.Show();
        MapForm map = new MapForm();
        Manager.Map = map;
        Application.Run(map);
    }
}
