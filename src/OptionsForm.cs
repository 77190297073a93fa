/*
 * Shows an options dialog and saves its values in an INI file, one section per profile, through
 * the Win32 profile-string functions. The constructor picks ConfigPath from the command-line
 * arguments. The Load event calls LoadSettings, which replaces designer defaults only for keys
 * found in the file. OK calls SaveSettings and then closes, while Cancel just closes. The section
 * name is a CallerCheck.az prefix plus profileName, so SetProfileName must run before the form
 * loads or before OK for that profile to be used.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Text;
using System.Windows.Forms;

public sealed class OptionsForm : Form
{
	/// <summary>
	/// Public and read on every load and save, so a caller can replace it after construction and
	/// before Load or OK.
	/// </summary>
	public string ConfigPath;

	private IContainer components;

	private Button cancelButton;

	private Button okButton;

	private GroupBox displayGroupBox;

	private Label secondColorLabel;

	private Label firstColorLabel;

	private Label sizeLabel;

	private TextBox pathTextBox;

	private NumericUpDown sizeUpDown;

	private LinkLabel firstColorLink;

	private LinkLabel secondColorLink;

	private ColorDialog colorDialog;

	private NumericUpDown percentUpDown;

	private Label percentLabel;

	private Label optionsLabel;

	private GroupBox optionsGroupBox;

	private CheckBox checkBox5;

	private CheckBox checkBox4;

	private CheckBox checkBox3;

	private CheckBox checkBox2;

	private CheckBox checkBox1;

	private CheckBox checkBox7;

	private CheckBox checkBox6;

	private CheckBox upperOptionCheckBox;

	private CheckBox lowerOptionCheckBox;

	[DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileString")]
	private static extern int GetPrivateProfileString(string section, string key, string defaultValue, StringBuilder result, int size, string path);

	[DllImport("kernel32.dll", EntryPoint = "WritePrivateProfileString")]
	private static extern bool WritePrivateProfileString(string section, string key, string value, string path);

	/// <summary>
	/// Captured when the form is created. Element 0 is the executable path, so Length &gt; 5 means
	/// at least five real arguments.
	/// </summary>
	public string[] CommandLineArgs = Environment.GetCommandLineArgs();

	/// <summary>
	/// Keeps this default unless the command line has ten or more elements, in which case the
	/// constructor replaces it with element 9.
	/// </summary>
	private string instanceName = CallerCheck.az(968689857);

	/// <summary>
	/// Suffix of every INI section name used by LoadSettings and SaveSettings.
	/// </summary>
	private string profileName = CallerCheck.az(968689865);

	public OptionsForm()
	{
		this.InitializeComponent();
		// With 6 to 9 elements the path uses args[2] and the default instanceName. With 10 or
		// more, args[9] also goes into the path. With 5 or fewer, a fixed name under
		// ApplicationData is used. For example, 7 elements uses args[2] only, since index 9 does
		// not exist.
		if (this.CommandLineArgs.Length > 5)
		{
			if (this.CommandLineArgs.Length > 9)
			{
				this.instanceName = this.CommandLineArgs[9];
			}
			this.ConfigPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + CallerCheck.az(968689873) + this.CommandLineArgs[2] + CallerCheck.az(968689912) + this.instanceName + CallerCheck.az(968689806);
			return;
		}
		this.ConfigPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + CallerCheck.az(968689811);
	}

	/// <summary>
	/// Returns null when the API copies zero characters, which happens both when the key is missing
	/// and when it is present but empty. LoadSettings therefore treats empty values as absent. The
	/// 256-character buffer cuts longer values short.
	/// </summary>
	public static string ReadSetting(string section, string key, string path)
	{
		int capacity = 256;
		StringBuilder value = new StringBuilder(capacity);
		if (OptionsForm.GetPrivateProfileString(section, key, string.Empty, value, capacity, path) != 0)
		{
			return value.ToString();
		}
		return null;
	}

	/// <summary>
	/// Passes back the API's success flag, which SaveSettings does not check.
	/// </summary>
	public static bool WriteSetting(string section, string key, string value, string path)
	{
		return OptionsForm.WritePrivateProfileString(section, key, value, path);
	}

	/// <summary>
	/// The text box is read-only in the designer, so its text changes only through SetPath.
	/// </summary>
	public string GetPath()
	{
		return this.pathTextBox.Text;
	}

	public void SetPath(string path)
	{
		this.pathTextBox.Text = path;
	}

	public string GetProfileName()
	{
		return this.profileName;
	}

	/// <summary>
	/// No validation; the value takes effect at the next LoadSettings or SaveSettings.
	/// </summary>
	public void SetProfileName(string name)
	{
		this.profileName = name;
	}

	private void OnCancelClick(object sender, EventArgs e)
	{
		base.Close();
	}

	/// <summary>
	/// Saving before Close reads the controls while the form is still open.
	/// </summary>
	private void OnOkClick(object sender, EventArgs e)
	{
		this.SaveSettings();
		base.Close();
	}

	/// <summary>
	/// Writes thirteen keys in formats that LoadSettings parses back. Numeric values are written
	/// via decimal ToString, for example "2". Colors are signed ARGB integers, so opaque white is
	/// "-1". Check boxes are "True" or "False".
	/// </summary>
	private void SaveSettings()
	{
		OptionsForm.WriteSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968689738), this.sizeUpDown.Value.ToString(), this.ConfigPath);
		OptionsForm.WriteSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968689754), this.percentUpDown.Value.ToString(), this.ConfigPath);
		OptionsForm.WriteSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968689783), this.firstColorLink.LinkColor.ToArgb().ToString(), this.ConfigPath);
		OptionsForm.WriteSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968689671), this.secondColorLink.LinkColor.ToArgb().ToString(), this.ConfigPath);
		OptionsForm.WriteSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968689687), this.checkBox1.Checked.ToString(), this.ConfigPath);
		OptionsForm.WriteSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968689690), this.checkBox2.Checked.ToString(), this.ConfigPath);
		OptionsForm.WriteSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968689705), this.checkBox3.Checked.ToString(), this.ConfigPath);
		OptionsForm.WriteSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968689724), this.checkBox4.Checked.ToString(), this.ConfigPath);
		OptionsForm.WriteSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968690115), this.checkBox5.Checked.ToString(), this.ConfigPath);
		OptionsForm.WriteSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968690134), this.checkBox6.Checked.ToString(), this.ConfigPath);
		OptionsForm.WriteSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968690149), this.checkBox7.Checked.ToString(), this.ConfigPath);
		OptionsForm.WriteSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968690152), this.lowerOptionCheckBox.Checked.ToString(), this.ConfigPath);
		OptionsForm.WriteSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968690175), this.upperOptionCheckBox.Checked.ToString(), this.ConfigPath);
	}

	/// <summary>
	/// Reads each key twice: once to test for null and once for the value. Missing keys leave the
	/// designer defaults. Malformed text makes int.Parse or bool.Parse throw, and a number outside
	/// a spinner's range (size 1–24, percent 1–100) makes the Value setter throw.
	/// </summary>
	private void LoadSettings()
	{
		// Colors are applied before the numbers and check boxes, so a bad number still leaves the
		// loaded colors in place.
		if (OptionsForm.ReadSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968689783), this.ConfigPath) != null)
		{
			this.ApplyColor(this.firstColorLink, OptionsForm.ReadSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968689783), this.ConfigPath));
		}
		if (OptionsForm.ReadSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968689671), this.ConfigPath) != null)
		{
			this.ApplyColor(this.secondColorLink, OptionsForm.ReadSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968689671), this.ConfigPath));
		}
		if (OptionsForm.ReadSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968689738), this.ConfigPath) != null)
		{
			this.sizeUpDown.Value = int.Parse(OptionsForm.ReadSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968689738), this.ConfigPath));
		}
		if (OptionsForm.ReadSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968689754), this.ConfigPath) != null)
		{
			this.percentUpDown.Value = int.Parse(OptionsForm.ReadSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968689754), this.ConfigPath));
		}
		if (OptionsForm.ReadSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968689687), this.ConfigPath) != null)
		{
			this.checkBox1.Checked = bool.Parse(OptionsForm.ReadSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968689687), this.ConfigPath));
		}
		if (OptionsForm.ReadSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968689690), this.ConfigPath) != null)
		{
			this.checkBox2.Checked = bool.Parse(OptionsForm.ReadSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968689690), this.ConfigPath));
		}
		if (OptionsForm.ReadSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968689705), this.ConfigPath) != null)
		{
			this.checkBox3.Checked = bool.Parse(OptionsForm.ReadSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968689705), this.ConfigPath));
		}
		if (OptionsForm.ReadSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968689724), this.ConfigPath) != null)
		{
			this.checkBox4.Checked = bool.Parse(OptionsForm.ReadSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968689724), this.ConfigPath));
		}
		if (OptionsForm.ReadSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968690115), this.ConfigPath) != null)
		{
			this.checkBox5.Checked = bool.Parse(OptionsForm.ReadSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968690115), this.ConfigPath));
		}
		if (OptionsForm.ReadSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968690134), this.ConfigPath) != null)
		{
			this.checkBox6.Checked = bool.Parse(OptionsForm.ReadSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968690134), this.ConfigPath));
		}
		if (OptionsForm.ReadSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968690149), this.ConfigPath) != null)
		{
			this.checkBox7.Checked = bool.Parse(OptionsForm.ReadSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968690149), this.ConfigPath));
		}
		if (OptionsForm.ReadSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968690152), this.ConfigPath) != null)
		{
			this.lowerOptionCheckBox.Checked = bool.Parse(OptionsForm.ReadSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968690152), this.ConfigPath));
		}
		if (OptionsForm.ReadSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968690175), this.ConfigPath) != null)
		{
			this.upperOptionCheckBox.Checked = bool.Parse(OptionsForm.ReadSetting(CallerCheck.az(968689734) + this.profileName, CallerCheck.az(968690175), this.ConfigPath));
		}
	}

	/// <summary>
	/// Sets all three link colors so the link looks the same in any state. SaveSettings reads
	/// LinkColor back. For input "-1", FromArgb gives opaque white, whose Name is the hex text
	/// "ffffffff" because no known color is matched.
	/// </summary>
	private void ApplyColor(LinkLabel link, string argb)
	{
		Color color = Color.FromArgb(int.Parse(argb));
		link.Text = string.Format(CallerCheck.az(968690061), color.Name);
		link.VisitedLinkColor = color;
		link.ActiveLinkColor = color;
		link.LinkColor = color;
	}

	/// <summary>
	/// Both color links share this handler, and sender tells which one was clicked. The dialog
	/// starts from that link's ActiveLinkColor and turns on full open each time, overriding the
	/// designer's AllowFullOpen = false.
	/// </summary>
	private void OnColorLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
	{
		this.colorDialog.Color = ((LinkLabel)sender).ActiveLinkColor;
		this.colorDialog.FullOpen = true;
		this.colorDialog.AllowFullOpen = true;
		this.colorDialog.AnyColor = true;
		this.colorDialog.SolidColorOnly = false;
		if (this.colorDialog.ShowDialog() == DialogResult.OK)
		{
			// Does the same steps as ApplyColor, but uses the picked color directly. Cancelling
			// the dialog leaves the link unchanged.
			Color color = this.colorDialog.Color;
			((LinkLabel)sender).Text = string.Format(CallerCheck.az(968690061), color.Name);
			((LinkLabel)sender).VisitedLinkColor = color;
			((LinkLabel)sender).ActiveLinkColor = color;
			((LinkLabel)sender).LinkColor = color;
		}
	}

	/// <summary>
	/// Loading here rather than in the constructor lets ConfigPath and the profile name set after
	/// construction decide which section is read.
	/// </summary>
	private void OnFormLoad(object sender, EventArgs e)
	{
		this.LoadSettings();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && this.components != null)
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Every SuspendLayout or BeginInit near the start is paired with ResumeLayout or EndInit at
	/// the end. Values set here act as defaults: size 2 in 1–24, percent 100 with the default
	/// maximum of 100, white link colors, checkBox1–7 checked, and the upper and lower options
	/// unchecked. Cancel also carries DialogResult.Cancel, and the form stays on top, centered on
	/// its parent.
	/// </summary>
	private void InitializeComponent()
	{
		this.cancelButton = new Button();
		this.okButton = new Button();
		this.displayGroupBox = new GroupBox();
		this.secondColorLink = new LinkLabel();
		this.firstColorLink = new LinkLabel();
		this.sizeUpDown = new NumericUpDown();
		this.secondColorLabel = new Label();
		this.firstColorLabel = new Label();
		this.sizeLabel = new Label();
		this.percentUpDown = new NumericUpDown();
		this.percentLabel = new Label();
		this.pathTextBox = new TextBox();
		this.colorDialog = new ColorDialog();
		this.optionsLabel = new Label();
		this.optionsGroupBox = new GroupBox();
		this.checkBox7 = new CheckBox();
		this.checkBox6 = new CheckBox();
		this.checkBox5 = new CheckBox();
		this.checkBox4 = new CheckBox();
		this.checkBox3 = new CheckBox();
		this.checkBox2 = new CheckBox();
		this.checkBox1 = new CheckBox();
		this.upperOptionCheckBox = new CheckBox();
		this.lowerOptionCheckBox = new CheckBox();
		this.displayGroupBox.SuspendLayout();
		this.sizeUpDown.BeginInit();
		this.percentUpDown.BeginInit();
		this.optionsGroupBox.SuspendLayout();
		base.SuspendLayout();
		this.cancelButton.DialogResult = DialogResult.Cancel;
		this.cancelButton.ForeColor = Color.Black;
		this.cancelButton.Location = new Point(238, 347);
		this.cancelButton.Name = CallerCheck.az(968690071);
		this.cancelButton.Size = new Size(81, 29);
		this.cancelButton.TabIndex = 3;
		this.cancelButton.Text = CallerCheck.az(968690085);
		this.cancelButton.UseVisualStyleBackColor = true;
		this.cancelButton.Click += this.OnCancelClick;
		this.okButton.ForeColor = Color.Black;
		this.okButton.ImageAlign = ContentAlignment.MiddleLeft;
		this.okButton.Location = new Point(12, 348);
		this.okButton.Name = CallerCheck.az(968690088);
		this.okButton.Size = new Size(79, 27);
		this.okButton.TabIndex = 2;
		this.okButton.Text = CallerCheck.az(968690098);
		this.okButton.UseVisualStyleBackColor = true;
		this.okButton.Click += this.OnOkClick;
		this.displayGroupBox.BackColor = Color.Black;
		this.displayGroupBox.Controls.Add(this.upperOptionCheckBox);
		this.displayGroupBox.Controls.Add(this.lowerOptionCheckBox);
		this.displayGroupBox.Controls.Add(this.secondColorLink);
		this.displayGroupBox.Controls.Add(this.firstColorLink);
		this.displayGroupBox.Controls.Add(this.sizeUpDown);
		this.displayGroupBox.Controls.Add(this.secondColorLabel);
		this.displayGroupBox.Controls.Add(this.firstColorLabel);
		this.displayGroupBox.Controls.Add(this.sizeLabel);
		this.displayGroupBox.ForeColor = Color.White;
		this.displayGroupBox.Location = new Point(12, 67);
		this.displayGroupBox.Name = CallerCheck.az(968689991);
		this.displayGroupBox.Size = new Size(308, 130);
		this.displayGroupBox.TabIndex = 4;
		this.displayGroupBox.TabStop = false;
		this.displayGroupBox.Text = CallerCheck.az(968690007);
		this.secondColorLink.ActiveLinkColor = Color.White;
		this.secondColorLink.AutoSize = true;
		this.secondColorLink.LinkColor = Color.White;
		this.secondColorLink.Location = new Point(108, 91);
		this.secondColorLink.Name = CallerCheck.az(968690022);
		this.secondColorLink.Size = new Size(35, 13);
		this.secondColorLink.TabIndex = 10;
		this.secondColorLink.TabStop = true;
		this.secondColorLink.Text = CallerCheck.az(968690032);
		this.secondColorLink.VisitedLinkColor = Color.White;
		this.secondColorLink.LinkClicked += this.OnColorLinkClicked;
		this.firstColorLink.ActiveLinkColor = Color.White;
		this.firstColorLink.AutoSize = true;
		this.firstColorLink.LinkColor = Color.White;
		this.firstColorLink.Location = new Point(108, 57);
		this.firstColorLink.Name = CallerCheck.az(968689924);
		this.firstColorLink.Size = new Size(35, 13);
		this.firstColorLink.TabIndex = 9;
		this.firstColorLink.TabStop = true;
		this.firstColorLink.Text = CallerCheck.az(968690032);
		this.firstColorLink.VisitedLinkColor = Color.White;
		this.firstColorLink.LinkClicked += this.OnColorLinkClicked;
		this.sizeUpDown.Location = new Point(111, 24);
		this.sizeUpDown.Maximum = 24m;
		this.sizeUpDown.Minimum = 1m;
		this.sizeUpDown.Name = CallerCheck.az(968689942);
		this.sizeUpDown.Size = new Size(39, 20);
		this.sizeUpDown.TabIndex = 8;
		this.sizeUpDown.Value = 2m;
		this.secondColorLabel.AutoSize = true;
		this.secondColorLabel.ForeColor = Color.White;
		this.secondColorLabel.Location = new Point(13, 91);
		this.secondColorLabel.Name = CallerCheck.az(968689952);
		this.secondColorLabel.Size = new Size(56, 13);
		this.secondColorLabel.TabIndex = 2;
		this.secondColorLabel.Text = CallerCheck.az(968689975);
		this.firstColorLabel.AutoSize = true;
		this.firstColorLabel.ForeColor = Color.White;
		this.firstColorLabel.Location = new Point(13, 57);
		this.firstColorLabel.Name = CallerCheck.az(968690374);
		this.firstColorLabel.Size = new Size(54, 13);
		this.firstColorLabel.TabIndex = 1;
		this.firstColorLabel.Text = CallerCheck.az(968690389);
		this.sizeLabel.AutoSize = true;
		this.sizeLabel.ForeColor = Color.White;
		this.sizeLabel.Location = new Point(13, 26);
		this.sizeLabel.Name = CallerCheck.az(968690404);
		this.sizeLabel.Size = new Size(58, 13);
		this.sizeLabel.TabIndex = 0;
		this.sizeLabel.Text = CallerCheck.az(968690411);
		this.percentUpDown.Location = new Point(111, 80);
		this.percentUpDown.Minimum = 1m;
		this.percentUpDown.Name = CallerCheck.az(968690426);
		this.percentUpDown.Size = new Size(39, 20);
		this.percentUpDown.TabIndex = 12;
		this.percentUpDown.Value = 100m;
		this.percentLabel.AutoSize = true;
		this.percentLabel.ForeColor = Color.White;
		this.percentLabel.Location = new Point(13, 82);
		this.percentLabel.Name = CallerCheck.az(968690321);
		this.percentLabel.Size = new Size(72, 13);
		this.percentLabel.TabIndex = 11;
		this.percentLabel.Text = CallerCheck.az(968690340);
		this.pathTextBox.Location = new Point(12, 12);
		this.pathTextBox.Multiline = true;
		this.pathTextBox.Name = CallerCheck.az(968690353);
		this.pathTextBox.ReadOnly = true;
		this.pathTextBox.Size = new Size(308, 42);
		this.pathTextBox.TabIndex = 5;
		this.colorDialog.AllowFullOpen = false;
		this.colorDialog.AnyColor = true;
		this.optionsLabel.AutoSize = true;
		this.optionsLabel.ForeColor = Color.White;
		this.optionsLabel.Location = new Point(13, 25);
		this.optionsLabel.Name = CallerCheck.az(968690240);
		this.optionsLabel.Size = new Size(98, 13);
		this.optionsLabel.TabIndex = 13;
		this.optionsLabel.Text = CallerCheck.az(968690263);
		this.optionsGroupBox.BackColor = Color.Black;
		this.optionsGroupBox.Controls.Add(this.checkBox7);
		this.optionsGroupBox.Controls.Add(this.checkBox6);
		this.optionsGroupBox.Controls.Add(this.percentUpDown);
		this.optionsGroupBox.Controls.Add(this.checkBox5);
		this.optionsGroupBox.Controls.Add(this.percentLabel);
		this.optionsGroupBox.Controls.Add(this.checkBox4);
		this.optionsGroupBox.Controls.Add(this.checkBox3);
		this.optionsGroupBox.Controls.Add(this.checkBox2);
		this.optionsGroupBox.Controls.Add(this.checkBox1);
		this.optionsGroupBox.Controls.Add(this.optionsLabel);
		this.optionsGroupBox.ForeColor = Color.White;
		this.optionsGroupBox.Location = new Point(12, 216);
		this.optionsGroupBox.Name = CallerCheck.az(968690285);
		this.optionsGroupBox.Size = new Size(307, 114);
		this.optionsGroupBox.TabIndex = 6;
		this.optionsGroupBox.TabStop = false;
		this.optionsGroupBox.Text = CallerCheck.az(968690301);
		this.checkBox7.AutoSize = true;
		this.checkBox7.Checked = true;
		this.checkBox7.CheckState = CheckState.Checked;
		this.checkBox7.Location = new Point(243, 47);
		this.checkBox7.Name = CallerCheck.az(968690188);
		this.checkBox7.Size = new Size(32, 17);
		this.checkBox7.TabIndex = 20;
		this.checkBox7.Text = CallerCheck.az(968690193);
		this.checkBox7.UseVisualStyleBackColor = true;
		this.checkBox6.AutoSize = true;
		this.checkBox6.Checked = true;
		this.checkBox6.CheckState = CheckState.Checked;
		this.checkBox6.Location = new Point(205, 47);
		this.checkBox6.Name = CallerCheck.az(968690201);
		this.checkBox6.Size = new Size(32, 17);
		this.checkBox6.TabIndex = 19;
		this.checkBox6.Text = CallerCheck.az(968690210);
		this.checkBox6.UseVisualStyleBackColor = true;
		this.checkBox5.AutoSize = true;
		this.checkBox5.Checked = true;
		this.checkBox5.CheckState = CheckState.Checked;
		this.checkBox5.Location = new Point(167, 47);
		this.checkBox5.Name = CallerCheck.az(968690218);
		this.checkBox5.Size = new Size(32, 17);
		this.checkBox5.TabIndex = 18;
		this.checkBox5.Text = CallerCheck.az(968690239);
		this.checkBox5.UseVisualStyleBackColor = true;
		this.checkBox4.AutoSize = true;
		this.checkBox4.Checked = true;
		this.checkBox4.CheckState = CheckState.Checked;
		this.checkBox4.Location = new Point(129, 47);
		this.checkBox4.Name = CallerCheck.az(968690631);
		this.checkBox4.Size = new Size(32, 17);
		this.checkBox4.TabIndex = 17;
		this.checkBox4.Text = CallerCheck.az(968690632);
		this.checkBox4.UseVisualStyleBackColor = true;
		this.checkBox3.AutoSize = true;
		this.checkBox3.Checked = true;
		this.checkBox3.CheckState = CheckState.Checked;
		this.checkBox3.Location = new Point(91, 47);
		this.checkBox3.Name = CallerCheck.az(968690640);
		this.checkBox3.Size = new Size(32, 17);
		this.checkBox3.TabIndex = 16;
		this.checkBox3.Text = CallerCheck.az(968690661);
		this.checkBox3.UseVisualStyleBackColor = true;
		this.checkBox2.AutoSize = true;
		this.checkBox2.Checked = true;
		this.checkBox2.CheckState = CheckState.Checked;
		this.checkBox2.Location = new Point(53, 47);
		this.checkBox2.Name = CallerCheck.az(968690669);
		this.checkBox2.Size = new Size(32, 17);
		this.checkBox2.TabIndex = 15;
		this.checkBox2.Text = CallerCheck.az(968690678);
		this.checkBox2.UseVisualStyleBackColor = true;
		this.checkBox1.AutoSize = true;
		this.checkBox1.Checked = true;
		this.checkBox1.CheckState = CheckState.Checked;
		this.checkBox1.Location = new Point(15, 47);
		this.checkBox1.Name = CallerCheck.az(968690686);
		this.checkBox1.Size = new Size(32, 17);
		this.checkBox1.TabIndex = 14;
		this.checkBox1.Text = CallerCheck.az(968689857);
		this.checkBox1.UseVisualStyleBackColor = true;
		this.upperOptionCheckBox.AutoSize = true;
		this.upperOptionCheckBox.Location = new Point(191, 27);
		this.upperOptionCheckBox.Name = CallerCheck.az(968690563);
		this.upperOptionCheckBox.Size = new Size(103, 17);
		this.upperOptionCheckBox.TabIndex = 14;
		this.upperOptionCheckBox.Text = CallerCheck.az(968690579);
		this.upperOptionCheckBox.UseVisualStyleBackColor = true;
		this.lowerOptionCheckBox.AutoSize = true;
		this.lowerOptionCheckBox.Location = new Point(191, 92);
		this.lowerOptionCheckBox.Name = CallerCheck.az(968690600);
		this.lowerOptionCheckBox.Size = new Size(92, 17);
		this.lowerOptionCheckBox.TabIndex = 13;
		this.lowerOptionCheckBox.Text = CallerCheck.az(968690617);
		this.lowerOptionCheckBox.UseVisualStyleBackColor = true;
		base.AutoScaleDimensions = new SizeF(6f, 13f);
		base.AutoScaleMode = AutoScaleMode.Font;
		this.BackColor = Color.Black;
		base.ClientSize = new Size(332, 387);
		base.Controls.Add(this.optionsGroupBox);
		base.Controls.Add(this.pathTextBox);
		base.Controls.Add(this.displayGroupBox);
		base.Controls.Add(this.cancelButton);
		base.Controls.Add(this.okButton);
		base.FormBorderStyle = FormBorderStyle.FixedToolWindow;
		base.Name = CallerCheck.az(968690518);
		base.StartPosition = FormStartPosition.CenterParent;
		this.Text = CallerCheck.az(968690530);
		base.TopMost = true;
		base.Load += this.OnFormLoad;
		this.displayGroupBox.ResumeLayout(false);
		this.displayGroupBox.PerformLayout();
		this.sizeUpDown.EndInit();
		this.percentUpDown.EndInit();
		this.optionsGroupBox.ResumeLayout(false);
		this.optionsGroupBox.PerformLayout();
		base.ResumeLayout(false);
		base.PerformLayout();
	}
}
