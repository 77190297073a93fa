using System;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using PerpetuumSoft.Instrumentation.Windows.Forms;

/// <summary>
/// Starts MapForm as the program does, with its settings and route file in a new folder, and
/// presses its face buttons through its own mouse handler.
/// </summary>
internal static class Harness
{
    private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    public static string NewSettingsFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "mfdgps-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
        return folder;
    }

    /// <summary>
    /// A shown MapForm; ini lines, when given, are written to its settings file before it loads.
    /// </summary>
    public static MapForm StartMap(string ini = null)
    {
        NewSettingsFolder();
        MapForm map = new MapForm();
        if (ini != null)
        {
            File.WriteAllText(Get<string>(map, "IniPath"), ini);
        }
        map.Show();
        Pump();
        return map;
    }

    /// <summary>
    /// Switches the map on at a position, as the simulator does, and runs one refresh tick.
    /// </summary>
    public static void Fly(MapForm map, double latitude, double longitude, double heading, double speed)
    {
        map.SetSpeedFactor(latitude);
        map.SetOffsetX(longitude);
        map.SetTargetRatio(heading);
        map.SetMinValue(speed);
        map.SetTimerRunning(true);
        Call(map, "RedrawIfReady");
    }

    public static void Press(MapForm map, int id)
    {
        IndicatorWidget widget = Get<IndicatorWidget>(map, "InstrumentWidget");
        Rectangle bounds = widget.Instrument.GetObject(CallerCheck.az(id)).Bounds;
        int x = (int)((bounds.X + bounds.Width / 2) * widget.ZoomScale);
        int y = (int)((bounds.Y + bounds.Height / 2) * widget.ZoomScale);
        Call(map, "OnMapMouseDown", widget, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
    }

    public static string Caption(MapForm map, string field)
    {
        return Get<PerpetuumSoft.Instrumentation.Model.Label>(map, field).Text;
    }

    public static T Get<T>(object target, string name)
    {
        Type type = target as Type ?? target.GetType();
        object instance = target is Type ? null : target;
        FieldInfo field = type.GetField(name, Any);
        return (T)(field != null ? field.GetValue(instance) : type.GetProperty(name, Any).GetValue(instance));
    }

    public static void Set(object target, string name, object value)
    {
        Type type = target as Type ?? target.GetType();
        type.GetField(name, Any).SetValue(target is Type ? null : target, value);
    }

    public static object Call(object target, string name, params object[] args)
    {
        try
        {
            return target.GetType().GetMethod(name, Any).Invoke(target, args);
        }
        catch (TargetInvocationException ex)
        {
            throw ex.InnerException;
        }
    }

    /// <summary>
    /// Hands the map to Manager on a free loopback port, sends the calls there as the simulator
    /// does, and pumps the form's messages until done says so or five seconds pass.
    /// </summary>
    public static void Simulate(MapForm map, Func<bool> done, params string[] calls)
    {
        int port;
        using (UdpClient probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
        {
            port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
        }
        Manager.Map = map;
        Manager.initMSFS(port, "HOME");
        try
        {
            using (UdpClient simulator = new UdpClient())
            {
                foreach (string call in calls)
                {
                    byte[] data = Encoding.ASCII.GetBytes(call);
                    simulator.Send(data, data.Length, new IPEndPoint(IPAddress.Loopback, port));
                }
            }
            DateTime until = DateTime.Now.AddSeconds(5);
            while (!done() && DateTime.Now < until)
            {
                Pump();
            }
        }
        finally
        {
            Manager.simConnectClose();
        }
    }

    public static void Pump(int milliseconds = 50)
    {
        DateTime until = DateTime.Now.AddMilliseconds(milliseconds);
        do
        {
            Application.DoEvents();
        }
        while (DateTime.Now < until);
    }

    /// <summary>
    /// Points MulticastForm's send at a loopback port and returns a client that reads what it sends.
    /// </summary>
    public static UdpClient CaptureDatagrams()
    {
        UdpClient receiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        receiver.Client.ReceiveTimeout = 3000;
        Set(typeof(MulticastForm), "_clientSocket", new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp));
        MulticastForm.MulticastEndPoint = (IPEndPoint)receiver.Client.LocalEndPoint;
        return receiver;
    }

    public static string Receive(UdpClient receiver)
    {
        IPEndPoint from = null;
        return Encoding.ASCII.GetString(receiver.Receive(ref from));
    }

    public static object Scalar(MapForm map, string sql)
    {
        using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + Get<string>(map, "AppDataFolder") + ";Version=3;"))
        {
            connection.Open();
            using (SQLiteCommand command = new SQLiteCommand(sql, connection))
            {
                return command.ExecuteScalar();
            }
        }
    }
}
