using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;

/// <summary>
/// The simulator link: reads the datagrams GFADS sends and calls the MapForm method each one names,
/// for example "SetSpeedFactor 47.45" or "RunAction01 0", on the form's thread.
/// </summary>
public static class Manager
{
    public static MapForm Map;
    private static UdpClient udp;

    public static void initMSFS(int port, string name)
    {
        // An earlier socket is closed first so that the port can be bound again.
        simConnectClose();
        udp = new UdpClient(new IPEndPoint(IPAddress.Any, port));
        Thread reader = new Thread(Receive);
        reader.IsBackground = true;
        reader.Start(udp);
    }

    public static void simConnectClose()
    {
        if (udp != null)
        {
            udp.Close();
            udp = null;
        }
    }

    private static void Receive(object state)
    {
        UdpClient client = (UdpClient)state;
        IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
        while (true)
        {
            string text;
            try
            {
                text = Encoding.ASCII.GetString(client.Receive(ref from)).Trim();
            }
            catch (ObjectDisposedException)
            {
                // Closing the client in simConnectClose ends the blocking Receive, so this is how
                // the thread stops.
                return;
            }
            catch (SocketException)
            {
                return;
            }
            try
            {
                // A failing datagram is logged and skipped, and the loop keeps reading.
                Call(text);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Manager: " + text + ": " + ex.Message);
            }
        }
    }

    private static void Call(string text)
    {
        // The text splits at the first space into a method name and one argument string. For
        // example, "SetSpeedFactor 47.45" gives two parts.
        string[] parts = text.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        MethodInfo method = typeof(MapForm).GetMethod(parts[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
        if (method == null || Map == null)
        {
            return;
        }
        ParameterInfo[] parameters = method.GetParameters();
        object[] args = new object[parameters.Length];
        if (parameters.Length == 1)
        {
            // With the invariant culture, "47.45" parses as 47.45 whatever the machine's locale.
            args[0] = Convert.ChangeType(parts[1], parameters[0].ParameterType, CultureInfo.InvariantCulture);
        }
        // Control.Invoke blocks this thread until the method has run on the form's thread, so
        // datagrams are handled one at a time.
        Map.Invoke(new Action(() => method.Invoke(Map, args)));
    }
}
