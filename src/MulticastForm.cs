using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using TatukGIS.NDK;

public sealed partial class MapForm : Form {
	private delegate void SetCenterHandler(double x, double y);
	private delegate void SetBackColorHandler(Color color);
	private delegate TGIS_Point ConvertPointHandler(double x, double y);
	private delegate void ActivateLayersHandler(int index);
	private delegate void HideViewerHandler();
	private delegate void CommandHandler(string first, string second, string third);
	private delegate void SetRotationHandler(double x, double y, double angle);
	private delegate void ShowViewerHandler();
	private delegate void RefreshViewerHandler();
	private delegate void SetZoomHandler(double zoom);
	private delegate void StatusMessageHandler(string message);
}

public static class GeometryMath {
	public static double HaversineDistance(double lat1, double lon1, double lat2, double lon2) {
		double R = 6372.8; // In kilometers

		double dLat = ToRadians(lat2 - lat1);
		double dLon = ToRadians(lon2 - lon1);
		lat1 = ToRadians(lat1);
		lat2 = ToRadians(lat2);

		double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
			   Math.Sin(dLon / 2) * Math.Sin(dLon / 2) * Math.Cos(lat1) * Math.Cos(lat2);
		return R * 2 * Math.Asin(Math.Sqrt(a));
	}
	public static double InitialBearing(double lat1, double lon1, double lat2, double lon2) {
		double dLon = ToRadians(lon2 - lon1);
		lat1 = ToRadians(lat1);
		lat2 = ToRadians(lat2);

		double b = Math.Sin(dLon) * Math.Cos(lat2);
		double a = Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(dLon);
		double gamma = ToDegrees(Math.Atan2(b, a));

		if (gamma < 0) {
			return 180 + (180 + gamma);
		} else {
			return gamma;
		}
	}

	public static double ToRadians(double value) {
		return value * 0.0174532925;
	}

	public static double ToDegrees(double value) {
		return value * 57.2957795;
	}

	public static double[] ComputeDestination(double lat, double lon, double bearing, double distance, string dist) {
		double R = 0.0;
		if (dist == ("nm")) {
			R = 3440.065; // In NM
		} else if (dist == ("km")) {
			R = 6371; // In KM
		}

		double[] res = new double[2];

		double la1 = ToRadians(lat);
		double lo1 = ToRadians(lon);
		double la2 = ToRadians(bearing);

		double lo2 = ToDegrees(Math.Asin(
			Math.Sin(la1) * Math.Cos(distance / R) +
			Math.Cos(la1) * Math.Sin(distance / R) * Math.Cos(la2)));
		double lo3 = ToDegrees(lo1 + Math.Atan2(
			Math.Sin(la2) * Math.Sin(distance / R) * Math.Cos(la1),
			Math.Cos(distance / R) - Math.Sin(la1) * Math.Sin(ToRadians(lo2))));
		res[0] = lo2;
		res[1] = lo3;

		return res;
	}
}

public sealed class MulticastForm : Form {
	public String DataFilePath;
	private static Socket _clientSocket;
	public int Port;
	public IPAddress MulticastAddress;
	public static IPEndPoint MulticastEndPoint;
	
	#region Designer
	private System.ComponentModel.IContainer components;
	private System.Windows.Forms.Button configSaveClose_Button;
	private System.Windows.Forms.TextBox port_TextBox;
	private System.Windows.Forms.Label port_Label;
	private System.Windows.Forms.Label multicastAddress_Label;
	private System.Windows.Forms.Label localAddress_Label;
	private System.Windows.Forms.TextBox multicastAdr_TextBox;
	private System.Windows.Forms.TextBox mfdGPSport_TextBox;
	private System.Windows.Forms.Label mfgpsPort_Label;
	private System.Windows.Forms.TextBox localAddress_TextBox;
	protected override void Dispose(bool disposing) {
		if (disposing && components != null) {
			components.Dispose();
		}
		base.Dispose(disposing);
	}
	
	/// <summary>
	/// This method is required for Windows Forms designer support.
	/// Do not change the method contents inside the source code editor. The Forms designer might
	/// not be able to load this method if it was changed manually.
	/// </summary>
	private void InitializeComponent() {
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MulticastForm));
		this.configSaveClose_Button = new System.Windows.Forms.Button();
		this.port_TextBox = new System.Windows.Forms.TextBox();
		this.port_Label = new System.Windows.Forms.Label();
		this.multicastAddress_Label = new System.Windows.Forms.Label();
		this.localAddress_Label = new System.Windows.Forms.Label();
		this.multicastAdr_TextBox = new System.Windows.Forms.TextBox();
		this.mfdGPSport_TextBox = new System.Windows.Forms.TextBox();
		this.mfgpsPort_Label = new System.Windows.Forms.Label();
		this.localAddress_TextBox = new System.Windows.Forms.TextBox();
		this.SuspendLayout();
		// 
		// configSaveClose_Button
		// 
		this.configSaveClose_Button.Location = new System.Drawing.Point(83, 187);
		this.configSaveClose_Button.Name = "configSaveClose_Button";
		this.configSaveClose_Button.Size = new System.Drawing.Size(86, 26);
		this.configSaveClose_Button.TabIndex = 3;
		this.configSaveClose_Button.Text = "Save";
		this.configSaveClose_Button.UseVisualStyleBackColor = true;
		this.configSaveClose_Button.Click += new System.EventHandler(this.configSaveClose_OnClick);
		// 
		// port_TextBox
		// 
		this.port_TextBox.Location = new System.Drawing.Point(141, 24);
		this.port_TextBox.Name = "port_TextBox";
		this.port_TextBox.Size = new System.Drawing.Size(53, 20);
		this.port_TextBox.TabIndex = 0;
		// 
		// port_Label
		// 
		this.port_Label.AutoSize = true;
		this.port_Label.Location = new System.Drawing.Point(12, 27);
		this.port_Label.Name = "port_Label";
		this.port_Label.Size = new System.Drawing.Size(118, 13);
		this.port_Label.TabIndex = 4;
		this.port_Label.Text = "UDP port GFADS sends";
		// 
		// multicastAddress_Label
		// 
		this.multicastAddress_Label.AutoSize = true;
		this.multicastAddress_Label.Location = new System.Drawing.Point(12, 114);
		this.multicastAddress_Label.Name = "multicastAddress_Label";
		this.multicastAddress_Label.Size = new System.Drawing.Size(103, 13);
		this.multicastAddress_Label.TabIndex = 6;
		this.multicastAddress_Label.Text = "Multicast group IP";
		// 
		// localAddress_Label
		// 
		this.localAddress_Label.AutoSize = true;
		this.localAddress_Label.Location = new System.Drawing.Point(12, 144);
		this.localAddress_Label.Name = "localAddress_Label";
		this.localAddress_Label.Size = new System.Drawing.Size(122, 13);
		this.localAddress_Label.TabIndex = 8;
		this.localAddress_Label.Text = "Local address to multicast";
		// 
		// multicastAdr_TextBox
		// 
		this.multicastAdr_TextBox.Location = new System.Drawing.Point(141, 111);
		this.multicastAdr_TextBox.Name = "multicastAdr_TextBox";
		this.multicastAdr_TextBox.Size = new System.Drawing.Size(89, 20);
		this.multicastAdr_TextBox.TabIndex = 1;
		// 
		// mfdGPSport_TextBox
		// 
		this.mfdGPSport_TextBox.Location = new System.Drawing.Point(141, 141);
		this.mfdGPSport_TextBox.Name = "mfdGPSport_TextBox";
		this.mfdGPSport_TextBox.Size = new System.Drawing.Size(53, 20);
		this.mfdGPSport_TextBox.TabIndex = 2;
		// 
		// mfgpsPort_Label
		// 
		this.mfgpsPort_Label.AutoSize = true;
		this.mfgpsPort_Label.Location = new System.Drawing.Point(12, 79);
		this.mfgpsPort_Label.Name = "mfgpsPort_Label";
		this.mfgpsPort_Label.Size = new System.Drawing.Size(98, 13);
		this.mfgpsPort_Label.TabIndex = 9;
		this.mfgpsPort_Label.Text = "Avionics GPS source";
		// 
		// localAddress_TextBox
		// 
		this.localAddress_TextBox.Location = new System.Drawing.Point(141, 76);
		this.localAddress_TextBox.Name = "localAddress_TextBox";
		this.localAddress_TextBox.Size = new System.Drawing.Size(89, 20);
		this.localAddress_TextBox.TabIndex = 10;
		// 
		// mfdGPS
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.BackColor = System.Drawing.SystemColors.Control;
		this.ClientSize = new System.Drawing.Size(257, 225);
		this.Controls.Add(this.localAddress_TextBox);
		this.Controls.Add(this.mfgpsPort_Label);
		this.Controls.Add(this.localAddress_Label);
		this.Controls.Add(this.mfdGPSport_TextBox);
		this.Controls.Add(this.multicastAddress_Label);
		this.Controls.Add(this.multicastAdr_TextBox);
		this.Controls.Add(this.port_Label);
		this.Controls.Add(this.port_TextBox);
		this.Controls.Add(this.configSaveClose_Button);
		this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "mfdGPS";
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		this.Text = "MFDGPS Config";
		this.TopMost = true;
		this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.mfdGPS_FormClosing);
		this.Load += new System.EventHandler(this.mfdGPS_Load);
		this.ResumeLayout(false);
		this.PerformLayout();

	}
	#endregion
	public String[] CommandLineArgs = System.Environment.GetCommandLineArgs();
	private String homeFolder = "HOME";
	private String HomeDirectory = "HOME";

	public MulticastForm() {
		InitializeComponent();

		if (CommandLineArgs.Length < 5) {
			Environment.Exit(0);
			return;
		}
		else if(CommandLineArgs.Length > 10) {
			homeFolder = CommandLineArgs[9];
			DataFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + ("\\" + CommandLineArgs[2] + "\\" + homeFolder + "\\mfdGPS.ini");
			int ifi = FindInterfaceIndex(IPAddress.Parse(CommandLineArgs[3].Trim()));
			
			_clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			_clientSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			_clientSocket.Bind(new IPEndPoint(IPAddress.Parse(CommandLineArgs[3].Trim()), 45000));
			_clientSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption (IPAddress.Parse(CommandLineArgs[10].Trim()), IPAddress.Parse(CommandLineArgs[3].Trim())));
			_clientSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 1);
			_clientSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, IPAddress.HostToNetworkOrder(ifi));
			
			Port = Int32.Parse(CommandLineArgs[4]);
			MulticastAddress = IPAddress.Parse(CommandLineArgs[10].Trim());
			MulticastEndPoint = new IPEndPoint(MulticastAddress, Port);
			Manager.initMSFS(Int32.Parse(CommandLineArgs[1]), CommandLineArgs[10]);
			WindowState = FormWindowState.Minimized;
			ShowInTaskbar = false;
		} else if (CommandLineArgs.Length == 5) {
			homeFolder = "HOME";
			DataFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\mfdGPS.ini";
			int ifi = FindInterfaceIndex(IPAddress.Parse(CommandLineArgs[4].Trim()));
			
			_clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			_clientSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			_clientSocket.Bind(new IPEndPoint(IPAddress.Parse(CommandLineArgs[4].Trim()), 45000));
			_clientSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption (IPAddress.Parse(CommandLineArgs[3].Trim()), IPAddress.Parse(CommandLineArgs[4].Trim())));
			_clientSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 1);
			_clientSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, IPAddress.HostToNetworkOrder(ifi));
			
			Port = Int32.Parse(CommandLineArgs[2]);
			MulticastAddress = IPAddress.Parse(CommandLineArgs[3].Trim());
			MulticastEndPoint = new IPEndPoint(MulticastAddress, Port);
			Manager.initMSFS(Int32.Parse(CommandLineArgs[1]), CommandLineArgs[3]);
			port_TextBox.Text = CommandLineArgs[1];
			localAddress_TextBox.Text = CommandLineArgs[4];
			multicastAdr_TextBox.Text = CommandLineArgs[3];
			mfdGPSport_TextBox.Text = CommandLineArgs[2];
			port_TextBox.Enabled = false;
			localAddress_TextBox.Enabled = false;
			multicastAdr_TextBox.Enabled = false;
			mfdGPSport_TextBox.Enabled = false;
			WindowState = FormWindowState.Minimized;
			ShowInTaskbar = true;
		} else {
			DataFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\HOME\\mfdGPS.ini";
			WindowState = FormWindowState.Normal;
			ShowInTaskbar = true;
		}
	}
	
	#region INI file processing
	[DllImport("kernel32.dll")]
	private static extern int GetPrivateProfileString(string section, string key, string defaultValue, StringBuilder value, int size, string filePath);

	[DllImport("kernel32.dll")]
	private static extern bool WritePrivateProfileString(string section, string key, string value, string filePath);
	
	public static string ReadIniValue(string section, string key, string filePath) {
		var capacity = 256;
		var value = new StringBuilder(capacity);
		if (GetPrivateProfileString(section, key, string.Empty, value, capacity, filePath) != 0) {
			return value.ToString();
		} else {
			return null;
		}
	}
	
	public static bool WriteIniValue(string section, string key, string value, string filePath) {
		return WritePrivateProfileString(section, key, value, filePath);
	}

	public static void SendDatagram(string s) {
		byte[] data = Encoding.ASCII.GetBytes(s);
		try {
			_clientSocket.SendTo(data, MulticastEndPoint);
		} catch {
		}
	}
	#endregion
	
	private static int FindInterfaceIndex(IPAddress localIP) {
		int interfaceIndex = -1;

		foreach (var ad in NetworkInterface.GetAllNetworkInterfaces()) {
			//Don't find interface index on tunnel interfaces
			if (ad.NetworkInterfaceType == NetworkInterfaceType.Tunnel ||
				ad.NetworkInterfaceType == NetworkInterfaceType.Loopback) {
				continue;
			}

			//Only use interfaces that can multicast
			if (!ad.SupportsMulticast ||
				 ad.OperationalStatus != OperationalStatus.Up) {
				continue;
			}

			//Has associated IP information
			IPInterfaceProperties adProperties = ad.GetIPProperties();
			if (adProperties == null) {
				continue;
			}

			//Interface has associated IPv4 information
			IPv4InterfaceProperties p = adProperties.GetIPv4Properties();
			if (p == null) {
				continue;
			}

			if (((adProperties.UnicastAddresses == null) ||
				  (adProperties.UnicastAddresses.Count < 1))) {
				continue;
			}

			//See if interface has the desired IP adress
			for (int c = 0; c < adProperties.UnicastAddresses.Count; c++) {
				if (adProperties.UnicastAddresses[c].Address.AddressFamily == AddressFamily.InterNetwork) {
					if (adProperties.UnicastAddresses[c].Address.Equals(localIP)) {
						interfaceIndex = p.Index;
					}
				}
			}
		}

		return interfaceIndex;
	}
	
	void mfdGPS_Load(object sender, EventArgs e) {
		readConfigFile();
		port_TextBox.Focus();
	}
	
	void configSaveClose_OnClick(object sender, EventArgs e) {
		var ifi = FindInterfaceIndex(IPAddress.Parse(localAddress_TextBox.Text));
		
		_clientSocket?.Close();
		_clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
		_clientSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
		_clientSocket.Bind(new IPEndPoint(IPAddress.Parse(localAddress_TextBox.Text), 45000));
		_clientSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption (IPAddress.Parse(multicastAdr_TextBox.Text), IPAddress.Parse(localAddress_TextBox.Text)));
		_clientSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 1);
		_clientSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, IPAddress.HostToNetworkOrder(ifi));
		
		Port = Int32.Parse(mfdGPSport_TextBox.Text);
		MulticastAddress = IPAddress.Parse(multicastAdr_TextBox.Text);
		MulticastEndPoint = new IPEndPoint(MulticastAddress, Port);
		
		configSaveClose_Button.Enabled = false;
		Manager.initMSFS(Int32.Parse(port_TextBox.Text), HomeDirectory);
		WindowState = FormWindowState.Minimized;
	}
	
	void mfdGPS_FormClosing(object sender, FormClosingEventArgs e) {
		Manager.simConnectClose();
		writeConfigFile();	
	}
	
	#region INI files processing
	private void writeConfigFile() {
		WriteIniValue("Configuration", "port_TextBox", port_TextBox.Text, DataFilePath);
		WriteIniValue("Configuration", "multicastAdr_TextBox", multicastAdr_TextBox.Text, DataFilePath);
		WriteIniValue("Configuration", "mfdGPSport_TextBox", mfdGPSport_TextBox.Text, DataFilePath);
		WriteIniValue("Configuration", "HomeDirectory", HomeDirectory, DataFilePath);
		WriteIniValue("Configuration", "localAddress_TextBox", localAddress_TextBox.Text, DataFilePath);
	}
	
	private void readConfigFile() {
		if (ReadIniValue("Configuration", "port_TextBox", DataFilePath) != null) {
			port_TextBox.Text = ReadIniValue("Configuration", "port_TextBox", DataFilePath);
			mfdGPSport_TextBox.Text = ReadIniValue("Configuration", "mfdGPSport_TextBox", DataFilePath);
			localAddress_TextBox.Text = ReadIniValue("Configuration", "localAddress_TextBox", DataFilePath);
			multicastAdr_TextBox.Text = ReadIniValue("Configuration", "multicastAdr_TextBox", DataFilePath);
		}
		if(ReadIniValue("Configuration", "HomeDirectory", DataFilePath) != null) {
			HomeDirectory = ReadIniValue("Configuration", "HomeDirectory", DataFilePath);
		}
	}
	#endregion
}

internal sealed class MapState : Panel {
	public MapState() {
		
	}
	protected override CreateParams CreateParams {
		get {
			CreateParams cp = base.CreateParams;
			cp.ExStyle |= 0x00000020;  //WS_EX_TRANSPARENT
			return cp;
		}
	}
	protected override void OnPaintBackground(PaintEventArgs e) {
		//do nothing
	}

	protected override void OnPaint(PaintEventArgs e) {
		using (SolidBrush p = new SolidBrush(Color.FromArgb(100,Color.Black))) {
			e.Graphics.FillRectangle(p, new Rectangle(0, 0, this.Width, this.Height));
		}
	}
}

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[DebuggerNonUserCode]
internal sealed class IconResources {
	private static ResourceManager resourceManager;

	private static CultureInfo resourceCulture;

	internal IconResources() {

	}

	internal static ResourceManager GetResourceManager() {
		if (resourceManager == null) {
			resourceManager = new ResourceManager("MFDGPS.Resources", typeof(IconResources).Assembly);
		}
		return resourceManager;
	}

	internal static CultureInfo GetResourceCulture() {
		return resourceCulture;
	}

	internal static void SetResourceCulture(CultureInfo value) {
		resourceCulture = value;
	}

	internal static Icon GetAppIcon() {
		object obj = GetResourceManager().GetObject("cfgIcon", resourceCulture);
		return (Icon)obj;
	}

	internal static Icon GetStatusIcon() {
		object obj = GetResourceManager().GetObject("Icon", resourceCulture);
		return (Icon)obj;
	}
}
