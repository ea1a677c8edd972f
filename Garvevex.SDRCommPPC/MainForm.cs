/*
 * Main window of a handheld tool that reads status, setup and logged data from a device through
 * one SDRCore instance, and writes setup back to it. OnLoad applies port settings from the
 * registry, runs sdrCore.AppInit, fills the pages, and starts a below-normal-priority thread that
 * keeps fetching status and setup into sdrCore. Meanwhile a 500 ms UI timer copies those cached
 * values into the controls. Edits on the Setup, Discharge and DM pages go through OnChange, which
 * compares every control with sdrCore.Setup and flips three matching sync indicators; SendSetup
 * builds a new Setup from the controls and the three More dialogs. Shared flags coordinate the
 * pieces, and sync state is read back by comparing picture box images by reference, which works
 * because every image comes from the caching rm resource manager.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using Microsoft.WindowsCE.Forms;
using Microsoft.Win32;
using System.IO;

using Garvevex.SDRComm;

namespace Garvevex.SDRCommPPC
{
	public class MainForm : System.Windows.Forms.Form
	{
		#region Fields

		/// <summary>
		/// Log entries shown on the Data page; UpdateDataPage replaces the whole collection with
		/// the download dialog's result, and PopulateListView and OnBtnGraph read it.
		/// </summary>
		private Garvevex.SDRComm.LogEntryCollection logEntries = new LogEntryCollection();
		/// <summary>
		/// False once OnChange finds a control that differs from sdrCore.Setup; PopulateSetupFields
		/// and a successful SendSetup set it back to true. OnClosing offers to send the setup while
		/// it is false.
		/// </summary>
		private bool setupInSync = true;
		/// <summary>
		/// Soft input panel, enabled whenever a text box handled by OnGotFocus receives focus.
		/// </summary>
		private InputPanel inputPanel = new InputPanel();
		/// <summary>
		/// How far back the Data page download reaches before the device's current time; starts at
		/// 12 hours and only grows, by 1, 7 or 31 days per OnBtnMore choice.
		/// </summary>
		private TimeSpan downloadDuration = new TimeSpan(12, 0, 0);
		private System.Windows.Forms.MenuItem menuFileExit;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabMain;
		private System.Windows.Forms.TextBox textTimeStatus;
		private System.Windows.Forms.TextBox textBatteryStatus;
		private System.Windows.Forms.TextBox textCalibrationStatus;
		private System.Windows.Forms.TextBox textStage;
		private System.Windows.Forms.Label labelStage;
		private System.Windows.Forms.Label labelStationName;
		private Garvevex.SDRComm.SDRCore sdrCore;
		private System.Windows.Forms.TextBox textStationName;
		private System.Windows.Forms.Label labelDischarge;
		private System.Windows.Forms.TextBox textDischarge;
		private System.Windows.Forms.Label labelVolume;
		private System.Windows.Forms.TextBox textVolume;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.TextBox textDischargeEqStatus;
		private System.Windows.Forms.MenuItem menuFile;
		private System.Windows.Forms.MenuItem menuOptions;
		private System.Windows.Forms.MenuItem menuOptionsSetCommPort;
		/// <summary>
		/// Set by UpdateConnectStatus, the callback handed to SDRCore in the constructor, and read
		/// by the timer, the background thread and most handlers before talking to the device.
		/// </summary>
		private bool connected;
		private System.Windows.Forms.MenuItem menuTools;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem menuToolsAboutSDRComm;
		/// <summary>
		/// True while code itself writes into the setup controls, so the TextChanged and
		/// SelectedValueChanged events those writes raise return early from OnChange instead of
		/// marking the setup as changed.
		/// </summary>
		private bool inhibitChangeDetect;
		private System.Windows.Forms.MenuItem menuToolsGetSDRVersion;
		private System.Windows.Forms.MenuItem menuToolsUpgradeFirmware;
		private System.Windows.Forms.TextBox textWDID;
		private System.Windows.Forms.ComboBox cbInterval;
		private System.Windows.Forms.Label labelWDID;
		private System.Windows.Forms.Label labelMeasurementInterval;
		private System.Windows.Forms.TextBox textStationName2;
		private System.Windows.Forms.ComboBox cbDischargeEquation;
		private System.Windows.Forms.Label labelDischargeEqEnabled;
		private System.Windows.Forms.PictureBox pbSetupStatus1;
		private System.Windows.Forms.Label labelSetupStatus1;
		private System.Windows.Forms.Label labelSetupStatus2;
		private System.Windows.Forms.PictureBox pbSetupStatus2;
		private System.Windows.Forms.Button btnGetSetup2;
		private System.Windows.Forms.Button btnSendSetup2;
		private System.Windows.Forms.Button btnSendSetup1;
		private System.Windows.Forms.Button btnGetSetup1;
		private System.Windows.Forms.TextBox textWeirCoefficient;
		private System.Windows.Forms.Label labelWeirCoefficient;
		private System.Windows.Forms.TextBox textCoefficientA;
		private System.Windows.Forms.Label labelCoefficientA;
		private System.Windows.Forms.TextBox textCoefficientB;
		private System.Windows.Forms.Label labelCoefficientB;
		private System.Windows.Forms.TabPage tabData;
		private System.Windows.Forms.ListView listViewData;
		private System.Windows.Forms.ColumnHeader colName;
		private System.Windows.Forms.ColumnHeader colValue;
		private System.Windows.Forms.ColumnHeader colQuality;
		private System.Windows.Forms.ColumnHeader colDateTime;
		private System.Windows.Forms.Button btnRefreshData;
		private System.Windows.Forms.ComboBox cbViewData;
		private System.Windows.Forms.Label labelView;
		private System.Windows.Forms.Button btnDownload;
		private System.Windows.Forms.Button btnSetStage;
		private System.Windows.Forms.MenuItem menuToolsSetSetupDefault;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.TabPage tabDebug;
		private System.Windows.Forms.Button btnSetToFactoryDefaults;
		private System.Windows.Forms.Button btnSetAcceleratedMode;
		private System.Windows.Forms.Label labelStationName2;
		private System.Windows.Forms.MenuItem menuToolsResetPassword;
		private System.Windows.Forms.Button btnGraph;
		private System.Windows.Forms.TextBox textAsserts;
		private System.Windows.Forms.Button btnGetAsserts;
		private System.Windows.Forms.Button btnClearAsserts;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Button btnMore;
		private System.Windows.Forms.TextBox textParshallWidth;
		private System.Windows.Forms.TextBox textStageRightDigits;
		private System.Windows.Forms.Label labelStageRightDigits;
		private System.Windows.Forms.Button btnMoreSetup;
		private System.Windows.Forms.Label labelParshallWidth;
		/// <summary>
		/// The three More dialogs are created once and reused, so their controls keep values
		/// between showings; PopulateSetupFields writes into them, and OnChange and SendSetup read
		/// them back.
		/// </summary>
		private MoreSetupDlg moreSetupDlg;
		private MoreDischargeDlg moreDischargeDlg;
		private MoreDitchMasterDlg moreDitchMasterDlg;
		private DeviceSelectDlg deviceSelectDlg;
		private System.Windows.Forms.MenuItem menuToolsChangeDeviceType;
		/// <summary>
		/// Kept so ShowHideStatusControls can detach and reattach the same handler while it removes
		/// and re-adds pages, which would otherwise fire OnTabChange.
		/// </summary>
		private System.EventHandler ehTabChange;
		/// <summary>
		/// True when the device reports the station name "Production"; the Debug page is then
		/// appended as the last page.
		/// </summary>
		private bool showDiagnostics;
		/// <summary>
		/// Runs UpdateThread; started once at the end of OnLoad and stopped through the
		/// quitBackgroundUpdate handshake in OnClosing.
		/// </summary>
		private System.Threading.Thread threadBackgroundUpdate;
		/// <summary>
		/// While true, both UpdateThread and OnTimer skip their periodic work. It is set around
		/// modal dialogs, while a combo box has focus, and on the Data and Debug pages.
		/// </summary>
		private bool inhibitPeriodicUpdate;
		/// <summary>
		/// Two-way stop signal: OnClosing sets it to true, UpdateThread leaves its loop and sets it
		/// back to false, and OnClosing waits for that reset before letting the window close.
		/// </summary>
		private bool quitBackgroundUpdate;
		internal System.Windows.Forms.CheckBox checkLogDailyValues;
		private System.Windows.Forms.ComboBox cbBatteryType;
		private System.Windows.Forms.Label labelBatteryType;
		private System.Windows.Forms.TabPage tabSetup;
		private System.Windows.Forms.TabPage tabDischarge;
		private System.Windows.Forms.TabPage tabDitchMaster;
		private System.Windows.Forms.Label labelCalibration;
		private System.Windows.Forms.Label labelBattery;
		private System.Windows.Forms.Label labelTime;
		private System.Windows.Forms.Label labelDischargeEq;
		private System.Windows.Forms.Label labelStage2;
		private System.Windows.Forms.Button btnSetStage2;
		private System.Windows.Forms.TextBox textStage2;
		private System.Windows.Forms.MenuItem menuToolsSetTime;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuRefresh;
		private System.Windows.Forms.Label labelGateInfo;
		private System.Windows.Forms.TextBox textGateInfo;
		private System.Windows.Forms.TextBox textCoefficientC;
		private System.Windows.Forms.Label labelCoefficientC;
		private System.Windows.Forms.Button btnMoreDischarge;
		private System.Windows.Forms.Label labelSetupStatus3;
		private System.Windows.Forms.PictureBox pbSetupStatus3;
		private System.Windows.Forms.Button btnGetSetup3;
		private System.Windows.Forms.Button btnSendSetup3;
		private System.Windows.Forms.Button btnMoreDitchMaster;
		internal System.Windows.Forms.Label labelTarget;
		internal System.Windows.Forms.ComboBox cbTarget;
		internal System.Windows.Forms.Label labelDitchLevel;
		internal System.Windows.Forms.TextBox textDitchLevel;
		internal System.Windows.Forms.Label labelStartupGateHeight;
		internal System.Windows.Forms.TextBox textStartupGateHeight;
		internal System.Windows.Forms.Label labelKFactor;
		internal System.Windows.Forms.TextBox textKFactor;
		internal System.Windows.Forms.Label labelDeadband;
		internal System.Windows.Forms.TextBox textDeadband;
		internal System.Windows.Forms.Label labelControlInterval;
		private System.Windows.Forms.Label labelUnits;
		private System.Windows.Forms.Label labelDischargeOffset;
		private System.Windows.Forms.TextBox textGateWidth;
		private System.Windows.Forms.MenuItem menuOptionsUpdatePeriodically;
		internal System.Windows.Forms.TextBox textControlInterval;
		private System.Windows.Forms.ComboBox cbUnits;
		private System.Windows.Forms.TextBox textGaugeHeightShift;
		private System.Windows.Forms.PictureBox pbCalOk;
		private System.Windows.Forms.PictureBox pbBatteryOk;
		private System.Windows.Forms.PictureBox pbTimeSet;
		private System.Windows.Forms.PictureBox pbDischargeEnabled;
		private System.Windows.Forms.PictureBox pbGateInfo;
		private System.Windows.Forms.Label labelGateWidth;
		#endregion Fields 

		#region Constructors

		/// <summary>
		/// Builds the controls, hides the Debug page until ShowHideStatusControls decides to show
		/// it, and creates the shared SDRCore and the reusable dialogs. No device traffic happens
		/// here; that starts in OnLoad.
		/// </summary>
		public MainForm()
		{
			InitializeComponent();

			tabControl1.Controls.Remove(tabDebug);
			// UpdateConnectStatus is passed in so the core can report each communication result
			// back to the form.
			sdrCore = new SDRCore(new UpdateConnectStatusDelegate(UpdateConnectStatus));
		
			// Gives the Data filter a selection before any data exists; PopulateListView and
			// UpdateDataPage index their filters from it.
			cbViewData.SelectedIndex = 0;

			// Each More dialog gets the same sdrCore, so they all see the Setup and Status this
			// form shows.
			moreSetupDlg = new MoreSetupDlg(sdrCore);
			moreDischargeDlg = new MoreDischargeDlg(sdrCore);
			moreDitchMasterDlg = new MoreDitchMasterDlg(sdrCore);
			deviceSelectDlg = new DeviceSelectDlg();
		}

		#endregion Constructors 

		#region Methods

		// Private Methods

		protected override void Dispose( bool disposing )
		{
			base.Dispose (disposing);
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuFile = new System.Windows.Forms.MenuItem();
			this.menuFileExit = new System.Windows.Forms.MenuItem();
			this.menuTools = new System.Windows.Forms.MenuItem();
			this.menuToolsGetSDRVersion = new System.Windows.Forms.MenuItem();
			this.menuToolsUpgradeFirmware = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuToolsSetSetupDefault = new System.Windows.Forms.MenuItem();
			this.menuToolsResetPassword = new System.Windows.Forms.MenuItem();
			this.menuToolsChangeDeviceType = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.menuToolsSetTime = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuToolsAboutSDRComm = new System.Windows.Forms.MenuItem();
			this.menuOptions = new System.Windows.Forms.MenuItem();
			this.menuOptionsSetCommPort = new System.Windows.Forms.MenuItem();
			this.menuOptionsUpdatePeriodically = new System.Windows.Forms.MenuItem();
			this.menuRefresh = new System.Windows.Forms.MenuItem();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabMain = new System.Windows.Forms.TabPage();
			this.pbGateInfo = new System.Windows.Forms.PictureBox();
			this.pbDischargeEnabled = new System.Windows.Forms.PictureBox();
			this.pbTimeSet = new System.Windows.Forms.PictureBox();
			this.pbBatteryOk = new System.Windows.Forms.PictureBox();
			this.labelGateInfo = new System.Windows.Forms.Label();
			this.textGateInfo = new System.Windows.Forms.TextBox();
			this.labelDischargeEq = new System.Windows.Forms.Label();
			this.labelTime = new System.Windows.Forms.Label();
			this.labelBattery = new System.Windows.Forms.Label();
			this.labelCalibration = new System.Windows.Forms.Label();
			this.btnSetStage2 = new System.Windows.Forms.Button();
			this.labelStage2 = new System.Windows.Forms.Label();
			this.textStage2 = new System.Windows.Forms.TextBox();
			this.btnSetStage = new System.Windows.Forms.Button();
			this.labelVolume = new System.Windows.Forms.Label();
			this.textVolume = new System.Windows.Forms.TextBox();
			this.pbCalOk = new System.Windows.Forms.PictureBox();
			this.labelDischarge = new System.Windows.Forms.Label();
			this.textDischarge = new System.Windows.Forms.TextBox();
			this.textStationName = new System.Windows.Forms.TextBox();
			this.labelStationName = new System.Windows.Forms.Label();
			this.labelStage = new System.Windows.Forms.Label();
			this.textStage = new System.Windows.Forms.TextBox();
			this.textTimeStatus = new System.Windows.Forms.TextBox();
			this.textDischargeEqStatus = new System.Windows.Forms.TextBox();
			this.textBatteryStatus = new System.Windows.Forms.TextBox();
			this.textCalibrationStatus = new System.Windows.Forms.TextBox();
			this.tabSetup = new System.Windows.Forms.TabPage();
			this.cbUnits = new System.Windows.Forms.ComboBox();
			this.labelUnits = new System.Windows.Forms.Label();
			this.cbBatteryType = new System.Windows.Forms.ComboBox();
			this.labelBatteryType = new System.Windows.Forms.Label();
			this.checkLogDailyValues = new System.Windows.Forms.CheckBox();
			this.btnMoreSetup = new System.Windows.Forms.Button();
			this.textStageRightDigits = new System.Windows.Forms.TextBox();
			this.labelStageRightDigits = new System.Windows.Forms.Label();
			this.labelSetupStatus1 = new System.Windows.Forms.Label();
			this.pbSetupStatus1 = new System.Windows.Forms.PictureBox();
			this.btnGetSetup1 = new System.Windows.Forms.Button();
			this.btnSendSetup1 = new System.Windows.Forms.Button();
			this.textWDID = new System.Windows.Forms.TextBox();
			this.cbInterval = new System.Windows.Forms.ComboBox();
			this.textStationName2 = new System.Windows.Forms.TextBox();
			this.labelWDID = new System.Windows.Forms.Label();
			this.labelMeasurementInterval = new System.Windows.Forms.Label();
			this.labelStationName2 = new System.Windows.Forms.Label();
			this.tabDischarge = new System.Windows.Forms.TabPage();
			this.textGaugeHeightShift = new System.Windows.Forms.TextBox();
			this.labelDischargeOffset = new System.Windows.Forms.Label();
			this.btnMoreDischarge = new System.Windows.Forms.Button();
			this.textCoefficientC = new System.Windows.Forms.TextBox();
			this.labelCoefficientC = new System.Windows.Forms.Label();
			this.textParshallWidth = new System.Windows.Forms.TextBox();
			this.textCoefficientB = new System.Windows.Forms.TextBox();
			this.labelCoefficientB = new System.Windows.Forms.Label();
			this.textCoefficientA = new System.Windows.Forms.TextBox();
			this.labelCoefficientA = new System.Windows.Forms.Label();
			this.textWeirCoefficient = new System.Windows.Forms.TextBox();
			this.labelWeirCoefficient = new System.Windows.Forms.Label();
			this.labelSetupStatus2 = new System.Windows.Forms.Label();
			this.pbSetupStatus2 = new System.Windows.Forms.PictureBox();
			this.btnGetSetup2 = new System.Windows.Forms.Button();
			this.btnSendSetup2 = new System.Windows.Forms.Button();
			this.cbDischargeEquation = new System.Windows.Forms.ComboBox();
			this.labelParshallWidth = new System.Windows.Forms.Label();
			this.labelDischargeEqEnabled = new System.Windows.Forms.Label();
			this.tabDitchMaster = new System.Windows.Forms.TabPage();
			this.textGateWidth = new System.Windows.Forms.TextBox();
			this.labelGateWidth = new System.Windows.Forms.Label();
			this.btnMoreDitchMaster = new System.Windows.Forms.Button();
			this.textControlInterval = new System.Windows.Forms.TextBox();
			this.labelControlInterval = new System.Windows.Forms.Label();
			this.textDeadband = new System.Windows.Forms.TextBox();
			this.labelDeadband = new System.Windows.Forms.Label();
			this.textStartupGateHeight = new System.Windows.Forms.TextBox();
			this.labelStartupGateHeight = new System.Windows.Forms.Label();
			this.textKFactor = new System.Windows.Forms.TextBox();
			this.labelKFactor = new System.Windows.Forms.Label();
			this.textDitchLevel = new System.Windows.Forms.TextBox();
			this.labelDitchLevel = new System.Windows.Forms.Label();
			this.cbTarget = new System.Windows.Forms.ComboBox();
			this.labelTarget = new System.Windows.Forms.Label();
			this.labelSetupStatus3 = new System.Windows.Forms.Label();
			this.pbSetupStatus3 = new System.Windows.Forms.PictureBox();
			this.btnGetSetup3 = new System.Windows.Forms.Button();
			this.btnSendSetup3 = new System.Windows.Forms.Button();
			this.tabData = new System.Windows.Forms.TabPage();
			this.btnMore = new System.Windows.Forms.Button();
			this.btnGraph = new System.Windows.Forms.Button();
			this.btnDownload = new System.Windows.Forms.Button();
			this.labelView = new System.Windows.Forms.Label();
			this.cbViewData = new System.Windows.Forms.ComboBox();
			this.listViewData = new System.Windows.Forms.ListView();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colValue = new System.Windows.Forms.ColumnHeader();
			this.colQuality = new System.Windows.Forms.ColumnHeader();
			this.colDateTime = new System.Windows.Forms.ColumnHeader();
			this.btnRefreshData = new System.Windows.Forms.Button();
			this.tabDebug = new System.Windows.Forms.TabPage();
			this.btnClearAsserts = new System.Windows.Forms.Button();
			this.btnGetAsserts = new System.Windows.Forms.Button();
			this.textAsserts = new System.Windows.Forms.TextBox();
			this.btnSetAcceleratedMode = new System.Windows.Forms.Button();
			this.btnSetToFactoryDefaults = new System.Windows.Forms.Button();
			this.timer1 = new System.Windows.Forms.Timer();
			this.tabControl1.SuspendLayout();
			this.tabMain.SuspendLayout();
			this.tabSetup.SuspendLayout();
			this.tabDischarge.SuspendLayout();
			this.tabDitchMaster.SuspendLayout();
			this.tabData.SuspendLayout();
			this.tabDebug.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuFile);
			this.mainMenu1.MenuItems.Add(this.menuTools);
			this.mainMenu1.MenuItems.Add(this.menuOptions);
			this.mainMenu1.MenuItems.Add(this.menuRefresh);
			// 
			// menuFile
			// 
			this.menuFile.MenuItems.Add(this.menuFileExit);
			this.menuFile.Text = "File";
			// 
			// menuFileExit
			// 
			this.menuFileExit.Text = "Exit";
			this.menuFileExit.Click += new System.EventHandler(this.OnFileExit);
			// 
			// menuTools
			// 
			this.menuTools.MenuItems.Add(this.menuToolsGetSDRVersion);
			this.menuTools.MenuItems.Add(this.menuToolsUpgradeFirmware);
			this.menuTools.MenuItems.Add(this.menuItem3);
			this.menuTools.MenuItems.Add(this.menuToolsSetSetupDefault);
			this.menuTools.MenuItems.Add(this.menuToolsResetPassword);
			this.menuTools.MenuItems.Add(this.menuToolsChangeDeviceType);
			this.menuTools.MenuItems.Add(this.menuItem8);
			this.menuTools.MenuItems.Add(this.menuToolsSetTime);
			this.menuTools.MenuItems.Add(this.menuItem5);
			this.menuTools.MenuItems.Add(this.menuToolsAboutSDRComm);
			this.menuTools.Text = "Tools";
			// 
			// menuToolsGetSDRVersion
			// 
			this.menuToolsGetSDRVersion.Text = "Get SDR version";
			this.menuToolsGetSDRVersion.Click += new System.EventHandler(this.OnToolsGetVersion);
			// 
			// menuToolsUpgradeFirmware
			// 
			this.menuToolsUpgradeFirmware.Text = "Upgrade firmware...";
			this.menuToolsUpgradeFirmware.Click += new System.EventHandler(this.OnToolsUpgradeFirmware);
			// 
			// menuItem3
			// 
			this.menuItem3.Text = "-";
			// 
			// menuToolsSetSetupDefault
			// 
			this.menuToolsSetSetupDefault.Text = "Set setup to default...";
			this.menuToolsSetSetupDefault.Click += new System.EventHandler(this.OnToolsSetSetupDefault);
			// 
			// menuToolsResetPassword
			// 
			this.menuToolsResetPassword.Text = "Reset password...";
			this.menuToolsResetPassword.Click += new System.EventHandler(this.OnToolsResetPassword);
			// 
			// menuToolsChangeDeviceType
			// 
			this.menuToolsChangeDeviceType.Text = "&Change device type...";
			this.menuToolsChangeDeviceType.Click += new System.EventHandler(this.OnToolsChangeDeviceType);
			// 
			// menuItem8
			// 
			this.menuItem8.Text = "-";
			// 
			// menuToolsSetTime
			// 
			this.menuToolsSetTime.Text = "Set time...";
			this.menuToolsSetTime.Click += new System.EventHandler(this.OnToolsSetTime);
			// 
			// menuItem5
			// 
			this.menuItem5.Text = "-";
			// 
			// menuToolsAboutSDRComm
			// 
			this.menuToolsAboutSDRComm.Text = "About SDRComm...";
			this.menuToolsAboutSDRComm.Click += new System.EventHandler(this.OnToolsAboutSDRComm);
			// 
			// menuOptions
			// 
			this.menuOptions.MenuItems.Add(this.menuOptionsSetCommPort);
			this.menuOptions.MenuItems.Add(this.menuOptionsUpdatePeriodically);
			this.menuOptions.Text = "Options";
			// 
			// menuOptionsSetCommPort
			// 
			this.menuOptionsSetCommPort.Text = "Set Comm Port...";
			this.menuOptionsSetCommPort.Click += new System.EventHandler(this.OnOptionsSetCommPort);
			// 
			// menuOptionsUpdatePeriodically
			// 
			this.menuOptionsUpdatePeriodically.Checked = true;
			this.menuOptionsUpdatePeriodically.Text = "Update periodically";
			this.menuOptionsUpdatePeriodically.Click += new System.EventHandler(this.OnCheckUpdatePeriodically);
			// 
			// menuRefresh
			// 
			this.menuRefresh.Text = "Refresh!";
			this.menuRefresh.Click += new System.EventHandler(this.OnRefresh);
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabMain);
			this.tabControl1.Controls.Add(this.tabSetup);
			this.tabControl1.Controls.Add(this.tabDischarge);
			this.tabControl1.Controls.Add(this.tabDitchMaster);
			this.tabControl1.Controls.Add(this.tabData);
			this.tabControl1.Controls.Add(this.tabDebug);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.None;
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(240, 272);
			this.tabControl1.TabIndex = 0;
			// 
			// tabMain
			// 
			this.tabMain.Controls.Add(this.pbGateInfo);
			this.tabMain.Controls.Add(this.pbDischargeEnabled);
			this.tabMain.Controls.Add(this.pbTimeSet);
			this.tabMain.Controls.Add(this.pbBatteryOk);
			this.tabMain.Controls.Add(this.labelGateInfo);
			this.tabMain.Controls.Add(this.textGateInfo);
			this.tabMain.Controls.Add(this.labelDischargeEq);
			this.tabMain.Controls.Add(this.labelTime);
			this.tabMain.Controls.Add(this.labelBattery);
			this.tabMain.Controls.Add(this.labelCalibration);
			this.tabMain.Controls.Add(this.btnSetStage2);
			this.tabMain.Controls.Add(this.labelStage2);
			this.tabMain.Controls.Add(this.textStage2);
			this.tabMain.Controls.Add(this.btnSetStage);
			this.tabMain.Controls.Add(this.labelVolume);
			this.tabMain.Controls.Add(this.textVolume);
			this.tabMain.Controls.Add(this.pbCalOk);
			this.tabMain.Controls.Add(this.labelDischarge);
			this.tabMain.Controls.Add(this.textDischarge);
			this.tabMain.Controls.Add(this.textStationName);
			this.tabMain.Controls.Add(this.labelStationName);
			this.tabMain.Controls.Add(this.labelStage);
			this.tabMain.Controls.Add(this.textStage);
			this.tabMain.Controls.Add(this.textTimeStatus);
			this.tabMain.Controls.Add(this.textDischargeEqStatus);
			this.tabMain.Controls.Add(this.textBatteryStatus);
			this.tabMain.Controls.Add(this.textCalibrationStatus);
			this.tabMain.Location = new System.Drawing.Point(0, 0);
			this.tabMain.Name = "tabMain";
			this.tabMain.Size = new System.Drawing.Size(240, 249);
			this.tabMain.Text = "Main";
			// 
			// pbGateInfo
			// 
			this.pbGateInfo.Location = new System.Drawing.Point(2, 100);
			this.pbGateInfo.Name = "pbGateInfo";
			this.pbGateInfo.Size = new System.Drawing.Size(22, 22);
			this.pbGateInfo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// pbDischargeEnabled
			// 
			this.pbDischargeEnabled.Location = new System.Drawing.Point(2, 76);
			this.pbDischargeEnabled.Name = "pbDischargeEnabled";
			this.pbDischargeEnabled.Size = new System.Drawing.Size(22, 22);
			this.pbDischargeEnabled.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// pbTimeSet
			// 
			this.pbTimeSet.Location = new System.Drawing.Point(2, 52);
			this.pbTimeSet.Name = "pbTimeSet";
			this.pbTimeSet.Size = new System.Drawing.Size(22, 22);
			this.pbTimeSet.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// pbBatteryOk
			// 
			this.pbBatteryOk.Location = new System.Drawing.Point(2, 28);
			this.pbBatteryOk.Name = "pbBatteryOk";
			this.pbBatteryOk.Size = new System.Drawing.Size(22, 22);
			this.pbBatteryOk.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// labelGateInfo
			// 
			this.labelGateInfo.Location = new System.Drawing.Point(26, 102);
			this.labelGateInfo.Name = "labelGateInfo";
			this.labelGateInfo.Size = new System.Drawing.Size(84, 20);
			this.labelGateInfo.Text = "Gate Info:";
			this.labelGateInfo.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// textGateInfo
			// 
			this.textGateInfo.Location = new System.Drawing.Point(114, 100);
			this.textGateInfo.Name = "textGateInfo";
			this.textGateInfo.ReadOnly = true;
			this.textGateInfo.Size = new System.Drawing.Size(118, 21);
			this.textGateInfo.TabIndex = 5;
			this.textGateInfo.Text = "OFF/Open/32.95!";
			// 
			// labelDischargeEq
			// 
			this.labelDischargeEq.Location = new System.Drawing.Point(26, 78);
			this.labelDischargeEq.Name = "labelDischargeEq";
			this.labelDischargeEq.Size = new System.Drawing.Size(84, 20);
			this.labelDischargeEq.Text = "Discharge Eq:";
			this.labelDischargeEq.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// labelTime
			// 
			this.labelTime.Location = new System.Drawing.Point(26, 54);
			this.labelTime.Name = "labelTime";
			this.labelTime.Size = new System.Drawing.Size(84, 20);
			this.labelTime.Text = "Time:";
			this.labelTime.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// labelBattery
			// 
			this.labelBattery.Location = new System.Drawing.Point(26, 30);
			this.labelBattery.Name = "labelBattery";
			this.labelBattery.Size = new System.Drawing.Size(84, 20);
			this.labelBattery.Text = "Batt Voltage:";
			this.labelBattery.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// labelCalibration
			// 
			this.labelCalibration.Location = new System.Drawing.Point(26, 6);
			this.labelCalibration.Name = "labelCalibration";
			this.labelCalibration.Size = new System.Drawing.Size(84, 20);
			this.labelCalibration.Text = "Calibration:";
			this.labelCalibration.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// btnSetStage2
			// 
			this.btnSetStage2.Location = new System.Drawing.Point(188, 174);
			this.btnSetStage2.Name = "btnSetStage2";
			this.btnSetStage2.Size = new System.Drawing.Size(44, 22);
			this.btnSetStage2.TabIndex = 10;
			this.btnSetStage2.Text = "Set...";
			this.btnSetStage2.Click += new System.EventHandler(this.OnBtnSetStage);
			// 
			// labelStage2
			// 
			this.labelStage2.Location = new System.Drawing.Point(2, 174);
			this.labelStage2.Name = "labelStage2";
			this.labelStage2.Size = new System.Drawing.Size(84, 20);
			this.labelStage2.Text = "Stage2:";
			this.labelStage2.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// textStage2
			// 
			this.textStage2.Location = new System.Drawing.Point(92, 174);
			this.textStage2.Name = "textStage2";
			this.textStage2.ReadOnly = true;
			this.textStage2.Size = new System.Drawing.Size(91, 21);
			this.textStage2.TabIndex = 12;
			this.textStage2.Text = "32.95";
			// 
			// btnSetStage
			// 
			this.btnSetStage.Location = new System.Drawing.Point(188, 150);
			this.btnSetStage.Name = "btnSetStage";
			this.btnSetStage.Size = new System.Drawing.Size(44, 22);
			this.btnSetStage.TabIndex = 13;
			this.btnSetStage.Text = "Set...";
			this.btnSetStage.Click += new System.EventHandler(this.OnBtnSetStage);
			// 
			// labelVolume
			// 
			this.labelVolume.Location = new System.Drawing.Point(2, 222);
			this.labelVolume.Name = "labelVolume";
			this.labelVolume.Size = new System.Drawing.Size(84, 20);
			this.labelVolume.Text = "Volume:";
			this.labelVolume.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// textVolume
			// 
			this.textVolume.Location = new System.Drawing.Point(92, 222);
			this.textVolume.Name = "textVolume";
			this.textVolume.ReadOnly = true;
			this.textVolume.Size = new System.Drawing.Size(91, 21);
			this.textVolume.TabIndex = 15;
			this.textVolume.Text = "2.12";
			// 
			// pbCalOk
			// 
			this.pbCalOk.Location = new System.Drawing.Point(2, 4);
			this.pbCalOk.Name = "pbCalOk";
			this.pbCalOk.Size = new System.Drawing.Size(22, 22);
			this.pbCalOk.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// labelDischarge
			// 
			this.labelDischarge.Location = new System.Drawing.Point(2, 198);
			this.labelDischarge.Name = "labelDischarge";
			this.labelDischarge.Size = new System.Drawing.Size(84, 20);
			this.labelDischarge.Text = "Discharge:";
			this.labelDischarge.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// textDischarge
			// 
			this.textDischarge.Location = new System.Drawing.Point(92, 198);
			this.textDischarge.Name = "textDischarge";
			this.textDischarge.ReadOnly = true;
			this.textDischarge.Size = new System.Drawing.Size(91, 21);
			this.textDischarge.TabIndex = 18;
			this.textDischarge.Text = "9.00";
			// 
			// textStationName
			// 
			this.textStationName.Location = new System.Drawing.Point(92, 126);
			this.textStationName.Name = "textStationName";
			this.textStationName.ReadOnly = true;
			this.textStationName.Size = new System.Drawing.Size(140, 21);
			this.textStationName.TabIndex = 19;
			this.textStationName.Text = "Bart";
			// 
			// labelStationName
			// 
			this.labelStationName.Location = new System.Drawing.Point(2, 126);
			this.labelStationName.Name = "labelStationName";
			this.labelStationName.Size = new System.Drawing.Size(84, 20);
			this.labelStationName.Text = "Station name:";
			this.labelStationName.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// labelStage
			// 
			this.labelStage.Location = new System.Drawing.Point(2, 150);
			this.labelStage.Name = "labelStage";
			this.labelStage.Size = new System.Drawing.Size(84, 20);
			this.labelStage.Text = "Stage:";
			this.labelStage.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// textStage
			// 
			this.textStage.Location = new System.Drawing.Point(92, 150);
			this.textStage.Name = "textStage";
			this.textStage.ReadOnly = true;
			this.textStage.Size = new System.Drawing.Size(91, 21);
			this.textStage.TabIndex = 22;
			this.textStage.Text = "32.95";
			// 
			// textTimeStatus
			// 
			this.textTimeStatus.Location = new System.Drawing.Point(114, 52);
			this.textTimeStatus.Name = "textTimeStatus";
			this.textTimeStatus.ReadOnly = true;
			this.textTimeStatus.Size = new System.Drawing.Size(118, 21);
			this.textTimeStatus.TabIndex = 23;
			this.textTimeStatus.Text = "01/28/08 16:32:50";
			// 
			// textDischargeEqStatus
			// 
			this.textDischargeEqStatus.Location = new System.Drawing.Point(114, 76);
			this.textDischargeEqStatus.Name = "textDischargeEqStatus";
			this.textDischargeEqStatus.ReadOnly = true;
			this.textDischargeEqStatus.Size = new System.Drawing.Size(118, 21);
			this.textDischargeEqStatus.TabIndex = 24;
			this.textDischargeEqStatus.Text = "Disabled!";
			// 
			// textBatteryStatus
			// 
			this.textBatteryStatus.Location = new System.Drawing.Point(114, 28);
			this.textBatteryStatus.Name = "textBatteryStatus";
			this.textBatteryStatus.ReadOnly = true;
			this.textBatteryStatus.Size = new System.Drawing.Size(118, 21);
			this.textBatteryStatus.TabIndex = 25;
			this.textBatteryStatus.Text = "Ok";
			// 
			// textCalibrationStatus
			// 
			this.textCalibrationStatus.Location = new System.Drawing.Point(114, 4);
			this.textCalibrationStatus.Name = "textCalibrationStatus";
			this.textCalibrationStatus.ReadOnly = true;
			this.textCalibrationStatus.Size = new System.Drawing.Size(118, 21);
			this.textCalibrationStatus.TabIndex = 26;
			this.textCalibrationStatus.Text = "Ok";
			// 
			// tabSetup
			// 
			this.tabSetup.Controls.Add(this.cbUnits);
			this.tabSetup.Controls.Add(this.labelUnits);
			this.tabSetup.Controls.Add(this.cbBatteryType);
			this.tabSetup.Controls.Add(this.labelBatteryType);
			this.tabSetup.Controls.Add(this.checkLogDailyValues);
			this.tabSetup.Controls.Add(this.btnMoreSetup);
			this.tabSetup.Controls.Add(this.textStageRightDigits);
			this.tabSetup.Controls.Add(this.labelStageRightDigits);
			this.tabSetup.Controls.Add(this.labelSetupStatus1);
			this.tabSetup.Controls.Add(this.pbSetupStatus1);
			this.tabSetup.Controls.Add(this.btnGetSetup1);
			this.tabSetup.Controls.Add(this.btnSendSetup1);
			this.tabSetup.Controls.Add(this.textWDID);
			this.tabSetup.Controls.Add(this.cbInterval);
			this.tabSetup.Controls.Add(this.textStationName2);
			this.tabSetup.Controls.Add(this.labelWDID);
			this.tabSetup.Controls.Add(this.labelMeasurementInterval);
			this.tabSetup.Controls.Add(this.labelStationName2);
			this.tabSetup.Location = new System.Drawing.Point(0, 0);
			this.tabSetup.Name = "tabSetup";
			this.tabSetup.Size = new System.Drawing.Size(232, 246);
			this.tabSetup.Text = "Setup";
			// 
			// cbUnits
			// 
			this.cbUnits.Items.Add("Feet");
			this.cbUnits.Items.Add("Meters");
			this.cbUnits.Location = new System.Drawing.Point(108, 148);
			this.cbUnits.Name = "cbUnits";
			this.cbUnits.Size = new System.Drawing.Size(124, 22);
			this.cbUnits.TabIndex = 0;
			this.cbUnits.LostFocus += new System.EventHandler(this.OnCBLostFocus);
			this.cbUnits.GotFocus += new System.EventHandler(this.OnCBGotFocus);
			this.cbUnits.SelectedValueChanged += new System.EventHandler(this.OnChange);
			// 
			// labelUnits
			// 
			this.labelUnits.Location = new System.Drawing.Point(4, 152);
			this.labelUnits.Name = "labelUnits";
			this.labelUnits.Size = new System.Drawing.Size(100, 20);
			this.labelUnits.Text = "Units:";
			this.labelUnits.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// cbBatteryType
			// 
			this.cbBatteryType.Items.Add("Gell");
			this.cbBatteryType.Items.Add("Alkaline");
			this.cbBatteryType.Items.Add("Other");
			this.cbBatteryType.Location = new System.Drawing.Point(108, 100);
			this.cbBatteryType.Name = "cbBatteryType";
			this.cbBatteryType.Size = new System.Drawing.Size(124, 22);
			this.cbBatteryType.TabIndex = 2;
			this.cbBatteryType.LostFocus += new System.EventHandler(this.OnCBLostFocus);
			this.cbBatteryType.GotFocus += new System.EventHandler(this.OnCBGotFocus);
			this.cbBatteryType.SelectedValueChanged += new System.EventHandler(this.OnChange);
			// 
			// labelBatteryType
			// 
			this.labelBatteryType.Location = new System.Drawing.Point(4, 104);
			this.labelBatteryType.Name = "labelBatteryType";
			this.labelBatteryType.Size = new System.Drawing.Size(100, 20);
			this.labelBatteryType.Text = "Batt Type:";
			this.labelBatteryType.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// checkLogDailyValues
			// 
			this.checkLogDailyValues.Location = new System.Drawing.Point(60, 56);
			this.checkLogDailyValues.Name = "checkLogDailyValues";
			this.checkLogDailyValues.Size = new System.Drawing.Size(112, 20);
			this.checkLogDailyValues.TabIndex = 4;
			this.checkLogDailyValues.Text = "Log Daily Values";
			// 
			// btnMoreSetup
			// 
			this.btnMoreSetup.Location = new System.Drawing.Point(76, 176);
			this.btnMoreSetup.Name = "btnMoreSetup";
			this.btnMoreSetup.Size = new System.Drawing.Size(80, 22);
			this.btnMoreSetup.TabIndex = 5;
			this.btnMoreSetup.Text = "More...";
			this.btnMoreSetup.Click += new System.EventHandler(this.OnBtnMoreSetup);
			// 
			// textStageRightDigits
			// 
			this.textStageRightDigits.Location = new System.Drawing.Point(108, 124);
			this.textStageRightDigits.Name = "textStageRightDigits";
			this.textStageRightDigits.Size = new System.Drawing.Size(124, 21);
			this.textStageRightDigits.TabIndex = 6;
			this.textStageRightDigits.TextChanged += new System.EventHandler(this.OnChange);
			this.textStageRightDigits.GotFocus += new System.EventHandler(this.OnGotFocus);
			this.textStageRightDigits.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateStageRightDigits);
			// 
			// labelStageRightDigits
			// 
			this.labelStageRightDigits.Location = new System.Drawing.Point(4, 128);
			this.labelStageRightDigits.Name = "labelStageRightDigits";
			this.labelStageRightDigits.Size = new System.Drawing.Size(100, 20);
			this.labelStageRightDigits.Text = "Right Digits:";
			this.labelStageRightDigits.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// labelSetupStatus1
			// 
			this.labelSetupStatus1.Location = new System.Drawing.Point(40, 204);
			this.labelSetupStatus1.Name = "labelSetupStatus1";
			this.labelSetupStatus1.Size = new System.Drawing.Size(108, 40);
			this.labelSetupStatus1.Text = "Setup NOT synced with device!!!";
			// 
			// pbSetupStatus1
			// 
			this.pbSetupStatus1.Location = new System.Drawing.Point(4, 204);
			this.pbSetupStatus1.Name = "pbSetupStatus1";
			this.pbSetupStatus1.Size = new System.Drawing.Size(32, 32);
			// 
			// btnGetSetup1
			// 
			this.btnGetSetup1.Location = new System.Drawing.Point(152, 224);
			this.btnGetSetup1.Name = "btnGetSetup1";
			this.btnGetSetup1.Size = new System.Drawing.Size(80, 22);
			this.btnGetSetup1.TabIndex = 10;
			this.btnGetSetup1.Text = "Get Setup";
			this.btnGetSetup1.Click += new System.EventHandler(this.OnGetSetup);
			// 
			// btnSendSetup1
			// 
			this.btnSendSetup1.Location = new System.Drawing.Point(152, 200);
			this.btnSendSetup1.Name = "btnSendSetup1";
			this.btnSendSetup1.Size = new System.Drawing.Size(80, 22);
			this.btnSendSetup1.TabIndex = 11;
			this.btnSendSetup1.Text = "Send Setup";
			this.btnSendSetup1.Click += new System.EventHandler(this.OnSendSetup);
			// 
			// textWDID
			// 
			this.textWDID.Location = new System.Drawing.Point(108, 76);
			this.textWDID.MaxLength = 7;
			this.textWDID.Name = "textWDID";
			this.textWDID.Size = new System.Drawing.Size(128, 21);
			this.textWDID.TabIndex = 12;
			this.textWDID.TextChanged += new System.EventHandler(this.OnChange);
			this.textWDID.GotFocus += new System.EventHandler(this.OnGotFocus);
			// 
			// cbInterval
			// 
			this.cbInterval.Items.Add("1 min");
			this.cbInterval.Items.Add("5 min");
			this.cbInterval.Items.Add("10 min");
			this.cbInterval.Items.Add("15 min");
			this.cbInterval.Items.Add("30 min");
			this.cbInterval.Items.Add("60 min");
			this.cbInterval.Location = new System.Drawing.Point(108, 28);
			this.cbInterval.Name = "cbInterval";
			this.cbInterval.Size = new System.Drawing.Size(124, 22);
			this.cbInterval.TabIndex = 13;
			this.cbInterval.LostFocus += new System.EventHandler(this.OnCBLostFocus);
			this.cbInterval.GotFocus += new System.EventHandler(this.OnCBGotFocus);
			this.cbInterval.SelectedValueChanged +=new System.EventHandler(this.OnChange);
			// 
			// textStationName2
			// 
			this.textStationName2.Location = new System.Drawing.Point(108, 4);
			this.textStationName2.MaxLength = 20;
			this.textStationName2.Name = "textStationName2";
			this.textStationName2.Size = new System.Drawing.Size(124, 21);
			this.textStationName2.TabIndex = 14;
			this.textStationName2.TextChanged += new System.EventHandler(this.OnChange);
			this.textStationName2.GotFocus += new System.EventHandler(this.OnGotFocus);
			// 
			// labelWDID
			// 
			this.labelWDID.Location = new System.Drawing.Point(4, 80);
			this.labelWDID.Name = "labelWDID";
			this.labelWDID.Size = new System.Drawing.Size(100, 20);
			this.labelWDID.Text = "WDID:";
			this.labelWDID.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// labelMeasurementInterval
			// 
			this.labelMeasurementInterval.Location = new System.Drawing.Point(4, 32);
			this.labelMeasurementInterval.Name = "labelMeasurementInterval";
			this.labelMeasurementInterval.Size = new System.Drawing.Size(100, 20);
			this.labelMeasurementInterval.Text = "Meas Interval:";
			this.labelMeasurementInterval.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// labelStationName2
			// 
			this.labelStationName2.Location = new System.Drawing.Point(4, 8);
			this.labelStationName2.Name = "labelStationName2";
			this.labelStationName2.Size = new System.Drawing.Size(100, 20);
			this.labelStationName2.Text = "Station name:";
			this.labelStationName2.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// tabDischarge
			// 
			this.tabDischarge.Controls.Add(this.textGaugeHeightShift);
			this.tabDischarge.Controls.Add(this.labelDischargeOffset);
			this.tabDischarge.Controls.Add(this.btnMoreDischarge);
			this.tabDischarge.Controls.Add(this.textCoefficientC);
			this.tabDischarge.Controls.Add(this.labelCoefficientC);
			this.tabDischarge.Controls.Add(this.textParshallWidth);
			this.tabDischarge.Controls.Add(this.textCoefficientB);
			this.tabDischarge.Controls.Add(this.labelCoefficientB);
			this.tabDischarge.Controls.Add(this.textCoefficientA);
			this.tabDischarge.Controls.Add(this.labelCoefficientA);
			this.tabDischarge.Controls.Add(this.textWeirCoefficient);
			this.tabDischarge.Controls.Add(this.labelWeirCoefficient);
			this.tabDischarge.Controls.Add(this.labelSetupStatus2);
			this.tabDischarge.Controls.Add(this.pbSetupStatus2);
			this.tabDischarge.Controls.Add(this.btnGetSetup2);
			this.tabDischarge.Controls.Add(this.btnSendSetup2);
			this.tabDischarge.Controls.Add(this.cbDischargeEquation);
			this.tabDischarge.Controls.Add(this.labelParshallWidth);
			this.tabDischarge.Controls.Add(this.labelDischargeEqEnabled);
			this.tabDischarge.Location = new System.Drawing.Point(0, 0);
			this.tabDischarge.Name = "tabDischarge";
			this.tabDischarge.Size = new System.Drawing.Size(232, 246);
			this.tabDischarge.Text = "Discharge";
			// 
			// textGaugeHeightShift
			// 
			this.textGaugeHeightShift.Location = new System.Drawing.Point(108, 148);
			this.textGaugeHeightShift.Name = "textGaugeHeightShift";
			this.textGaugeHeightShift.Size = new System.Drawing.Size(124, 21);
			this.textGaugeHeightShift.TabIndex = 0;
			this.textGaugeHeightShift.TextChanged += new System.EventHandler(this.OnChange);
			this.textGaugeHeightShift.GotFocus += new System.EventHandler(this.OnGotFocus);
			// 
			// labelDischargeOffset
			// 
			this.labelDischargeOffset.Location = new System.Drawing.Point(4, 152);
			this.labelDischargeOffset.Name = "labelDischargeOffset";
			this.labelDischargeOffset.Size = new System.Drawing.Size(100, 20);
			this.labelDischargeOffset.Text = "Gg Height Shift:";
			this.labelDischargeOffset.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// btnMoreDischarge
			// 
			this.btnMoreDischarge.Location = new System.Drawing.Point(80, 176);
			this.btnMoreDischarge.Name = "btnMoreDischarge";
			this.btnMoreDischarge.Size = new System.Drawing.Size(72, 22);
			this.btnMoreDischarge.TabIndex = 2;
			this.btnMoreDischarge.Text = "More...";
			this.btnMoreDischarge.Click += new System.EventHandler(this.OnBtnMoreDischarge);
			// 
			// textCoefficientC
			// 
			this.textCoefficientC.Location = new System.Drawing.Point(108, 124);
			this.textCoefficientC.Name = "textCoefficientC";
			this.textCoefficientC.Size = new System.Drawing.Size(124, 21);
			this.textCoefficientC.TabIndex = 3;
			this.textCoefficientC.TextChanged += new System.EventHandler(this.OnChange);
			this.textCoefficientC.GotFocus += new System.EventHandler(this.OnGotFocus);
			// 
			// labelCoefficientC
			// 
			this.labelCoefficientC.Location = new System.Drawing.Point(4, 128);
			this.labelCoefficientC.Name = "labelCoefficientC";
			this.labelCoefficientC.Size = new System.Drawing.Size(100, 20);
			this.labelCoefficientC.Text = "Coefficient C:";
			this.labelCoefficientC.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// textParshallWidth
			// 
			this.textParshallWidth.Location = new System.Drawing.Point(108, 28);
			this.textParshallWidth.Name = "textParshallWidth";
			this.textParshallWidth.Size = new System.Drawing.Size(124, 21);
			this.textParshallWidth.TabIndex = 5;
			this.textParshallWidth.TextChanged += new System.EventHandler(this.OnChange);
			this.textParshallWidth.GotFocus += new System.EventHandler(this.OnGotFocus);
			this.textParshallWidth.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateParshallWidth);
			// 
			// textCoefficientB
			// 
			this.textCoefficientB.Location = new System.Drawing.Point(108, 100);
			this.textCoefficientB.Name = "textCoefficientB";
			this.textCoefficientB.Size = new System.Drawing.Size(124, 21);
			this.textCoefficientB.TabIndex = 6;
			this.textCoefficientB.TextChanged += new System.EventHandler(this.OnChange);
			this.textCoefficientB.GotFocus += new System.EventHandler(this.OnGotFocus);
			// 
			// labelCoefficientB
			// 
			this.labelCoefficientB.Location = new System.Drawing.Point(4, 104);
			this.labelCoefficientB.Name = "labelCoefficientB";
			this.labelCoefficientB.Size = new System.Drawing.Size(100, 20);
			this.labelCoefficientB.Text = "Coefficient B:";
			this.labelCoefficientB.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// textCoefficientA
			// 
			this.textCoefficientA.Location = new System.Drawing.Point(108, 76);
			this.textCoefficientA.Name = "textCoefficientA";
			this.textCoefficientA.Size = new System.Drawing.Size(124, 21);
			this.textCoefficientA.TabIndex = 8;
			this.textCoefficientA.TextChanged += new System.EventHandler(this.OnChange);
			this.textCoefficientA.GotFocus += new System.EventHandler(this.OnGotFocus);
			// 
			// labelCoefficientA
			// 
			this.labelCoefficientA.Location = new System.Drawing.Point(4, 80);
			this.labelCoefficientA.Name = "labelCoefficientA";
			this.labelCoefficientA.Size = new System.Drawing.Size(100, 20);
			this.labelCoefficientA.Text = "Coefficient A:";
			this.labelCoefficientA.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// textWeirCoefficient
			// 
			this.textWeirCoefficient.Location = new System.Drawing.Point(108, 52);
			this.textWeirCoefficient.Name = "textWeirCoefficient";
			this.textWeirCoefficient.Size = new System.Drawing.Size(124, 21);
			this.textWeirCoefficient.TabIndex = 10;
			this.textWeirCoefficient.TextChanged += new System.EventHandler(this.OnChange);
			this.textWeirCoefficient.GotFocus += new System.EventHandler(this.OnGotFocus);
			// 
			// labelWeirCoefficient
			// 
			this.labelWeirCoefficient.Location = new System.Drawing.Point(4, 56);
			this.labelWeirCoefficient.Name = "labelWeirCoefficient";
			this.labelWeirCoefficient.Size = new System.Drawing.Size(100, 20);
			this.labelWeirCoefficient.Text = "Weir Coefficient:";
			this.labelWeirCoefficient.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// labelSetupStatus2
			// 
			this.labelSetupStatus2.Location = new System.Drawing.Point(40, 204);
			this.labelSetupStatus2.Name = "labelSetupStatus2";
			this.labelSetupStatus2.Size = new System.Drawing.Size(108, 40);
			this.labelSetupStatus2.Text = "Setup NOT synced with device!!!";
			// 
			// pbSetupStatus2
			// 
			this.pbSetupStatus2.Location = new System.Drawing.Point(4, 204);
			this.pbSetupStatus2.Name = "pbSetupStatus2";
			this.pbSetupStatus2.Size = new System.Drawing.Size(32, 32);
			// 
			// btnGetSetup2
			// 
			this.btnGetSetup2.Location = new System.Drawing.Point(152, 224);
			this.btnGetSetup2.Name = "btnGetSetup2";
			this.btnGetSetup2.Size = new System.Drawing.Size(80, 22);
			this.btnGetSetup2.TabIndex = 14;
			this.btnGetSetup2.Text = "Get Setup";
			this.btnGetSetup2.Click += new System.EventHandler(this.OnGetSetup);
			// 
			// btnSendSetup2
			// 
			this.btnSendSetup2.Location = new System.Drawing.Point(152, 200);
			this.btnSendSetup2.Name = "btnSendSetup2";
			this.btnSendSetup2.Size = new System.Drawing.Size(80, 22);
			this.btnSendSetup2.TabIndex = 15;
			this.btnSendSetup2.Text = "Send Setup";
			this.btnSendSetup2.Click += new System.EventHandler(this.OnSendSetup);
			// 
			// cbDischargeEquation
			// 
			this.cbDischargeEquation.Items.Add("Parshall Flume");
			this.cbDischargeEquation.Items.Add("Weir");
			this.cbDischargeEquation.Items.Add("Generic");
			this.cbDischargeEquation.Items.Add("Disabled");
			this.cbDischargeEquation.Location = new System.Drawing.Point(108, 4);
			this.cbDischargeEquation.Name = "cbDischargeEquation";
			this.cbDischargeEquation.Size = new System.Drawing.Size(124, 22);
			this.cbDischargeEquation.TabIndex = 16;
			this.cbDischargeEquation.LostFocus += new System.EventHandler(this.OnCBLostFocus);
			this.cbDischargeEquation.GotFocus += new System.EventHandler(this.OnCBGotFocus);
			this.cbDischargeEquation.SelectedValueChanged += new System.EventHandler(this.OnChange);
			// 
			// labelParshallWidth
			// 
			this.labelParshallWidth.Location = new System.Drawing.Point(4, 32);
			this.labelParshallWidth.Name = "labelParshallWidth";
			this.labelParshallWidth.Size = new System.Drawing.Size(100, 20);
			this.labelParshallWidth.Text = "Parshall Width:";
			this.labelParshallWidth.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// labelDischargeEqEnabled
			// 
			this.labelDischargeEqEnabled.Location = new System.Drawing.Point(4, 8);
			this.labelDischargeEqEnabled.Name = "labelDischargeEqEnabled";
			this.labelDischargeEqEnabled.Size = new System.Drawing.Size(100, 20);
			this.labelDischargeEqEnabled.Text = "Discharge Eq:";
			this.labelDischargeEqEnabled.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// tabDitchMaster
			// 
			this.tabDitchMaster.Controls.Add(this.textGateWidth);
			this.tabDitchMaster.Controls.Add(this.labelGateWidth);
			this.tabDitchMaster.Controls.Add(this.btnMoreDitchMaster);
			this.tabDitchMaster.Controls.Add(this.textControlInterval);
			this.tabDitchMaster.Controls.Add(this.labelControlInterval);
			this.tabDitchMaster.Controls.Add(this.textDeadband);
			this.tabDitchMaster.Controls.Add(this.labelDeadband);
			this.tabDitchMaster.Controls.Add(this.textStartupGateHeight);
			this.tabDitchMaster.Controls.Add(this.labelStartupGateHeight);
			this.tabDitchMaster.Controls.Add(this.textKFactor);
			this.tabDitchMaster.Controls.Add(this.labelKFactor);
			this.tabDitchMaster.Controls.Add(this.textDitchLevel);
			this.tabDitchMaster.Controls.Add(this.labelDitchLevel);
			this.tabDitchMaster.Controls.Add(this.cbTarget);
			this.tabDitchMaster.Controls.Add(this.labelTarget);
			this.tabDitchMaster.Controls.Add(this.labelSetupStatus3);
			this.tabDitchMaster.Controls.Add(this.pbSetupStatus3);
			this.tabDitchMaster.Controls.Add(this.btnGetSetup3);
			this.tabDitchMaster.Controls.Add(this.btnSendSetup3);
			this.tabDitchMaster.Location = new System.Drawing.Point(0, 0);
			this.tabDitchMaster.Name = "tabDitchMaster";
			this.tabDitchMaster.Size = new System.Drawing.Size(232, 246);
			this.tabDitchMaster.Text = "DM";
			// 
			// textGateWidth
			// 
			this.textGateWidth.Location = new System.Drawing.Point(108, 148);
			this.textGateWidth.Name = "textGateWidth";
			this.textGateWidth.Size = new System.Drawing.Size(124, 21);
			this.textGateWidth.TabIndex = 0;
			this.textGateWidth.TextChanged += new System.EventHandler(this.OnChange);
			this.textGateWidth.GotFocus += new System.EventHandler(this.OnGotFocus);
			this.textGateWidth.Validating += new System.ComponentModel.CancelEventHandler(this.ValidatePositiveOrZero);
			// 
			// labelGateWidth
			// 
			this.labelGateWidth.Location = new System.Drawing.Point(4, 152);
			this.labelGateWidth.Name = "labelGateWidth";
			this.labelGateWidth.Size = new System.Drawing.Size(100, 20);
			this.labelGateWidth.Text = "Gate width (ft):";
			this.labelGateWidth.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// btnMoreDitchMaster
			// 
			this.btnMoreDitchMaster.Location = new System.Drawing.Point(80, 176);
			this.btnMoreDitchMaster.Name = "btnMoreDitchMaster";
			this.btnMoreDitchMaster.Size = new System.Drawing.Size(72, 22);
			this.btnMoreDitchMaster.TabIndex = 2;
			this.btnMoreDitchMaster.Text = "More...";
			this.btnMoreDitchMaster.Click += new System.EventHandler(this.OnBtnMoreDitchMaster);
			// 
			// textControlInterval
			// 
			this.textControlInterval.Location = new System.Drawing.Point(108, 124);
			this.textControlInterval.Name = "textControlInterval";
			this.textControlInterval.Size = new System.Drawing.Size(124, 21);
			this.textControlInterval.TabIndex = 3;
			this.textControlInterval.TextChanged += new System.EventHandler(this.OnChange);
			this.textControlInterval.GotFocus += new System.EventHandler(this.OnGotFocus);
			this.textControlInterval.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateGateControlInterval);
			// 
			// labelControlInterval
			// 
			this.labelControlInterval.Location = new System.Drawing.Point(4, 128);
			this.labelControlInterval.Name = "labelControlInterval";
			this.labelControlInterval.Size = new System.Drawing.Size(100, 20);
			this.labelControlInterval.Text = "Ctrl Interval (s):";
			this.labelControlInterval.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// textDeadband
			// 
			this.textDeadband.Location = new System.Drawing.Point(108, 100);
			this.textDeadband.Name = "textDeadband";
			this.textDeadband.Size = new System.Drawing.Size(124, 21);
			this.textDeadband.TabIndex = 5;
			this.textDeadband.TextChanged += new System.EventHandler(this.OnChange);
			this.textDeadband.GotFocus += new System.EventHandler(this.OnGotFocus);
			this.textDeadband.Validating += new System.ComponentModel.CancelEventHandler(this.ValidatePositive);
			// 
			// labelDeadband
			// 
			this.labelDeadband.Location = new System.Drawing.Point(4, 104);
			this.labelDeadband.Name = "labelDeadband";
			this.labelDeadband.Size = new System.Drawing.Size(100, 20);
			this.labelDeadband.Text = "Deadband:";
			this.labelDeadband.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// textStartupGateHeight
			// 
			this.textStartupGateHeight.Location = new System.Drawing.Point(108, 52);
			this.textStartupGateHeight.Name = "textStartupGateHeight";
			this.textStartupGateHeight.Size = new System.Drawing.Size(124, 21);
			this.textStartupGateHeight.TabIndex = 7;
			this.textStartupGateHeight.TextChanged += new System.EventHandler(this.OnChange);
			this.textStartupGateHeight.GotFocus += new System.EventHandler(this.OnGotFocus);
			this.textStartupGateHeight.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateStartupHeight);
			// 
			// labelStartupGateHeight
			// 
			this.labelStartupGateHeight.Location = new System.Drawing.Point(4, 56);
			this.labelStartupGateHeight.Name = "labelStartupGateHeight";
			this.labelStartupGateHeight.Size = new System.Drawing.Size(100, 20);
			this.labelStartupGateHeight.Text = "Startup height%:";
			this.labelStartupGateHeight.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// textKFactor
			// 
			this.textKFactor.Location = new System.Drawing.Point(108, 76);
			this.textKFactor.Name = "textKFactor";
			this.textKFactor.Size = new System.Drawing.Size(124, 21);
			this.textKFactor.TabIndex = 9;
			this.textKFactor.TextChanged += new System.EventHandler(this.OnChange);
			this.textKFactor.GotFocus += new System.EventHandler(this.OnGotFocus);
			// 
			// labelKFactor
			// 
			this.labelKFactor.Location = new System.Drawing.Point(4, 80);
			this.labelKFactor.Name = "labelKFactor";
			this.labelKFactor.Size = new System.Drawing.Size(100, 20);
			this.labelKFactor.Text = "K-factor:";
			this.labelKFactor.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// textDitchLevel
			// 
			this.textDitchLevel.Location = new System.Drawing.Point(108, 28);
			this.textDitchLevel.Name = "textDitchLevel";
			this.textDitchLevel.Size = new System.Drawing.Size(124, 21);
			this.textDitchLevel.TabIndex = 11;
			this.textDitchLevel.TextChanged += new System.EventHandler(this.OnChange);
			this.textDitchLevel.GotFocus += new System.EventHandler(this.OnGotFocus);
			this.textDitchLevel.Validating += new System.ComponentModel.CancelEventHandler(this.ValidatePositiveOrZero);
			// 
			// labelDitchLevel
			// 
			this.labelDitchLevel.Location = new System.Drawing.Point(4, 32);
			this.labelDitchLevel.Name = "labelDitchLevel";
			this.labelDitchLevel.Size = new System.Drawing.Size(100, 20);
			this.labelDitchLevel.Text = "Min ditch level:";
			this.labelDitchLevel.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// cbTarget
			// 
			this.cbTarget.Items.Add("Level");
			this.cbTarget.Items.Add("Discharge");
			this.cbTarget.Location = new System.Drawing.Point(108, 4);
			this.cbTarget.Name = "cbTarget";
			this.cbTarget.Size = new System.Drawing.Size(124, 22);
			this.cbTarget.TabIndex = 13;
			this.cbTarget.LostFocus += new System.EventHandler(this.OnCBLostFocus);
			this.cbTarget.GotFocus += new System.EventHandler(this.OnCBGotFocus);
			this.cbTarget.SelectedValueChanged += new System.EventHandler(this.OnChange);
			// 
			// labelTarget
			// 
			this.labelTarget.Location = new System.Drawing.Point(4, 8);
			this.labelTarget.Name = "labelTarget";
			this.labelTarget.Size = new System.Drawing.Size(100, 20);
			this.labelTarget.Text = "Target:";
			this.labelTarget.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// labelSetupStatus3
			// 
			this.labelSetupStatus3.Location = new System.Drawing.Point(40, 204);
			this.labelSetupStatus3.Name = "labelSetupStatus3";
			this.labelSetupStatus3.Size = new System.Drawing.Size(108, 40);
			this.labelSetupStatus3.Text = "Setup NOT synced with device!!!";
			// 
			// pbSetupStatus3
			// 
			this.pbSetupStatus3.Location = new System.Drawing.Point(4, 204);
			this.pbSetupStatus3.Name = "pbSetupStatus3";
			this.pbSetupStatus3.Size = new System.Drawing.Size(32, 32);
			// 
			// btnGetSetup3
			// 
			this.btnGetSetup3.Location = new System.Drawing.Point(152, 224);
			this.btnGetSetup3.Name = "btnGetSetup3";
			this.btnGetSetup3.Size = new System.Drawing.Size(80, 22);
			this.btnGetSetup3.TabIndex = 17;
			this.btnGetSetup3.Text = "Get Setup";
			this.btnGetSetup3.Click += new System.EventHandler(this.OnGetSetup);
			// 
			// btnSendSetup3
			// 
			this.btnSendSetup3.Location = new System.Drawing.Point(152, 200);
			this.btnSendSetup3.Name = "btnSendSetup3";
			this.btnSendSetup3.Size = new System.Drawing.Size(80, 22);
			this.btnSendSetup3.TabIndex = 18;
			this.btnSendSetup3.Text = "Send Setup";
			this.btnSendSetup3.Click += new System.EventHandler(this.OnSendSetup);
			// 
			// tabData
			// 
			this.tabData.Controls.Add(this.btnMore);
			this.tabData.Controls.Add(this.btnGraph);
			this.tabData.Controls.Add(this.btnDownload);
			this.tabData.Controls.Add(this.labelView);
			this.tabData.Controls.Add(this.cbViewData);
			this.tabData.Controls.Add(this.listViewData);
			this.tabData.Controls.Add(this.btnRefreshData);
			this.tabData.Location = new System.Drawing.Point(0, 0);
			this.tabData.Name = "tabData";
			this.tabData.Size = new System.Drawing.Size(240, 249);
			this.tabData.Text = "Data";
			// 
			// btnMore
			// 
			this.btnMore.Location = new System.Drawing.Point(4, 196);
			this.btnMore.Name = "btnMore";
			this.btnMore.Size = new System.Drawing.Size(72, 22);
			this.btnMore.TabIndex = 0;
			this.btnMore.Text = "More...";
			this.btnMore.Click += new System.EventHandler(this.OnBtnMore);
			// 
			// btnGraph
			// 
			this.btnGraph.Location = new System.Drawing.Point(156, 220);
			this.btnGraph.Name = "btnGraph";
			this.btnGraph.Size = new System.Drawing.Size(72, 22);
			this.btnGraph.TabIndex = 1;
			this.btnGraph.Text = "Graph";
			this.btnGraph.Click += new System.EventHandler(this.OnBtnGraph);
			// 
			// btnDownload
			// 
			this.btnDownload.Location = new System.Drawing.Point(80, 220);
			this.btnDownload.Name = "btnDownload";
			this.btnDownload.Size = new System.Drawing.Size(72, 22);
			this.btnDownload.TabIndex = 2;
			this.btnDownload.Text = "Download";
			this.btnDownload.Click += new System.EventHandler(this.OnBtnDownload);
			// 
			// labelView
			// 
			this.labelView.Location = new System.Drawing.Point(84, 196);
			this.labelView.Name = "labelView";
			this.labelView.Size = new System.Drawing.Size(36, 20);
			this.labelView.Text = "Filter:";
			this.labelView.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// cbViewData
			// 
			this.cbViewData.Items.Add("Data");
			this.cbViewData.Items.Add("Events");
			this.cbViewData.Items.Add("Data and Events");
			this.cbViewData.Items.Add("Stage");
			this.cbViewData.Items.Add("Daily Stage");
			this.cbViewData.Items.Add("Discharge");
			this.cbViewData.Items.Add("Volume");
			this.cbViewData.Items.Add("Battery Voltage");
			this.cbViewData.Location = new System.Drawing.Point(120, 192);
			this.cbViewData.Name = "cbViewData";
			this.cbViewData.Size = new System.Drawing.Size(108, 22);
			this.cbViewData.TabIndex = 4;
			this.cbViewData.SelectedIndexChanged += new System.EventHandler(this.OnViewTypeChange);
			// 
			// listViewData
			// 
			this.listViewData.Columns.Add(this.colName);
			this.listViewData.Columns.Add(this.colValue);
			this.listViewData.Columns.Add(this.colQuality);
			this.listViewData.Columns.Add(this.colDateTime);
			this.listViewData.FullRowSelect = true;
			this.listViewData.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listViewData.Location = new System.Drawing.Point(4, 4);
			this.listViewData.Name = "listViewData";
			this.listViewData.Size = new System.Drawing.Size(232, 184);
			this.listViewData.TabIndex = 5;
			this.listViewData.View = System.Windows.Forms.View.Details;
			// 
			// colName
			// 
			this.colName.Text = "Name";
			this.colName.Width = 61;
			// 
			// colValue
			// 
			this.colValue.Text = "Value";
			this.colValue.Width = 82;
			// 
			// colQuality
			// 
			this.colQuality.Text = "Qual";
			this.colQuality.Width = 36;
			// 
			// colDateTime
			// 
			this.colDateTime.Text = "Date-Time";
			this.colDateTime.Width = 140;
			// 
			// btnRefreshData
			// 
			this.btnRefreshData.Location = new System.Drawing.Point(4, 220);
			this.btnRefreshData.Name = "btnRefreshData";
			this.btnRefreshData.Size = new System.Drawing.Size(72, 22);
			this.btnRefreshData.TabIndex = 6;
			this.btnRefreshData.Text = "Refresh";
			this.btnRefreshData.Click += new System.EventHandler(this.OnBtnRefreshData);
			// 
			// tabDebug
			// 
			this.tabDebug.Controls.Add(this.btnClearAsserts);
			this.tabDebug.Controls.Add(this.btnGetAsserts);
			this.tabDebug.Controls.Add(this.textAsserts);
			this.tabDebug.Controls.Add(this.btnSetAcceleratedMode);
			this.tabDebug.Controls.Add(this.btnSetToFactoryDefaults);
			this.tabDebug.Location = new System.Drawing.Point(0, 0);
			this.tabDebug.Name = "tabDebug";
			this.tabDebug.Size = new System.Drawing.Size(232, 246);
			this.tabDebug.Text = "Diag";
			// 
			// btnClearAsserts
			// 
			this.btnClearAsserts.Location = new System.Drawing.Point(120, 156);
			this.btnClearAsserts.Name = "btnClearAsserts";
			this.btnClearAsserts.Size = new System.Drawing.Size(92, 22);
			this.btnClearAsserts.TabIndex = 0;
			this.btnClearAsserts.Text = "Clear Status";
			this.btnClearAsserts.Click += new System.EventHandler(this.OnBtnClearAsserts);
			// 
			// btnGetAsserts
			// 
			this.btnGetAsserts.Location = new System.Drawing.Point(20, 156);
			this.btnGetAsserts.Name = "btnGetAsserts";
			this.btnGetAsserts.Size = new System.Drawing.Size(92, 22);
			this.btnGetAsserts.TabIndex = 1;
			this.btnGetAsserts.Text = "Get Status";
			this.btnGetAsserts.Click += new System.EventHandler(this.OnBtnGetAsserts);
			// 
			// textAsserts
			// 
			this.textAsserts.Location = new System.Drawing.Point(0, 0);
			this.textAsserts.Multiline = true;
			this.textAsserts.Name = "textAsserts";
			this.textAsserts.ReadOnly = true;
			this.textAsserts.Size = new System.Drawing.Size(232, 148);
			this.textAsserts.TabIndex = 2;
			// 
			// btnSetAcceleratedMode
			// 
			this.btnSetAcceleratedMode.Location = new System.Drawing.Point(40, 216);
			this.btnSetAcceleratedMode.Name = "btnSetAcceleratedMode";
			this.btnSetAcceleratedMode.Size = new System.Drawing.Size(153, 22);
			this.btnSetAcceleratedMode.TabIndex = 3;
			this.btnSetAcceleratedMode.Text = "Set Accelerated Mode";
			this.btnSetAcceleratedMode.Click += new System.EventHandler(this.OnBtnSetAcceleratedMode);
			// 
			// btnSetToFactoryDefaults
			// 
			this.btnSetToFactoryDefaults.Location = new System.Drawing.Point(40, 188);
			this.btnSetToFactoryDefaults.Name = "btnSetToFactoryDefaults";
			this.btnSetToFactoryDefaults.Size = new System.Drawing.Size(153, 22);
			this.btnSetToFactoryDefaults.TabIndex = 4;
			this.btnSetToFactoryDefaults.Text = "Set to Factory Defaults";
			this.btnSetToFactoryDefaults.Click += new System.EventHandler(this.OnBtnSetToFactoryDefaults);
			// 
			// timer1
			// 
			this.timer1.Interval = 500;
			this.timer1.Tick += new System.EventHandler(this.OnTimer);
			// 
			// MainForm
			//
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.tabControl1);
 			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MainForm";
			this.Text = "SDRComm";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.OnClosing);
			this.Closed += new System.EventHandler(this.OnClosed);
			this.Load += new System.EventHandler(this.OnLoad);
			this.tabControl1.ResumeLayout(false);
			this.tabMain.ResumeLayout(false);
			this.tabSetup.ResumeLayout(false);
			this.tabDischarge.ResumeLayout(false);
			this.tabDitchMaster.ResumeLayout(false);
			this.tabData.ResumeLayout(false);
			this.tabDebug.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Every image assigned to a picture box is fetched through this static manager, so a given
		/// name always yields the same object. OnChange, OnTimer and OnToolsChangeDeviceType depend
		/// on this, because they test the sync state with == against rm.GetObject results.
		/// </summary>
		static private System.Resources.ResourceManager rm = new ImageResources();

		// Hands out one object per image name, so that a picture box's image can be compared with them
		private class ImageResources : System.Resources.ResourceManager
		{
			/// <summary>
			/// Cache of loaded images keyed by resource name; entries are added on first request
			/// and never removed.
			/// </summary>
			private System.Collections.Hashtable images = new System.Collections.Hashtable();

			/// <summary>
			/// Resources are looked up under the ImageForm type's resource set.
			/// </summary>
			public ImageResources() : base(typeof(ImageForm)) {}

			/// <summary>
			/// Loads a name from the base manager on its first request and stores the result, null
			/// included, since Hashtable accepts null values. Later calls return the stored object
			/// without touching the resources again.
			/// </summary>
			public override object GetObject(string name)
			{
				if (!images.ContainsKey(name))
					images[name] = base.GetObject(name);
				return images[name];
			}
		}

		/// <summary>
		/// Application entry point; Application.Run returns when the main form closes.
		/// </summary>
		static void Main()
		{
			Application.Run(new MainForm());
		}

		private void OnFileExit(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Shows the device's version string. connected is captured before the call so that, if the
		/// device was unreachable before and answers now, the status and setup pages get filled.
		/// OnToolsUpgradeFirmware also calls it directly, with null arguments.
		/// </summary>
		private void OnToolsGetVersion(object sender, System.EventArgs e)
		{
			string version = "";
			bool wasConnected = connected;

			if (sdrCore.GetVersion(ref version))
			{
				MessageBox.Show(version,"SDRComm",MessageBoxButtons.OK,MessageBoxIcon.None,MessageBoxDefaultButton.Button1);

				if (!wasConnected)
				{
					UpdateStatusFields();
					UpdateSetupFields();
				}
			}
		}

		/// <summary>
		/// The filter only lists files whose names end in SDR.upg or 1260.upg. Periodic updates
		/// stay paused through the upgrade dialog and a one-second wait; the version, status and
		/// setup are then re-read before updates resume. A cancelled file choice changes nothing.
		/// </summary>
		private void OnToolsUpgradeFirmware(object sender, System.EventArgs e)
		{
			OpenFileDialog open = new OpenFileDialog();
			open.Filter = "Upgrade Files|*SDR.upg;*1260.upg";

			if (open.ShowDialog () == DialogResult.OK)
			{
				inhibitPeriodicUpdate = true;
				UpgradeDlg upgradeDlg = new UpgradeDlg(sdrCore,open.FileName);
				upgradeDlg.ShowDialog();
				upgradeDlg.Dispose();

				Cursor.Current = Cursors.WaitCursor;
				Thread.Sleep(1000);
				Cursor.Current = Cursors.Default;

				OnToolsGetVersion(null,null);
				UpdateStatusFields();
				UpdateSetupFields();
				inhibitPeriodicUpdate = false;
			}
			open.Dispose();
		}

		/// <summary>
		/// Shows sdrCore.AppVersion in a message box.
		/// </summary>
		private void OnToolsAboutSDRComm(object sender, System.EventArgs e)
		{
			MessageBox.Show(sdrCore.AppVersion + ".\r\nCopyright, Garvevex, Corp.");
		}

		/// <summary>
		/// Pre-fills the dialog with the current serial port name, IP address and IP port. On OK it
		/// closes the link, applies the new values and reopens it; the new values stay in sdrCore
		/// even if the device does not answer, and OnClosed writes them to the registry.
		/// </summary>
		private void OnOptionsSetCommPort(object sender, System.EventArgs e)
		{
			ComPortDlg comPortDlg = new ComPortDlg();

			comPortDlg.cbComPort.Text = sdrCore.PortName;
			comPortDlg.textIPAddress.Text = sdrCore.IPAddress;
			comPortDlg.textPort.Text = sdrCore.IPPort.ToString();

			DialogResult dlgResult = comPortDlg.ShowDialog();

			if (dlgResult == DialogResult.OK)
			{
				inhibitPeriodicUpdate = true;
				sdrCore.Close();

				sdrCore.PortName  = comPortDlg.cbComPort.Text;
				sdrCore.IPAddress = comPortDlg.textIPAddress.Text;
				sdrCore.IPPort    = Convert.ToInt32(comPortDlg.textPort.Text);

				// Because of the short-circuit, SayHello is only tried when Open succeeded; either
				// failure shows the same message.
				if (!sdrCore.Open() || !sdrCore.SayHello())
					MessageBox.Show("Failed communicating with device. Please check comm settings and connections.","SDRComm",MessageBoxButtons.OK,MessageBoxIcon.Exclamation,MessageBoxDefaultButton.Button1);

				else
				{
					UpdateStatusFields();
					UpdateSetupFields();
				}

				inhibitPeriodicUpdate = false;
			}

			comPortDlg.Dispose();
		}

		/// <summary>
		/// No is the default button. Status and setup are reloaded only when the user answers Yes
		/// and the device accepts the reset.
		/// </summary>
		private void OnToolsSetSetupDefault(object sender, System.EventArgs e)
		{
			DialogResult result = MessageBox.Show("This will reset all setup settings in the unit to the default! Are you sure you want to do this?", "SDRComm",MessageBoxButtons.YesNo,MessageBoxIcon.Question,MessageBoxDefaultButton.Button2);
			
			if (result == DialogResult.Yes && sdrCore.SetSetupToDefaults())
			{
				UpdateStatusFields();
				UpdateSetupFields();
			}
		}

		/// <summary>
		/// No is the default button; the confirmation appears only after the device reports
		/// success.
		/// </summary>
		private void OnToolsResetPassword(object sender, System.EventArgs e)
		{
			DialogResult result = MessageBox.Show("This will reset the password in the device to none. Are you sure you want to do this?", "SDRComm",MessageBoxButtons.YesNo,MessageBoxIcon.Question,MessageBoxDefaultButton.Button2);
			
			if (result == DialogResult.Yes && sdrCore.ResetPassword())
				MessageBox.Show("The password has been reset.");
		}

		/// <summary>
		/// Reads a fresh copy of the setup from the device into a local Setup rather than using
		/// sdrCore.Setup. It changes only DeviceType, sends that copy, and installs it as
		/// sdrCore.Setup on success. The combo index is cast to and from EDeviceTypes, so the items
		/// PopulateSetupFields adds must stay in the enum's order.
		/// </summary>
		private void OnToolsChangeDeviceType(object sender, System.EventArgs e)
		{
			EDeviceTypes currentDeviceType, newDeviceType;
			Garvevex.SDRComm.Setup setup = new Setup();

			if (!sdrCore.FetchSetup(setup))
			{
				MessageBox.Show("An error occurred retrieving the setup. Please check port settings and connections, and try again.","SDRComm",MessageBoxButtons.OK,MessageBoxIcon.Exclamation,MessageBoxDefaultButton.Button1);
				return;
			}

			currentDeviceType = setup.DeviceType;

			// A question mark on the first setup status picture means OnChange saw unsent edits;
			// those would be replaced by the reload after the type change.
			if (pbSetupStatus1.Image == rm.GetObject("pbQuestionMark.Image"))
			{
				if (MessageBox.Show("Changes you've made to the setup will be lost! To save changes, press Cancel and send the setup to the device. To lose the changes made and continue changing the device type, press Ok.","SDRComm",MessageBoxButtons.OKCancel,MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.Cancel)
					return;
			}
			
			// Set only after both early returns, so those paths leave periodic updates as they
			// were.
			inhibitPeriodicUpdate = true;
			deviceSelectDlg.cbDevice.SelectedIndex = (int) currentDeviceType;

			if (DialogResult.OK == deviceSelectDlg.ShowDialog())
			{
				newDeviceType = (EDeviceTypes)deviceSelectDlg.cbDevice.SelectedIndex;

				if (newDeviceType != currentDeviceType)
				{
					setup.DeviceType = newDeviceType;
					if (sdrCore.SendSetup(setup))
					{
						MessageBox.Show("The device type has been changed.");
						sdrCore.Setup = setup;
						UpdateStatusFields();
						UpdateSetupFields();
					}
					else
						MessageBox.Show("An error occurred trying to change the setup. The device type has NOT been changed.");
				}
			}
			inhibitPeriodicUpdate = false;
		}

		/// <summary>
		/// Status is refreshed only when the dialog returns OK and the form still counts as
		/// connected.
		/// </summary>
		private void OnToolsSetTime(object sender, System.EventArgs e)
		{
			SetTimeDlg dlg = new SetTimeDlg(sdrCore);
			DialogResult result = dlg.ShowDialog();
			dlg.Dispose();

			if (result == DialogResult.OK && connected)
				UpdateStatusFields();
		}

		/// <summary>
		/// Flips the check mark, which is itself the setting: OnTimer and UpdateThread read it each
		/// cycle, and OnClosed saves it as 1 or 0.
		/// </summary>
		private void OnCheckUpdatePeriodically(object sender, System.EventArgs e)
		{
			menuOptionsUpdatePeriodically.Checked = !menuOptionsUpdatePeriodically.Checked;
		}
		/// <summary>
		/// Refreshes only the status fields. connected then reflects that exchange, so a failed
		/// fetch leads to the message.
		/// </summary>
		private void OnRefresh(object sender, System.EventArgs e)
		{
			UpdateStatusFields();

			if (!connected)
				MessageBox.Show("Failed communicating with device. Please check port settings and connections.","SDRComm",MessageBoxButtons.OK,MessageBoxIcon.Exclamation,MessageBoxDefaultButton.Button1);
		}

		private void OnLoad(object sender, System.EventArgs e)
		{
			// Mono takes a desktop menu bar out of the client size set before the window existed
			ClientSize = new Size(240, 268);

			// Before anything is fetched, these calls lay out the pages for whatever
			// sdrCore.Status holds at construction and put placeholders in every status field.
			ShowHideStatusControls();
			SetStatusToDisconnected();

			// Stored port, address and periodic-update settings are applied to sdrCore before
			// AppInit runs; a missing key leaves sdrCore's own defaults.
			RegistryKey appKey = Registry.CurrentUser.OpenSubKey(sdrCore.strRegKey);
			if (appKey != null)
			{
				sdrCore.PortName  = (string) appKey.GetValue(sdrCore.strPortKey,sdrCore.PortName);
				sdrCore.IPAddress = (string) appKey.GetValue(sdrCore.strIPAddressKey,sdrCore.IPAddress);
				// OnClosed stores the IP port as an int, which the registry returns as an int
				// here.
				sdrCore.IPPort    = (int)    appKey.GetValue(sdrCore.strIPPortKey,sdrCore.IPPort);
				// OnClosed writes 1 or 0, which Convert.ToBoolean turns back into true or false; a
				// missing value defaults to updating periodically.
				menuOptionsUpdatePeriodically.Checked = Convert.ToBoolean(appKey.GetValue(sdrCore.strPeriodicUpdateKey,true));
				appKey.Close();
			}

			// Pages are filled and hardware warnings shown only if AppInit succeeds; otherwise the
			// placeholders stay.
			if (sdrCore.AppInit())
			{
				tabControl1.SelectedIndex = 0;
				UpdateStatusFields();
				UpdateSetupFields();
				CheckWarnHardwareError();
			}

			// The tab handler is attached only after the initial SelectedIndex assignment, so that
			// assignment does not run OnTabChange.
			ehTabChange = new System.EventHandler(this.OnTabChange);
			tabControl1.SelectedIndexChanged += ehTabChange;

			// The thread and timer start last, after the first synchronous fetch, and both then
			// rely on connected and the periodic flags.
			threadBackgroundUpdate = new Thread(new ThreadStart(this.UpdateThread));
			threadBackgroundUpdate.Priority = ThreadPriority.BelowNormal;
			threadBackgroundUpdate.Start();

			timer1.Enabled = true;
		}

		// Closing validates every child under Mono, the setup fields of hidden tabs too; Windows
		// validates only the active control
		public override bool ValidateChildren()
		{
			return Validate();
		}

		/// <summary>
		/// With unsent edits, asks Yes/No/Cancel with Cancel as default. Yes sends, and a failed
		/// send cancels the close; No closes and discards the edits. Once closing goes ahead, it
		/// signals the background thread and polls every 100 ms until the thread clears the flag,
		/// which can take up to one 750 ms sleep plus any fetch in progress.
		/// </summary>
		private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (!setupInSync)
			{
				DialogResult result = MessageBox.Show("You have made changes to the setup that have not been sent to the SDR device. Do you want to send the setup before exiting?", "SDRComm",MessageBoxButtons.YesNoCancel,MessageBoxIcon.Question,MessageBoxDefaultButton.Button3);

				if (result == DialogResult.Yes)
				{
					if (!SendSetup())
					{
						MessageBox.Show("An error occurred sending the setup. Please check port settings and connections, and try again.","SDRComm",MessageBoxButtons.OK,MessageBoxIcon.Exclamation,MessageBoxDefaultButton.Button1);
						e.Cancel = true;
					}
				}
				else if (result == DialogResult.Cancel)
					e.Cancel = true;
			}

			if (e.Cancel)
				return;

			quitBackgroundUpdate = true;
			while (quitBackgroundUpdate)
				Thread.Sleep(100);
		}

		/// <summary>
		/// The timer stops before AppExit so no further Tick reaches sdrCore afterwards. The
		/// settings key is opened writable, created if missing, and receives the port name, IP
		/// address, IP port and the periodic-update choice.
		/// </summary>
		private void OnClosed(object sender, System.EventArgs e)
		{
			timer1.Enabled = false;
			sdrCore.AppExit();

			RegistryKey appKey = Registry.CurrentUser.OpenSubKey(sdrCore.strRegKey,true);
			if (appKey == null)
				appKey = Registry.CurrentUser.CreateSubKey(sdrCore.strRegKey);

			appKey.SetValue(sdrCore.strPortKey, sdrCore.PortName);
			appKey.SetValue(sdrCore.strIPAddressKey,sdrCore.IPAddress);
			appKey.SetValue(sdrCore.strIPPortKey,sdrCore.IPPort);
			appKey.SetValue(sdrCore.strPeriodicUpdateKey, (menuOptionsUpdatePeriodically.Checked? 1: 0));

			appKey.Close();
		}

		/// <summary>
		/// A failed exchange puts placeholders on the status, setup and data pages at once. A
		/// successful one only sets the flag; the fields are refilled later, when OnTabChange finds
		/// a placeholder or a refresh runs.
		/// </summary>
		private void UpdateConnectStatus(bool lastCommResult)
		{
			if (!lastCommResult)
			{
				connected = false;
				SetStatusToDisconnected();
				SetSetupToDisconnected();
				SetDataToDisconnected();
			}
			else
				connected = true;
		}

		/// <summary>
		/// Does nothing while disconnected. Refresh is enabled only on Main. Pages still showing
		/// placeholders are refetched: Main checks the station name text, Data checks for an empty
		/// list or the single "Disconnected." row, and the setup pages check the first status
		/// label. Data and Debug pause periodic updates, while the other pages resume them.
		/// </summary>
		private void OnTabChange(object sender, System.EventArgs e)
		{
			TabPage tab = tabControl1.TabPages[tabControl1.SelectedIndex];

			if (connected)
			{
				menuRefresh.Enabled = false;

				if (tab == tabMain)
				{
					menuRefresh.Enabled = true;

					if (textStationName.Text == "Disconnected.")
					{
						UpdateStatusFields();
						CheckWarnHardwareError();
					}
					inhibitPeriodicUpdate = false;
				}

				else if (tab == tabData)
				{
					inhibitPeriodicUpdate = true;

					if (	listViewData.Items.Count <= 0 ||
					(listViewData.Items.Count == 1 && listViewData.Items[0].Text == "Disconnected."))
					{
						cbViewData.SelectedIndex = 0;
						UpdateDataPage();
					}
				}
				else if (tab == tabDebug)
				{
					inhibitPeriodicUpdate = true;
					textAsserts.Text = sdrCore.GetAsserts();
				}
				else
				{
					if (labelSetupStatus1.Text.StartsWith("Disconnected"))
						UpdateSetupFields();

					inhibitPeriodicUpdate = false;
				}
			}
		}

		/// <summary>
		/// Runs every 500 ms on the UI thread. When the port is open but both DSR and CTS are low,
		/// the link counts as lost. Otherwise the fields are refilled from the Status and Setup
		/// that UpdateThread keeps fetching.
		/// </summary>
		private void OnTimer(object sender, System.EventArgs e)
		{
			if (sdrCore.Port.IsOpen)
			{
				if (!sdrCore.Port.DSRState && !sdrCore.Port.CTSState && connected)
					UpdateConnectStatus(false);

				if (connected && menuOptionsUpdatePeriodically.Checked && !inhibitPeriodicUpdate)
				{
					PopulateStatusFields();

					// Setup fields are rewritten only while the check mark shows, so unsent edits
					// (question mark) and the disconnected state (red X) are not overwritten.
					if (pbSetupStatus1.Image == rm.GetObject("pbCheckBox.Image"))
						PopulateSetupFields();
				}
			}
		}

		/// <summary>
		/// Shows a wait cursor during one status fetch. On failure the fields are left as they
		/// were, apart from whatever UpdateConnectStatus changed.
		/// </summary>
		private void UpdateStatusFields()
		{
			Cursor.Current = Cursors.WaitCursor;

			if (sdrCore.FetchStatus())
			{
				ShowHideStatusControls();
				PopulateStatusFields();

			}

			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Rebuilds the tab list and the Main page's visible controls for the device type in
		/// sdrCore.Status. Pages are appended in the order Discharge, DM, Data, Debug, so Data is
		/// removed and re-added whenever a page must come before it. Other device types lose
		/// Discharge and DM but keep Data.
		/// </summary>
		private void ShowHideStatusControls()
		{
			bool isStation = sdrCore.Status.DeviceType == EDeviceTypes.SDR;
			bool isDitch = sdrCore.Status.DeviceType == EDeviceTypes.DitchMaster;

			// Add or remove diagnostics tab
			tabControl1.SelectedIndexChanged -= ehTabChange;
			TabPage tabCurr = tabControl1.TabPages[tabControl1.SelectedIndex];
			showDiagnostics = (sdrCore.Status.StationName == "Production");
			// Mono fails moving the focus off a removed page that is the last one selected
			tabControl1.Focus();

			// The Debug page is always removed here and appended again at the end when
			// showDiagnostics is true, which keeps it last.
			if (tabControl1.TabPages.Contains(tabDebug))
				tabControl1.TabPages.RemoveAt(FindTab(ref tabDebug));


			// Add or remove discharge and data tabs

			if (isStation || isDitch)
			{
				if (!tabControl1.TabPages.Contains(tabDischarge))
				{
					if (tabControl1.TabPages.Contains(tabDitchMaster))
						tabControl1.TabPages.RemoveAt(FindTab(ref tabDitchMaster));

					if (tabControl1.TabPages.Contains(tabData))
						tabControl1.TabPages.RemoveAt(FindTab(ref tabData));

					tabControl1.TabPages.Add(tabDischarge);
					tabDischarge.Text = "Discharge";
					tabControl1.TabPages.Add(tabData);
					tabData.Text = "Data";
				}

				if (isDitch)
				{
					if (!tabControl1.TabPages.Contains(tabDitchMaster))
					{
						if (tabControl1.TabPages.Contains(tabData))
							tabControl1.TabPages.RemoveAt(FindTab(ref tabData));
						tabControl1.TabPages.Add(tabDitchMaster);
						tabDitchMaster.Text = "DM";
						tabControl1.TabPages.Add(tabData);
						tabData.Text = "Data";
					}
				}
				else if (tabControl1.TabPages.Contains(tabDitchMaster))
					tabControl1.TabPages.RemoveAt(FindTab(ref tabDitchMaster));

			}
			else 
			{
				if (tabControl1.TabPages.Contains(tabDischarge))
					tabControl1.TabPages.RemoveAt(FindTab(ref tabDischarge));
				
				if (tabControl1.TabPages.Contains(tabDitchMaster))
					tabControl1.TabPages.RemoveAt(FindTab(ref tabDitchMaster));
			}

			if (showDiagnostics)
			{
				tabControl1.TabPages.Add(tabDebug);
				tabDebug.Text = "Debug";
			}
			
			// Reselects the page that was current before the rebuild, if it still exists and the
			// selection moved.
			if (tabControl1.TabPages[tabControl1.SelectedIndex] != tabCurr && tabControl1.TabPages.Contains(tabCurr))
				tabControl1.SelectedIndex = FindTab(ref tabCurr);

			tabControl1.SelectedIndexChanged += ehTabChange;




			// The second stage row appears only when the secondary sensor is enabled on a station
			// or ditch device.
			if (sdrCore.Status.SecondarySensorEnable && ( isStation || isDitch ))
			{
				textStage2.Show();
				labelStage2.Show();
				btnSetStage2.Show();
			} 
			else 
			{
				textStage2.Hide();
				labelStage2.Hide();
				btnSetStage2.Hide();
			}


			if (isStation || isDitch)
			{
				pbDischargeEnabled.Show();
				textDischargeEqStatus.Show();
				labelVolume.Show();
				textVolume.Show();
			} 
			else 
			{
				pbDischargeEnabled.Hide();
				textDischargeEqStatus.Hide();
				labelStage2.Hide();
				textStage2.Hide();
				labelVolume.Hide();
				textVolume.Hide();
			}

			if (isDitch)
			{
				pbGateInfo.Show();
				textGateInfo.Show();
				labelGateInfo.Show();
			} 
			else 
			{
				pbGateInfo.Hide();
				textGateInfo.Hide();
				labelGateInfo.Hide();
			}
	
		}// end ShowHideStatusControls()

		/// <summary>
		/// Linear search by reference that returns the page's index, or -1 if it is absent; the
		/// callers check Contains first.
		/// </summary>
		private int FindTab(ref TabPage tab)
		{
			for (int i = 0; i < tabControl1.TabPages.Count; ++i)
				if (tabControl1.TabPages[i] == tab)
					return i;
			return -1;
		}


		/// <summary>
		/// Fills the Main page from sdrCore.Status. Stage values use the setup's right digits but
		/// the status's units; for example, 3 digits builds format "F03", so 32.95 shows as "32.950
		/// ft". For ditch devices, the stage labels are overwritten after the generic ones, so the
		/// order of the branches matters.
		/// </summary>
		private void PopulateStatusFields()
		{
			bool isStation = (sdrCore.Status.DeviceType == EDeviceTypes.SDR);
			bool isDitch = (sdrCore.Status.DeviceType == EDeviceTypes.DitchMaster);

			//Calibration status
			if (sdrCore.Status.StageNotSet)
			{
				if(isStation)
					textCalibrationStatus.Text = "Stage not set! Please calibrate!";
				else
					textCalibrationStatus.Text = "Please calibrate!";
				pbCalOk.Image = (Image)rm.GetObject("pbRedX.Image");
			}
			
			else if (sdrCore.Status.Overspeed)
			{
				textCalibrationStatus.Text = "Overspeed! Please calibrate!";
				pbCalOk.Image = (Image)rm.GetObject("pbRedX.Image");
			}
			
			else
			{
				textCalibrationStatus.Text = "Ok.";
				pbCalOk.Image = (Image)rm.GetObject("pbCheckBox.Image");
			}

			//Battery level
			if (sdrCore.Status.BatteryLife != 1)
			{
				pbBatteryOk.Image = (Image)rm.GetObject("pbRedX.Image");
				textBatteryStatus.Text = String.Format("Low: {0:f}V!",sdrCore.Status.BatteryVoltage);
			}
			else
			{
				pbBatteryOk.Image = (Image)rm.GetObject("pbCheckBox.Image");
				textBatteryStatus.Text = String.Format("Ok: {0:f}V.",sdrCore.Status.BatteryVoltage);
			}

			//Time
			if (sdrCore.Status.TimeNotSet)
			{
				pbTimeSet.Image = (Image)rm.GetObject("pbRedX.Image");
				textTimeStatus.Text = "Not set!";
			}
			else
			{
				textTimeStatus.Text = sdrCore.Status.Time.ToString("MM/dd/yy HH:mm:ss");
				pbTimeSet.Image = (Image)rm.GetObject("pbCheckBox.Image");
			}

			textStationName.Text = sdrCore.Status.StationName;

			bool isEnglish = (sdrCore.Status.Units == EStageUnits.Feet);
			textStage.Text = sdrCore.Status.Stage.ToString("F" + sdrCore.Setup.StageRightDigits.ToString("00")) + ((isEnglish) ? " ft" : " m");
			textStage2.Text = sdrCore.Status.SecondarySensorReading.ToString("F" + sdrCore.Setup.StageRightDigits.ToString("00")) + ((isEnglish) ? " ft" : " m");

			if (isStation || isDitch)
			{
				labelStage.Text = "Stage:";
				labelDischarge.Text = "Discharge:";

				// Discharge has three decimals and volume four; for example, 9 becomes "9.000 CFS"
				// in feet or "9.000 CMS" in meters.
				if (sdrCore.Status.DischargeCalcEnabled)
				{
					textDischargeEqStatus.Text = "Enabled.";
					textDischarge.Text = sdrCore.Status.Discharge.ToString("0.000") + ((isEnglish) ? " CFS" : " CMS");
					pbDischargeEnabled.Image = (Image)rm.GetObject("pbCheckBox.Image");
					textVolume.Text = sdrCore.Status.Volume.ToString("0.0000") + ((isEnglish) ? " AF" : " TCM");
					textVolume.Enabled = true;
				}
				else
				{
					textDischargeEqStatus.Text = "Disabled.";
					pbDischargeEnabled.Image = (Image)rm.GetObject("pbQuestionMark.Image");
					textDischarge.Text = "Disabled";
					textVolume.Text = "";
					textVolume.Enabled = false;
				}
			}
			else //water level
			{
				// For the remaining device type, the Discharge field holds the distance to water
				// and is shown in ft or m.
				labelStage.Text = "Level:";
				labelDischarge.Text = "Dist to Water:";
				textDischarge.Text = sdrCore.Status.Discharge.ToString("0.000") + ((isEnglish) ? " ft" : " m");
			}

			// -- Canal and Gate Info
			if ( isDitch )
			{
				labelStage.Text = "Canal level:";
				labelStage2.Text = "Ditch level:";

				// Gate Info
				if (sdrCore.Status.GateControlEnable)
				{
					textGateInfo.Text = "ON";
					pbGateInfo.Image = (Image)rm.GetObject("pbCheckBox.Image");
				}
				else 
				{
					textGateInfo.Text = "OFF";
					pbGateInfo.Image = (Image)rm.GetObject("pbQuestionMark.Image");
				}

				// The gate position is rounded to a whole percent and the target gets two
				// decimals; for example, ON, 42.6 and 1.25 give "ON/43%/1.25".
				textGateInfo.Text += "/" + sdrCore.Status.GatePosition.ToString("0.") + "%/";
				textGateInfo.Text += sdrCore.Status.Target.ToString("0.00");

			} // end of if isDitch
			else
				labelStage2.Text = "Stage2:";

		}// end PopulateStatusFields()

		/// <summary>
		/// The two checks are independent, so a device can raise both warnings in turn; any nonzero
		/// OperatingMode counts as a test mode.
		/// </summary>
		private void CheckWarnHardwareError()
		{
			if (sdrCore.Status.HardwareMalfunction)
				MessageBox.Show("The device reports that it has a hardware malfunction." +
				"Please contact customer service.","SDRComm",MessageBoxButtons.OK,MessageBoxIcon.Exclamation,MessageBoxDefaultButton.Button1);

			if (sdrCore.Status.OperatingMode != 0)
				MessageBox.Show("The device reports that it is in debug or production test mode. Please reset the device to factory defaults and reboot.","SDRComm",MessageBoxButtons.OK,MessageBoxIcon.Exclamation,MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// Runs off the UI thread and only fills sdrCore's Status and Setup, leaving the controls
		/// to OnTimer. It checks the stop flag once per 750 ms cycle and clears the flag on exit as
		/// the acknowledgement OnClosing waits for.
		/// </summary>
		private void UpdateThread()
		{
			while (!quitBackgroundUpdate)
			{
				if (connected && menuOptionsUpdatePeriodically.Checked && !inhibitPeriodicUpdate)
				{
					sdrCore.FetchStatus();
					sdrCore.UpdateSetupFromDevice();
				}

				Thread.Sleep(750);
			}

			quitBackgroundUpdate = false;
		}

		/// <summary>
		/// Puts placeholders in every status field and question marks in every status picture. The
		/// station name's "Disconnected." text is what OnTabChange later checks to decide whether
		/// to refetch.
		/// </summary>
		private void SetStatusToDisconnected()
		{
			textCalibrationStatus.Text = "Disconnected.";
			pbCalOk.Image = (Image)rm.GetObject("pbQuestionMark.Image");
			
			textBatteryStatus.Text = "Disconnected.";
			pbBatteryOk.Image = (Image)rm.GetObject("pbQuestionMark.Image");
			
			textDischargeEqStatus.Text = "Disconnected.";
			pbDischargeEnabled.Image = (Image)rm.GetObject("pbQuestionMark.Image");

			textTimeStatus.Text = "Disconnected.";
			pbTimeSet.Image = (Image)rm.GetObject("pbQuestionMark.Image");

			textGateInfo.Text = "Disconnected";
			pbGateInfo.Image = (Image)rm.GetObject("pbQuestionMark.Image");

			textStationName.Text = "Disconnected.";
			textStage.Text = "Disconnected.";
			textStage2.Text = "Disconnected.";
			textDischarge.Text = "Disconnected.";
			textVolume.Text = "Disconnected.";

		}

		/// <summary>
		/// Shared by both Set buttons: the sender picks sensor 1 or 2 and the matching reading.
		/// WaterMonitor devices always start from the Discharge value, the one shown as distance to
		/// water. Status is refreshed only after OK while connected.
		/// </summary>
		private void OnBtnSetStage(object sender, System.EventArgs e)
		{
			int stage = 1;
			double readingToSet = sdrCore.Status.Stage;

			if (sender.Equals(btnSetStage2))
			{
				stage = 2;
				readingToSet = sdrCore.Status.SecondarySensorReading;
			}
			
			if (sdrCore.Status.DeviceType == EDeviceTypes.WaterMonitor)
				readingToSet = sdrCore.Status.Discharge;

			SetStageDlg setStageDlg = new SetStageDlg(sdrCore,readingToSet,stage);
			DialogResult result = setStageDlg.ShowDialog();
			setStageDlg.Dispose();

			if (result == DialogResult.OK && connected)
				UpdateStatusFields();
		}

		/// <summary>
		/// Fetches the setup with a wait cursor and fills the setup controls only if the fetch
		/// succeeded.
		/// </summary>
		private void UpdateSetupFields()
		{
			Cursor.Current = Cursors.WaitCursor;

			if (sdrCore.UpdateSetupFromDevice())
				PopulateSetupFields();

			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Copies sdrCore.Setup into the three setup pages and the More dialogs, with change
		/// detection muted. It then sets all three sync indicators, either to in-sync or to "Newer
		/// setup" when the device's setup version is above Setup.defaultEEPROMVersion. In both
		/// cases setupInSync ends up true.
		/// </summary>
		private void PopulateSetupFields()
		{
			inhibitChangeDetect = true;

			// The device choices depend on the setup version: SDR always, WaterMonitor from
			// version 16, and DitchMaster from version 32 when the status reports the analog
			// option.
			deviceSelectDlg.cbDevice.Items.Clear();
			deviceSelectDlg.cbDevice.Items.Add(EDeviceTypes.SDR.ToString());

			if (sdrCore.Setup.Version >= 16)
			{
				menuToolsChangeDeviceType.Enabled = true;
				deviceSelectDlg.cbDevice.Items.Add(EDeviceTypes.WaterMonitor.ToString());

				if (sdrCore.Setup.Version >= 32 && sdrCore.Status.AnalogOption)
					deviceSelectDlg.cbDevice.Items.Add(EDeviceTypes.DitchMaster.ToString());
			}
			else
				menuToolsChangeDeviceType.Enabled = false;

			bool isDitch = (sdrCore.Setup.DeviceType == EDeviceTypes.DitchMaster);
			bool isWaterMonitor = (sdrCore.Setup.DeviceType == EDeviceTypes.WaterMonitor);

			//device specific control stuff
			if(isDitch)
			{
				labelUnits.Hide();
				cbUnits.Hide();
				moreDitchMasterDlg.btnModifyGateControl.Enabled = true;
				moreDitchMasterDlg.btnMoveGate.Enabled = true;
				// Resetting delivered volume needs setup version 35 or later.
				moreDitchMasterDlg.btnResetVolumeDelivered.Enabled = 
					(sdrCore.Setup.Version >= 35);
				// The chained assignment sets the fixed-area check box to false and then disables
				// gate width.
				textGateWidth.Enabled = moreDischargeDlg.checkGateAreaFixed.Checked = false;
			}
			else
			{
				labelUnits.Show();
				cbUnits.Show();
			}

			if (isWaterMonitor)
			{
				labelWDID.Hide();
				textWDID.Hide();
				moreSetupDlg.labelMeasuringPoint.Show();
				moreSetupDlg.textMeasuringPoint.Show();
				moreSetupDlg.labelReferencePoint.Show();
				moreSetupDlg.textReferencePoint.Show();
				moreSetupDlg.checkEnableSensor2.Hide();
				moreSetupDlg.btnConfigSensor2.Hide();
			}
			else
			{
				labelWDID.Show();
				textWDID.Show();
				moreSetupDlg.labelMeasuringPoint.Hide();
				moreSetupDlg.textMeasuringPoint.Hide();
				moreSetupDlg.labelReferencePoint.Hide();
				moreSetupDlg.textReferencePoint.Hide();

				// Below setup version 32 the second sensor controls stay hidden.
				if (sdrCore.Setup.Version < 32)
				{
					moreSetupDlg.checkEnableSensor2.Hide();
					moreSetupDlg.btnConfigSensor2.Hide();
				}
				else
				{
					moreSetupDlg.checkEnableSensor2.Show();
					moreSetupDlg.btnConfigSensor2.Show();
					moreSetupDlg.btnConfigSensor2.Enabled = sdrCore.Setup.SecondarySensorEnable;
				}
			}


			// Setting a stage needs a configured sensor type; the second button also needs the
			// secondary sensor enabled.
			btnSetStage.Enabled = !(sdrCore.Setup.SensorType == ESensorTypes.Unset);
			btnSetStage2.Enabled = sdrCore.Setup.SecondarySensorEnable && !(sdrCore.Setup.SensorType2 == ESensorTypes.Unset);

			if (isDitch || isWaterMonitor)
			{
				labelStageRightDigits.Text = "Level right digits:";
				labelUnits.Text = "Level units:";
			}
			else
			{
				labelStageRightDigits.Text = "Stage right digits:";
				labelUnits.Text = "Stage units:";
			}

			textStationName2.Text = sdrCore.Setup.StationName;
			// The interval enum is used directly as the combo index, so the items must follow
			// EStageIntervals' order; the Text is then set to match the selected item.
			cbInterval.SelectedIndex = (int) sdrCore.Setup.Interval;
			cbInterval.Text = cbInterval.Items[cbInterval.SelectedIndex].ToString();
			checkLogDailyValues.Checked = sdrCore.Setup.LogDailyValues;
			moreSetupDlg.checkEnableSensor2.Checked = sdrCore.Setup.SecondarySensorEnable;
			textWDID.Text = sdrCore.Setup.WDID;
			cbBatteryType.Text = sdrCore.Setup.BatteryType.ToString();
			textStageRightDigits.Text = sdrCore.Setup.StageRightDigits.ToString();
			cbUnits.Text = sdrCore.Setup.StageUnits.ToString();

			moreSetupDlg.textMeasuringPoint.Text = sdrCore.Setup.MeasuringPoint.ToString();
			moreSetupDlg.textReferencePoint.Text = sdrCore.Setup.ReferencePoint.ToString();

			textParshallWidth.Text = sdrCore.Setup.ParshallFlumeWidth.ToString();
			textWeirCoefficient.Text = sdrCore.Setup.WeirCoefficient.ToString();
			textCoefficientA.Text = sdrCore.Setup.DischargeCoefficientA.ToString();
			textCoefficientB.Text = sdrCore.Setup.DischargeCoefficientB.ToString();
			textCoefficientC.Text = sdrCore.Setup.DischargeCoefficientC.ToString();
			textGaugeHeightShift.Text = sdrCore.Setup.GaugeHeightShift.ToString();

			//new stuff
			moreDischargeDlg.checkGateAreaFixed.Checked = sdrCore.Setup.FixedGateArea;
			moreDischargeDlg.textGateArea.Text = sdrCore.Setup.GateArea.ToString();
			moreDischargeDlg.cbTableType.SelectedIndex = (int) sdrCore.Setup.RatingTableType;

			// The equation list must be rebuilt for the setup version before the index below is
			// applied, since versions below 32 have fewer entries.
			ConfigureDischargeControls();

			// reset index after configuration
			if (sdrCore.Setup.DischargeCalcEnabled)
				cbDischargeEquation.SelectedIndex = (int) sdrCore.Setup.DischargeEquation;
			else
				cbDischargeEquation.SelectedIndex = cbDischargeEquation.Items.Count - 1;

			// Re-enables the discharge fields for the index just chosen.
			OnDischargeEquationSelectionChange();

			// Index 0 is "Level", so TargetWaterLevel true selects it; false selects "Discharge".
			cbTarget.SelectedIndex = (sdrCore.Setup.TargetWaterLevel ? 0 : 1);
			textDitchLevel.Text = sdrCore.Setup.MinDitchLevel.ToString();
			textStartupGateHeight.Text = sdrCore.Setup.StartupGateHeight.ToString();
			textKFactor.Text = sdrCore.Setup.KFactor.ToString();
			textDeadband.Text = sdrCore.Setup.Deadband.ToString();
			textControlInterval.Text = sdrCore.Setup.GateControlInterval.ToString();
			textGateWidth.Text = sdrCore.Setup.GateWidth.ToString();
			moreDitchMasterDlg.textMaxGateHeight.Text = sdrCore.Setup.MaxGateHeight.ToString();
			moreDitchMasterDlg.cbGateFailureAction.SelectedIndex = (int) sdrCore.Setup.GateControlFailureAction;

			UpdateGateControlDescription();
			// end new stuff
			
			//sensor dialogs
			moreSetupDlg.sensor1Dlg.SetContent();
			moreSetupDlg.sensor2Dlg.SetContent();

			//setup in sync
			if (sdrCore.Setup.Version <= Setup.defaultEEPROMVersion)
			{
				pbSetupStatus1.Image = (Image)rm.GetObject("pbCheckBox.Image");
				labelSetupStatus1.Text = "Setup is in-sync with device.";
				pbSetupStatus2.Image = (Image)rm.GetObject("pbCheckBox.Image");
				labelSetupStatus2.Text = "Setup is in-sync with device.";
				pbSetupStatus3.Image = (Image)rm.GetObject("pbCheckBox.Image");
				labelSetupStatus3.Text = "Setup is in-sync with device.";

				// The three send buttons are always enabled or disabled together, so the first one
				// stands for all three.
				if (!btnSendSetup1.Enabled)
				{
					btnSendSetup1.Enabled = true;
					btnSendSetup2.Enabled = true;
					btnSendSetup3.Enabled = true;
				}
			}
				//setup too new
			else
			{
				pbSetupStatus1.Image = (Image)rm.GetObject("pbQuestionMark.Image");
				labelSetupStatus1.Text = "Newer setup! Use front panel only!";
				btnSendSetup1.Enabled = false;
				pbSetupStatus2.Image = (Image)rm.GetObject("pbQuestionMark.Image");
				labelSetupStatus2.Text = "Newer setup! Use front panel only!";
				btnSendSetup2.Enabled = false;
				pbSetupStatus3.Image = (Image)rm.GetObject("pbQuestionMark.Image");
				labelSetupStatus3.Text = "Newer setup! Use front panel only!";
				btnSendSetup3.Enabled = false;
			}

			setupInSync = true;
			inhibitChangeDetect = false;

		}// end PopulateSetupFields()


		/// <summary>
		/// Updates the combo box depending on device version
		/// </summary>
		private void ConfigureDischargeControls()
		{
			// Remembers the current selection so it can be reselected after the list is cleared
			// and refilled.
			object selItem = cbDischargeEquation.SelectedItem;

			cbDischargeEquation.Items.Clear();
			cbDischargeEquation.Items.Add(EDischargeEquations.ParshallFlume);
			cbDischargeEquation.Items.Add(EDischargeEquations.Weir);
			cbDischargeEquation.Items.Add(EDischargeEquations.Generic);

			// From setup version 32, Dual and RatingTable sit between Generic and Disabled, along
			// with coefficient C and the gate area controls; rating table controls need a version
			// above 32. Disabled is always added last, so OnChange and SendSetup treat the last
			// index as disabled.
			if (sdrCore.Setup.Version >= 32)
			{
				cbDischargeEquation.Items.Add(EDischargeEquations.Dual);
				cbDischargeEquation.Items.Add(EDischargeEquations.RatingTable);
				
				textCoefficientC.Show();
				labelCoefficientC.Show();
				moreDischargeDlg.textGateArea.Show();
				moreDischargeDlg.labelGateArea.Show();
				moreDischargeDlg.checkGateAreaFixed.Show();

				if (sdrCore.Setup.Version > 32)
				{
					moreDischargeDlg.labelRatingTableType.Show();
					moreDischargeDlg.cbTableType.Show();
					moreDischargeDlg.btnSendTable.Show();
					moreDischargeDlg.btnGetTable.Show();
				}
			}
			else
			{
				textCoefficientC.Hide();
				labelCoefficientC.Hide();
				moreDischargeDlg.textGateArea.Hide();
				moreDischargeDlg.labelGateArea.Hide();
				moreDischargeDlg.checkGateAreaFixed.Hide();
				moreDischargeDlg.labelRatingTableType.Hide();
				moreDischargeDlg.cbTableType.Hide();
				moreDischargeDlg.btnSendTable.Hide();
				moreDischargeDlg.btnGetTable.Hide();
			}


			// Always add
			cbDischargeEquation.Items.Add(EDischargeEquations.Disabled);

			// Select Disabled first, then restore the previous selection
			cbDischargeEquation.SelectedItem = EDischargeEquations.Disabled;
			// Reselects the remembered item once the list is rebuilt.
			cbDischargeEquation.SelectedItem = selItem;

			OnDischargeEquationSelectionChange();

		} // end ConfigureDischargeControls()

		/// <summary>
		///  update device specific fields
		/// </summary>
		private void OnDischargeEquationSelectionChange()
		{
			// Enables only the fields used by the equation at the selected index. Indexes follow
			// the list ConfigureDischargeControls builds: 0 Parshall, 1 Weir, 2 Generic, 3 Dual, 4
			// RatingTable. Gauge height shift is enabled for every enabled equation, and the
			// default case covers no selection and Disabled at the end of the list.
			switch (cbDischargeEquation.SelectedIndex)
			{
				case 0:	//parshall
					textParshallWidth.Enabled = true;
					textWeirCoefficient.Enabled = false;
					textCoefficientA.Enabled = false;
					textCoefficientB.Enabled = false;
					textCoefficientC.Enabled = false;
					textGaugeHeightShift.Enabled = true;
					moreDischargeDlg.checkGateAreaFixed.Enabled = false;
					moreDischargeDlg.textGateArea.Enabled = false;
					moreDischargeDlg.cbTableType.Enabled = false;		//still off
					moreDischargeDlg.btnSendTable.Enabled = false;
					moreDischargeDlg.btnGetTable.Enabled = false;

					break;

				case 1:	//weir
					textParshallWidth.Enabled = false;
					textWeirCoefficient.Enabled = true;
					textCoefficientA.Enabled = false;
					textCoefficientB.Enabled = false;
					textCoefficientC.Enabled = false;
					textGaugeHeightShift.Enabled = true;
					moreDischargeDlg.checkGateAreaFixed.Enabled = false;
					moreDischargeDlg.textGateArea.Enabled = false;
					moreDischargeDlg.cbTableType.Enabled = false;		//still off
					moreDischargeDlg.btnSendTable.Enabled = false;
					moreDischargeDlg.btnGetTable.Enabled = false;
					break;

				case 2:	//generic
					textParshallWidth.Enabled = false;
					textWeirCoefficient.Enabled = false;
					textCoefficientA.Enabled = true;
					textCoefficientB.Enabled = true;
					textCoefficientC.Enabled = false;
					textGaugeHeightShift.Enabled = true;
					moreDischargeDlg.checkGateAreaFixed.Enabled = false;
					moreDischargeDlg.textGateArea.Enabled = false;
					moreDischargeDlg.cbTableType.Enabled = false;		//still off
					moreDischargeDlg.btnSendTable.Enabled = false;
					moreDischargeDlg.btnGetTable.Enabled = false;
					break;

				case 3:	//gate rating
					textParshallWidth.Enabled = false;
					textWeirCoefficient.Enabled = false;
					textCoefficientA.Enabled = false;
					textCoefficientB.Enabled = false;
					textCoefficientC.Enabled = true;
					textGaugeHeightShift.Enabled = true;
					// For DitchMaster, gate area can be edited only while the fixed-area box is
					// checked; SDR always allows editing the area, and other types leave the area
					// control as it is.
					if (sdrCore.Setup.DeviceType == EDeviceTypes.DitchMaster)
					{
						moreDischargeDlg.checkGateAreaFixed.Enabled = true;
						moreDischargeDlg.textGateArea.Enabled = moreDischargeDlg.checkGateAreaFixed.Checked;
					}
					else
						moreDischargeDlg.checkGateAreaFixed.Enabled = false;

					if (sdrCore.Setup.DeviceType == EDeviceTypes.SDR)
						moreDischargeDlg.textGateArea.Enabled = true;

					moreDischargeDlg.cbTableType.Enabled = false;		//still off
					moreDischargeDlg.btnSendTable.Enabled = false;
					moreDischargeDlg.btnGetTable.Enabled = false;
					break;

				case 4:	//table
					textParshallWidth.Enabled = false;
					textWeirCoefficient.Enabled = false;
					textCoefficientA.Enabled = false;
					textCoefficientB.Enabled = false;
					textCoefficientC.Enabled = false;
					textGaugeHeightShift.Enabled = true;
					moreDischargeDlg.checkGateAreaFixed.Enabled = false;
					moreDischargeDlg.textGateArea.Enabled = false;
					moreDischargeDlg.cbTableType.Enabled = true;		//turn back on
					moreDischargeDlg.btnSendTable.Enabled = true;
					moreDischargeDlg.btnGetTable.Enabled = true;
					break;
				
				//disabled, user set invalid selection somehow
				default:
					textParshallWidth.Enabled = false;
					textWeirCoefficient.Enabled = false;
					textCoefficientA.Enabled = false;
					textCoefficientB.Enabled = false;
					textCoefficientC.Enabled = false;
					textGaugeHeightShift.Enabled = false;
					moreDischargeDlg.checkGateAreaFixed.Enabled = false;
					moreDischargeDlg.textGateArea.Enabled = false;
					moreDischargeDlg.cbTableType.Enabled = false;
					moreDischargeDlg.btnSendTable.Enabled = false;
					moreDischargeDlg.btnGetTable.Enabled = false;
					break;
			}

		} // end OnDischargeEquationSelectionChange()

		/// <summary>
		/// Builds the gate control text shown in the DM More dialog from sdrCore.Status. When
		/// control is on, a second line shows actual versus target at the status's right digits:
		/// for example, an auto-off at 6:05 with 2 digits gives "Control ON till 06:05" and then
		/// "Level 1.20 / 1.25".
		/// </summary>
		private void UpdateGateControlDescription()
		{
			if (sdrCore.Status.GateControlEnable)
			{
				if (sdrCore.Status.AutoOffEnable)
				{
					TimeSpan time = sdrCore.Status.AutoOffTime;
					moreDitchMasterDlg.textGateControl2.Text = String.Format("Control ON till {0}:{1}", time.Hours.ToString("00"), time.Minutes.ToString("00"));
				}
				else
					moreDitchMasterDlg.textGateControl2.Text = "Gate Control ON";
				
				string s="F" + sdrCore.Status.RightDigits.ToString("00");

				if (sdrCore.Status.TargetLevel)
					moreDitchMasterDlg.textGateControl2.Text += String.Format("\r\nLevel {0} / {1}", sdrCore.Status.Stage.ToString(s),sdrCore.Status.Target.ToString(s));
				else
					moreDitchMasterDlg.textGateControl2.Text += String.Format("\r\nDischarge {0} / {1}", sdrCore.Status.Discharge.ToString(s),sdrCore.Status.Target.ToString(s));
			}
			else if (sdrCore.Status.AutoStartEnable)
			{
				// When control is off but an auto-start is set, the scheduled time is shown as
				// two-digit hours and minutes.
				TimeSpan autoStart = sdrCore.Status.AutoStartTime;
				moreDitchMasterDlg.textGateControl2.Text = String.Format("Scheduled for {0}:{1}", autoStart.Hours.ToString("00"), autoStart.Minutes.ToString("00"));
			}
			else
				moreDitchMasterDlg.textGateControl2.Text = "Gate Control OFF";
		}

		/// <summary>
		/// Marks all three setup pages with a red X and disables sending and gate actions, with
		/// change detection muted. The "Disconnected" label prefix is what OnTabChange checks
		/// before reloading setup.
		/// </summary>
		private void SetSetupToDisconnected()
		{
			inhibitChangeDetect = true;
			pbSetupStatus1.Image = (Image)rm.GetObject("pbRedX.Image");
			labelSetupStatus1.Text = "Disconnected! Connect and press \"Get Setup\".";
			pbSetupStatus2.Image = (Image)rm.GetObject("pbRedX.Image");
			labelSetupStatus2.Text = "Disconnected! Connect and press \"Get Setup\".";
			pbSetupStatus3.Image = (Image)rm.GetObject("pbRedX.Image");
			labelSetupStatus3.Text = "Disconnected! Connect and press \"Get Setup\".";
			moreDitchMasterDlg.textGateControl2.Text = "Disconnected!";
			btnSendSetup1.Enabled = false;
			btnSendSetup2.Enabled = false;
			btnSendSetup3.Enabled = false;
			moreDitchMasterDlg.btnModifyGateControl.Enabled = false;
			moreDitchMasterDlg.btnMoveGate.Enabled = false;
			inhibitChangeDetect = false;
		}

		/// <summary>
		/// Handler for every editable setup control; the More buttons also call it after their
		/// dialogs close. Debug page visibility follows the station name text even while
		/// disconnected.
		/// </summary>
		internal void OnChange(object sender, System.EventArgs e)
		{
			if (inhibitChangeDetect)
				return;

			if (sender.Equals(textStationName2))
			{
				if (textStationName2.Text == "Production")
				{
					if (!tabControl1.TabPages.Contains(tabDebug))
						tabControl1.TabPages.Add(tabDebug);
				}
				else if (tabControl1.TabPages.Contains(tabDebug))
				{
					for (int i=0; i<tabControl1.TabPages.Count; ++i)
					{
						if (tabControl1.TabPages[i] == tabDebug)
						{
							tabControl1.TabPages.RemoveAt(i);
							break;
						}
					}
				}
			}//end if sender == textStationName2


			// Without a connection there is no device setup to compare against, so the pages just
			// show the disconnected state.
			if (!connected)
			{
				SetSetupToDisconnected();
				return;
			}

			bool setupChanged = false;
			// True unless the last item, Disabled, is selected.
			bool enableDischargeEq = (cbDischargeEquation.SelectedIndex<cbDischargeEquation.Items.Count-1);

			// The More dialogs are asked first; the long comparison below runs only when none of
			// them reports a change.
			if (moreSetupDlg.Changed())
				setupChanged = true;
			else if (moreDischargeDlg.Changed())
				setupChanged = true;
			else if (moreDitchMasterDlg.Changed())
				setupChanged = true;
			else
			{
				try
				{
					// Any control that differs from sdrCore.Setup counts as a change. Numbers are
					// parsed from the text boxes, so text that does not parse throws and is caught
					// below as a change.
					if (textStationName2.Text != sdrCore.Setup.StationName
						|| cbInterval.SelectedIndex != (int) sdrCore.Setup.Interval
						|| checkLogDailyValues.Checked != sdrCore.Setup.LogDailyValues
						|| textWDID.Text != sdrCore.Setup.WDID
						|| cbBatteryType.SelectedIndex != (int) sdrCore.Setup.BatteryType
						|| Convert.ToInt32(textStageRightDigits.Text) != sdrCore.Setup.StageRightDigits
						|| cbUnits.SelectedIndex != (int) sdrCore.Setup.StageUnits
						|| enableDischargeEq != sdrCore.Setup.DischargeCalcEnabled
						|| (enableDischargeEq
						&& (EDischargeEquations) cbDischargeEquation.SelectedItem != sdrCore.Setup.DischargeEquation)
						|| Convert.ToInt32(textParshallWidth.Text) != sdrCore.Setup.ParshallFlumeWidth
						|| Convert.ToSingle(textWeirCoefficient.Text) != sdrCore.Setup.WeirCoefficient
						|| Convert.ToSingle(textCoefficientA.Text) != sdrCore.Setup.DischargeCoefficientA
						|| Convert.ToSingle(textCoefficientB.Text) != sdrCore.Setup.DischargeCoefficientB
						|| Convert.ToSingle(textCoefficientC.Text) != sdrCore.Setup.DischargeCoefficientC
						|| Convert.ToSingle(textGaugeHeightShift.Text) != sdrCore.Setup.GaugeHeightShift
						|| cbTarget.SelectedIndex != (sdrCore.Setup.TargetWaterLevel ? 0 : 1) || Convert.ToSingle(textDitchLevel.Text) != sdrCore.Setup.MinDitchLevel
						|| Convert.ToInt32(textStartupGateHeight.Text) != sdrCore.Setup.StartupGateHeight || Convert.ToSingle(textKFactor.Text) != sdrCore.Setup.KFactor
						|| Convert.ToSingle(textDeadband.Text) != sdrCore.Setup.Deadband || Convert.ToInt32(textControlInterval.Text) != sdrCore.Setup.GateControlInterval
						|| Convert.ToSingle(textGateWidth.Text) != sdrCore.Setup.GateWidth)
						setupChanged = true;
				}
				catch
				{
					setupChanged = true;
				}
			}

			// Each branch runs only when the indicator must actually switch; the image check
			// compares by reference against the cached image.
			if (setupChanged && !(pbSetupStatus1.Image == rm.GetObject("pbQuestionMark.Image")))
			{
				pbSetupStatus1.Image = (Image)rm.GetObject("pbQuestionMark.Image");
				labelSetupStatus1.Text = "Setup changed. Press \"Send Setup\" to re-sync.";
				pbSetupStatus2.Image = (Image)rm.GetObject("pbQuestionMark.Image");
				labelSetupStatus2.Text = "Setup changed. Press \"Send Setup\" to re-sync.";
				pbSetupStatus3.Image = (Image)rm.GetObject("pbQuestionMark.Image");
				labelSetupStatus3.Text = "Setup changed. Press \"Send Setup\" to re-sync.";
				setupInSync = false;
			}
			else if (!setupChanged && !(pbSetupStatus1.Image == rm.GetObject("pbCheckBox.Image")))
			{
				pbSetupStatus1.Image = (Image)rm.GetObject("pbCheckBox.Image");
				labelSetupStatus1.Text = "Setup is in-sync with device.";
				pbSetupStatus2.Image = (Image)rm.GetObject("pbCheckBox.Image");
				labelSetupStatus2.Text = "Setup is in-sync with device.";
				pbSetupStatus3.Image = (Image)rm.GetObject("pbCheckBox.Image");
				labelSetupStatus3.Text = "Setup is in-sync with device.";
				setupInSync = true;
			}
			
			if (sender.Equals(cbDischargeEquation))
				OnDischargeEquationSelectionChange();

			// Gate width can be edited only while the gate area is not fixed.
			textGateWidth.Enabled = !moreDischargeDlg.checkGateAreaFixed.Checked;

		}//end OnChange

		/// <summary>
		/// After a successful send it re-reads the status. If the device then reports its stage
		/// unset, it offers calibration: sensor 1 first, then sensor 2 only when the first dialog
		/// returned OK and the secondary sensor is enabled. Finally it reloads the setup from the
		/// device.
		/// </summary>
		private void OnSendSetup(object sender, System.EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;

			if (SendSetup())
			{
				UpdateStatusFields();

				if (sdrCore.Status.StageNotSet)
				{
					DialogResult result = MessageBox.Show("The device needs to be calibrated. Would you like to calibrate now?",
						"SDRComm", MessageBoxButtons.YesNo,MessageBoxIcon.Exclamation,MessageBoxDefaultButton.Button1);


					if (result == DialogResult.Yes)
					{
						double readingToSet = sdrCore.Status.Stage;
						if (sdrCore.Status.DeviceType == EDeviceTypes.WaterMonitor)
							readingToSet = sdrCore.Status.Discharge;

						SetStageDlg setStageDlg = new SetStageDlg(sdrCore,readingToSet,1);
						result = setStageDlg.ShowDialog();
						setStageDlg.Dispose();

						if (result == DialogResult.OK && sdrCore.Status.SecondarySensorEnable)
						{
							readingToSet = sdrCore.Status.SecondarySensorReading;
							setStageDlg = new SetStageDlg(sdrCore,readingToSet,2);
							setStageDlg.ShowDialog();
							setStageDlg.Dispose();
						}

						UpdateStatusFields();
					}

				}

				UpdateSetupFields();
			}

			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Starts from a copy of sdrCore.Setup so fields without a control keep the device's
		/// values, then overwrites the rest from the pages and dialogs. Any failed conversion shows
		/// one message and returns false before anything is sent. On success it marks all three
		/// pages in sync; it does not update sdrCore.Setup itself, which OnSendSetup does by
		/// reloading.
		/// </summary>
		private bool SendSetup()
		{
			Garvevex.SDRComm.Setup setup = new Setup();

			try
			{
				sdrCore.Setup.CopyTo(setup);
				setup.Version = sdrCore.Setup.Version;
				setup.DeviceType = sdrCore.Setup.DeviceType;
				setup.StationName = textStationName2.Text;
				setup.Interval = (EStageIntervals) cbInterval.SelectedIndex;
				setup.LogDailyValues = checkLogDailyValues.Checked;
				setup.SecondarySensorEnable = moreSetupDlg.checkEnableSensor2.Checked;
				setup.WDID = textWDID.Text;
				setup.BatteryType = (EBatteryTypes) cbBatteryType.SelectedIndex;
				setup.StageRightDigits = Convert.ToInt32(textStageRightDigits.Text);
				setup.StageUnits = (EStageUnits) cbUnits.SelectedIndex;
				setup.MeasuringPoint = Convert.ToSingle(moreSetupDlg.textMeasuringPoint.Text);
				setup.ReferencePoint = Convert.ToSingle(moreSetupDlg.textReferencePoint.Text);

				//if discharge equation is not disabled then enable it along
				//with the selected equation
				//otherwise, just disable it leave the selected equation as it is
				if (cbDischargeEquation.SelectedIndex < cbDischargeEquation.Items.Count-1)
				{
					setup.DischargeCalcEnabled = true;
					setup.DischargeEquation = (EDischargeEquations)
						cbDischargeEquation.SelectedIndex;
				}
				else //leave the old value in place
				{
					setup.DischargeCalcEnabled = false;
					setup.DischargeEquation = sdrCore.Setup.DischargeEquation;
				}

				setup.ParshallFlumeWidth = Convert.ToInt32(textParshallWidth.Text);
				setup.WeirCoefficient = Convert.ToSingle(textWeirCoefficient.Text);
				setup.DischargeCoefficientA = Convert.ToSingle(textCoefficientA.Text);
				setup.DischargeCoefficientB = Convert.ToSingle(textCoefficientB.Text);
				setup.DischargeCoefficientC = Convert.ToSingle(textCoefficientC.Text);
				setup.GaugeHeightShift = Convert.ToSingle(textGaugeHeightShift.Text);

				//new stuff
				setup.FixedGateArea = moreDischargeDlg.checkGateAreaFixed.Checked;
				setup.GateArea = Convert.ToSingle(moreDischargeDlg.textGateArea.Text);
				setup.RatingTableType = (ERatingTableTypes)
					moreDischargeDlg.cbTableType.SelectedIndex;

				setup.TargetWaterLevel = (cbTarget.SelectedIndex == 0);
				setup.MinDitchLevel = Convert.ToSingle(textDitchLevel.Text);
				// An explicit cast that, in C#'s default unchecked context, keeps the low 8 bits,
				// so 300 would become 44. ValidateStartupHeight limits the field to 0–100.
				setup.StartupGateHeight = (Byte) Convert.ToInt32(textStartupGateHeight.Text);
				setup.KFactor = Convert.ToSingle(textKFactor.Text);
				setup.Deadband = Convert.ToSingle(textDeadband.Text);
				setup.GateControlInterval = Convert.ToInt32(textControlInterval.Text);
				setup.GateWidth = Convert.ToSingle(textGateWidth.Text);
				setup.MaxGateHeight = Convert.ToSingle(moreDitchMasterDlg.textMaxGateHeight.Text);
				setup.GateControlFailureAction = (EGateControlFailureActions)
					moreDitchMasterDlg.cbGateFailureAction.SelectedIndex;
				//end of new stuff

				//sensor params
				setup.SensorType = moreSetupDlg.sensor1Dlg.currentType;
				setup.SensorAveragingTime = Convert.ToInt32(moreSetupDlg.sensor1Dlg.textAveragingTime.Text);
				setup.RotationDirection = (ERotationDirections) moreSetupDlg.sensor1Dlg.cbRotation.SelectedIndex;
				setup.WheelSize = (EWheelSizes) moreSetupDlg.sensor1Dlg.cbWheelSize.SelectedIndex;
				setup.AnalogWarmup = Convert.ToInt32(moreSetupDlg.sensor1Dlg.textWarmup.Text);
				setup.Slope = Convert.ToSingle(moreSetupDlg.sensor1Dlg.textSlope.Text);
				setup.Offset = Convert.ToSingle(moreSetupDlg.sensor1Dlg.textOffset.Text);
				// Convert.ToChar on a string needs exactly one character; an empty or longer
				// address throws and ends in the conversion message.
				setup.SDISensorAddress = Convert.ToChar(moreSetupDlg.sensor1Dlg.textSDIAddress.Text);
				setup.SDISensorCommand = moreSetupDlg.sensor1Dlg.textSDICommand.Text;
				setup.SDISensorParam = (Byte) Convert.ToInt32(moreSetupDlg.sensor1Dlg.textSDIParam.Text);

				setup.SensorType2 = moreSetupDlg.sensor2Dlg.currentType;
				setup.SensorAveragingTime2 = Convert.ToInt32(moreSetupDlg.sensor2Dlg.textAveragingTime.Text);
				setup.RotationDirection2 = (ERotationDirections) moreSetupDlg.sensor2Dlg.cbRotation.SelectedIndex;
				setup.WheelSize2 = (EWheelSizes) moreSetupDlg.sensor2Dlg.cbWheelSize.SelectedIndex;
				setup.AnalogWarmup2 = Convert.ToInt32(moreSetupDlg.sensor2Dlg.textWarmup.Text);
				setup.Slope2 = Convert.ToSingle(moreSetupDlg.sensor2Dlg.textSlope.Text);
				setup.Offset2 = Convert.ToSingle(moreSetupDlg.sensor2Dlg.textOffset.Text);
				setup.SDISensorAddress2 = Convert.ToChar(moreSetupDlg.sensor2Dlg.textSDIAddress.Text);
				setup.SDISensorCommand2 = moreSetupDlg.sensor2Dlg.textSDICommand.Text;
				setup.SDISensorParam2 = (Byte) Convert.ToInt32(moreSetupDlg.sensor2Dlg.textSDIParam.Text);
			}
			catch
			{
				MessageBox.Show("An error occurred converting one of the settings. Please correct the problem and try again.","SDRComm",MessageBoxButtons.OK,MessageBoxIcon.Exclamation,MessageBoxDefaultButton.Button1);
				return false;
			}

			if (sdrCore.SendSetup(setup))
			{
				pbSetupStatus1.Image = (Image)rm.GetObject("pbCheckBox.Image");
				labelSetupStatus1.Text = "Setup is in-sync with device.";
				pbSetupStatus2.Image = (Image)rm.GetObject("pbCheckBox.Image");
				labelSetupStatus2.Text = "Setup is in-sync with device.";
				pbSetupStatus3.Image = (Image)rm.GetObject("pbCheckBox.Image");
				labelSetupStatus3.Text = "Setup is in-sync with device.";
				setupInSync = true;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Shared by the Get Setup buttons on all three setup pages.
		/// </summary>
		private void OnGetSetup(object sender, System.EventArgs e)
		{
			UpdateSetupFields();
		}

		/// <summary>
		/// When disconnected, first tries to fetch the setup, and shows the dialog only if that
		/// reconnects. Periodic updates are paused while the dialog is open, and its changes are
		/// then run through OnChange.
		/// </summary>
		private void OnBtnMoreSetup(object sender, System.EventArgs e)
		{
			if (!connected)
				UpdateSetupFields();

			if (connected)
			{
				inhibitPeriodicUpdate = true;
				moreSetupDlg.ShowDialog();

				if (moreSetupDlg.Changed())
					OnChange(sender,e);

				inhibitPeriodicUpdate = false;
			}
		}

		/// <summary>
		/// Pauses the thread and timer while a combo box has focus, so a refresh does not rewrite a
		/// selection the user is making; OnCBLostFocus resumes them.
		/// </summary>
		private void OnCBGotFocus(object sender, System.EventArgs e)
		{
			inhibitPeriodicUpdate = true;
		}

		private void OnCBLostFocus(object sender, System.EventArgs e)
		{
			inhibitPeriodicUpdate = false;
		}
		/// <summary>
		/// Shows the soft input panel for text entry.
		/// </summary>
		private void OnGotFocus(object sender, System.EventArgs e)
		{
			inputPanel.Enabled = true;
		}

		/// <summary>
		/// Accepts whole numbers from 1 to 600. width starts at 0, so text that fails to parse also
		/// fails the range check and only one message is shown; "12.5", for example, throws in
		/// Convert.ToInt32. The "Disconnected" text is passed without checking.
		/// </summary>
		private void ValidateParshallWidth(object sender, System.ComponentModel.CancelEventArgs e)
		{
			int width = 0;
			e.Cancel = false;

			if (textParshallWidth.Text == "Disconnected")
				return;

			try
			{
				width = Convert.ToInt32(textParshallWidth.Text);
			}
			catch
			{
				e.Cancel = true;
			}

			if (width < 1 || width > 600)
				e.Cancel = true;

			if (e.Cancel)
				MessageBox.Show("Parshall Width must be between 1 and 600, inclusive. ","SDRComm",MessageBoxButtons.OK,MessageBoxIcon.Exclamation,MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// Accepts whole numbers from 0 to 7; the -1 start value makes unparsable text fail the
		/// range check as well.
		/// </summary>
		private void ValidateStageRightDigits(object sender, System.ComponentModel.CancelEventArgs e)
		{
			int rightDigits = -1;
			e.Cancel = false;

			if (textStageRightDigits.Text == "Disconnected")
				return;

			try
			{
				rightDigits = Convert.ToInt32(textStageRightDigits.Text);
			}
			catch
			{
				e.Cancel = true;
			}

			if (rightDigits < 0 || rightDigits > 7)
				e.Cancel = true;

			if (e.Cancel)
				MessageBox.Show("Right Digits must be between 0 and 7, inclusive. ","SDRComm",MessageBoxButtons.OK,MessageBoxIcon.Exclamation,MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// Accepts whole numbers from 1 to 300 seconds, with -1 as the start value so parse
		/// failures also fail the range check.
		/// </summary>
		private void ValidateGateControlInterval(object sender, System.ComponentModel.CancelEventArgs e)
		{
			int interval = -1;
			e.Cancel = false;

			if (textControlInterval.Text == "Disconnected")
				return;

			try
			{
				interval = Convert.ToInt32(textControlInterval.Text);
			}
			catch
			{
				e.Cancel = true;
			}

			if (interval < 1 || interval > 300)
				e.Cancel = true;

			if (e.Cancel)
				MessageBox.Show("Control interval must be between 1 and 300, inclusive. ","SDRComm",MessageBoxButtons.OK,MessageBoxIcon.Exclamation,MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// Shared by text boxes that need a value above 0; the deadband field uses it. The sender
		/// is cast to TextBox, so only text boxes may be wired to it, and 0 itself is rejected.
		/// </summary>
		private void ValidatePositive(object sender, System.ComponentModel.CancelEventArgs e)
		{
			float value = -1;
			e.Cancel = false;
			TextBox tb = (TextBox) sender;

			if (tb.Text == "Disconnected")
				return;

			try
			{
				value = Convert.ToSingle(tb.Text);
			}
			catch
			{
				e.Cancel = true;
			}

			if (value <= 0)
				e.Cancel = true;

			if (e.Cancel)
				MessageBox.Show("Value must be greater than 0. ","SDRComm");
		}

		/// <summary>
		/// Like ValidatePositive but accepts 0; the gate width and minimum ditch level fields use
		/// it.
		/// </summary>
		private void ValidatePositiveOrZero(object sender, System.ComponentModel.CancelEventArgs e)
		{
			float value = -1;
			e.Cancel = false;
			TextBox tb = (TextBox) sender;

			if (tb.Text == "Disconnected")
				return;

			try
			{
				value = Convert.ToSingle(tb.Text);
			}
			catch
			{
				e.Cancel = true;
			}

			if (value < 0)
				e.Cancel = true;

			if (e.Cancel)
				MessageBox.Show("Value must be greater than or equal to 0. ","SDRComm");
		}

		/// <summary>
		/// Accepts whole percentages from 0 to 100, which keeps the byte cast in SendSetup in
		/// range.
		/// </summary>
		private void ValidateStartupHeight(object sender, System.ComponentModel.CancelEventArgs e)
		{
			int height = -1;
			e.Cancel = false;

			if (textStartupGateHeight.Text == "Disconnected")
				return;

			try
			{
				height = Convert.ToInt32(textStartupGateHeight.Text);
			}
			catch
			{
				e.Cancel = true;
			}

			if (height < 0 || height > 100)
				e.Cancel = true;

			if (e.Cancel)
				MessageBox.Show("Starting gate height must be between 0 and 100, inclusive. ","SDRComm");
		}

		/// <summary>
		/// Same pattern as OnBtnMoreSetup, for the discharge dialog.
		/// </summary>
		private void OnBtnMoreDischarge(object sender, System.EventArgs e)
		{
			if (!connected)
				UpdateSetupFields();

			if (connected)
			{
				inhibitPeriodicUpdate = true;
				moreDischargeDlg.ShowDialog();

				if (moreDischargeDlg.Changed())
					OnChange(sender,e);

				inhibitPeriodicUpdate = false;
			}
		}

		/// <summary>
		/// Same pattern as OnBtnMoreSetup, for the ditch gate dialog.
		/// </summary>
		private void OnBtnMoreDitchMaster(object sender, System.EventArgs e)
		{
			if (!connected)
				UpdateSetupFields();

			if (connected)
			{
				inhibitPeriodicUpdate = true;
				moreDitchMasterDlg.ShowDialog();

				if (moreDitchMasterDlg.Changed())
					OnChange(sender,e);

				inhibitPeriodicUpdate = false;
			}
		}

		private void OnBtnRefreshData(object sender, System.EventArgs e)
		{
			UpdateDataPage();
		}

		/// <summary>
		/// Rebuilds the filter list for the device type and then reloads log entries through a
		/// DownloadDlg. The filter order here must match the index tests in PopulateListView. The
		/// old index is kept if it still exists, otherwise the first filter is chosen.
		/// </summary>
		private void UpdateDataPage()
		{
			bool isStation = (sdrCore.Status.DeviceType == EDeviceTypes.SDR);
			bool isDitch = (sdrCore.Status.DeviceType == EDeviceTypes.DitchMaster);

			int index = cbViewData.SelectedIndex;
			
			cbViewData.Items.Clear();
			cbViewData.Items.Add("Data");
			cbViewData.Items.Add("Events");
			cbViewData.Items.Add("Data and Events");

			if (isStation)
			{
				cbViewData.Items.Add("Stage");
				cbViewData.Items.Add("Daily Stage");
				cbViewData.Items.Add("Discharge");
				cbViewData.Items.Add("Volume");
				cbViewData.Items.Add("Battery Voltage");
				cbViewData.Items.Add("Daily Discharge");
				if (sdrCore.Setup.SecondarySensorEnable)
				{
					cbViewData.Items.Add("Stage 2");
					cbViewData.Items.Add("Daily Stage 2");
				}
			}
			else if (isDitch)
			{
				cbViewData.Items.Add("Ditch Level");
				cbViewData.Items.Add("Daily Ditch");
				cbViewData.Items.Add("Discharge");
				cbViewData.Items.Add("Volume");
				cbViewData.Items.Add("Battery Voltage");
				cbViewData.Items.Add("Daily Discharge");
				if (sdrCore.Setup.SecondarySensorEnable)
				{
					cbViewData.Items.Add("Canal Level");
					cbViewData.Items.Add("Daily Canal");
				}
			}
			else
			{
				cbViewData.Items.Add("Water Level");
				cbViewData.Items.Add("Daily Water Level");
				cbViewData.Items.Add("Battery Voltage");
			}

			// Setting the index after the clear raises OnViewTypeChange, which lists the previous
			// entries until the download replaces them.
			cbViewData.SelectedIndex = (index < cbViewData.Items.Count)? index : 0;

			DownloadDlg download = new DownloadDlg(sdrCore);
			download.Span = EDownloadSpans.START_TIME_TO_END_LOG;
			// The window starts downloadDuration before now, shifted by the status's TimeDelta;
			// with a zero delta and the default 12 hours, it starts 12 hours before DateTime.Now.
			download.StartTime = DateTime.Now - sdrCore.Status.TimeDelta - downloadDuration;
			download.RealDownload = false;
			download.Content = EDownloadContents.DATA_AND_EVENTS;
			download.ExportToCSV = false;
			download.ConvertToLogEntryCollection = true;

			if (DialogResult.OK == download.ShowDialog())
			{
				logEntries = download.LogEntries;

				// Repaints the form before the list is filled, so the dialog's area is cleared
				// first.
				this.Invalidate();
				this.Update();
				PopulateListView();

				// A download that reached the device also restores the connected flag.
				if(!connected && download.Connected)
					UpdateConnectStatus(true);
			}
			download.Dispose();
		}

		/// <summary>
		/// Leaves a single "Disconnected." row, which OnTabChange treats as an empty Data page.
		/// </summary>
		private void SetDataToDisconnected()
		{
			listViewData.Items.Clear();
			ListViewItem lvItem = new ListViewItem("Disconnected.");
			listViewData.Items.Add(lvItem);
		}

		private void OnViewTypeChange(object sender, System.EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			PopulateListView();
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Lists entries that pass the selected filter for the device type; debug entries are
		/// listed under every filter. Indexes 0–2 are shared by all types, and the remaining ones
		/// follow the lists built in UpdateDataPage. It then scrolls to the last row.
		/// </summary>
		private void PopulateListView()
		{
			if (listViewData.Items.Count > 0)
				listViewData.Items.Clear();

			Cursor.Current = Cursors.WaitCursor;

			bool isStation = (sdrCore.Status.DeviceType == EDeviceTypes.SDR);
			bool isDitch = (sdrCore.Status.DeviceType == EDeviceTypes.DitchMaster);

			for (int i=0; i<logEntries.Count; ++i)
			{
				if (isStation)
				{
					if (logEntries.Item(i).IsDebug
						|| (cbViewData.SelectedIndex == 0 && logEntries.Item(i).IsMeasurement ) //data only
						|| (cbViewData.SelectedIndex == 1 && logEntries.Item(i).IsEvent ) //events only
						|| (cbViewData.SelectedIndex == 2 && ( logEntries.Item(i).IsEvent || logEntries.Item(i).IsMeasurement) ) //data and events
						|| (cbViewData.SelectedIndex == 3 && logEntries.Item(i).Type == ELogEntryTypes.STAGE)
						|| (cbViewData.SelectedIndex == 4 && logEntries.Item(i).Type == ELogEntryTypes.DAILY_STAGE)
						|| (cbViewData.SelectedIndex == 5 && logEntries.Item(i).Type == ELogEntryTypes.DISCHARGE)
						|| (cbViewData.SelectedIndex == 6 && logEntries.Item(i).Type == ELogEntryTypes.DAILY_VOLUME)
						|| (cbViewData.SelectedIndex == 7 && logEntries.Item(i).Type == ELogEntryTypes.BATTERY_VOLTAGE)
						|| (cbViewData.SelectedIndex == 8 && logEntries.Item(i).Type == ELogEntryTypes.DAILY_DISCHARGE)
						|| (cbViewData.SelectedIndex == 9 && logEntries.Item(i).Type == ELogEntryTypes.STAGE_TWO)
						|| (cbViewData.SelectedIndex == 10 && logEntries.Item(i).Type == ELogEntryTypes.DAILY_STAGE_TWO))
					{
						ListViewItem item = logEntries.Item(i).ToListViewItem();
						listViewData.Items.Add(item);
					}
				}
				else if (isDitch)
				{
					if (logEntries.Item(i).IsDebug
						|| (cbViewData.SelectedIndex == 0 && logEntries.Item(i).IsMeasurement ) //data only
						|| (cbViewData.SelectedIndex == 1 && logEntries.Item(i).IsEvent ) //events only
						|| (cbViewData.SelectedIndex == 2 && ( logEntries.Item(i).IsEvent || logEntries.Item(i).IsMeasurement) ) //data and events
						|| (cbViewData.SelectedIndex == 3 && logEntries.Item(i).Type == ELogEntryTypes.DITCH_LEVEL) //ditch level
						|| (cbViewData.SelectedIndex == 4 && logEntries.Item(i).Type == ELogEntryTypes.DAILY_DITCH) //daily ditch min
						|| (cbViewData.SelectedIndex == 5 && logEntries.Item(i).Type == ELogEntryTypes.DISCHARGE)
						|| (cbViewData.SelectedIndex == 6 && logEntries.Item(i).Type == ELogEntryTypes.DAILY_VOLUME)
						|| (cbViewData.SelectedIndex == 7 && logEntries.Item(i).Type == ELogEntryTypes.BATTERY_VOLTAGE)
						|| (cbViewData.SelectedIndex == 8 && logEntries.Item(i).Type == ELogEntryTypes.DAILY_DISCHARGE)
						|| (cbViewData.SelectedIndex == 9 && logEntries.Item(i).Type == ELogEntryTypes.CANAL_LEVEL) //canal level
						|| (cbViewData.SelectedIndex == 10 && logEntries.Item(i).Type == ELogEntryTypes.DAILY_CANAL)) //daily canal min
					{
						ListViewItem item = logEntries.Item(i).ToListViewItem();
						listViewData.Items.Add(item);
					}
				}
				else //water level
				{
					if (logEntries.Item(i).IsDebug
						|| (cbViewData.SelectedIndex == 0 && logEntries.Item(i).IsMeasurement ) //data only
						|| (cbViewData.SelectedIndex == 1 && logEntries.Item(i).IsEvent ) //events only
						|| (cbViewData.SelectedIndex == 2 && ( logEntries.Item(i).IsEvent || logEntries.Item(i).IsMeasurement) ) //data and events
						|| (cbViewData.SelectedIndex == 3 && logEntries.Item(i).Type == ELogEntryTypes.WATERLEVEL)
						|| (cbViewData.SelectedIndex == 4 && logEntries.Item(i).Type == ELogEntryTypes.DAILY_WATERLEVEL)
						|| (cbViewData.SelectedIndex == 5 && logEntries.Item(i).Type == ELogEntryTypes.BATTERY_VOLTAGE))
					{
						ListViewItem item = logEntries.Item(i).ToListViewItem();
						listViewData.Items.Add(item);
					}
				}
			}

			if (listViewData.Items.Count > 0)
				listViewData.EnsureVisible(listViewData.Items.Count-1);

			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Opens the separate export dialog, which has its own download settings.
		/// </summary>
		private void OnBtnDownload(object sender, System.EventArgs e)
		{
			ExportLogDlg dlg = new ExportLogDlg(sdrCore);
			dlg.ShowDialog();
			dlg.Dispose();
		}

		/// <summary>
		/// Graphs whatever entries the Data page last downloaded.
		/// </summary>
		private void OnBtnGraph(object sender, System.EventArgs e)
		{
			GraphDlg dlg = new GraphDlg(logEntries);
			dlg.ShowDialog();
			dlg.Dispose();		
		}

		/// <summary>
		/// Each choice adds to the current window: from the default 12 hours, one week gives 7 days
		/// 12 hours. Any choice other than day or week adds 31 days. The data page reloads only on
		/// OK.
		/// </summary>
		private void OnBtnMore(object sender, System.EventArgs e)
		{
			MoreDataDlg dlg = new MoreDataDlg();
			if (DialogResult.OK == dlg.ShowDialog())
			{
				if (dlg.rbDay.Checked)
				{
					downloadDuration += new TimeSpan(1,0,0,0);
					UpdateDataPage();
				}
				else if (dlg.rbWeek.Checked)
				{
					downloadDuration += new TimeSpan(7,0,0,0);
					UpdateDataPage();
				}
				else
				{
					downloadDuration += new TimeSpan(31,0,0,0);
					UpdateDataPage();
				}
			}

			dlg.Dispose();
		}

		/// <summary>
		/// OK is the default button here. Status and setup are reloaded only when the device
		/// reports success.
		/// </summary>
		private void OnBtnSetToFactoryDefaults(object sender, System.EventArgs e)
		{
			DialogResult result = MessageBox.Show("This will reset the device to factory defaults, which includes erasing the entire log. Are you sure you want to do this?", "SDRComm",MessageBoxButtons.OKCancel,MessageBoxIcon.Exclamation,MessageBoxDefaultButton.Button1);

			if (result == DialogResult.OK)
			{
				Cursor.Current = Cursors.WaitCursor;
				if (sdrCore.SetToFactoryDefaults())
				{
					UpdateStatusFields();
					UpdateSetupFields();
				}
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// Sends the accelerated-mode command after confirmation; the result is not checked.
		/// </summary>
		private void OnBtnSetAcceleratedMode(object sender, System.EventArgs e)
		{
			DialogResult result = MessageBox.Show("This will cause the device to measure at an accelerated pace for testing purposes. Are you sure you want to do this?", "SDRComm",MessageBoxButtons.OKCancel,MessageBoxIcon.Exclamation,MessageBoxDefaultButton.Button1);
			
			if (result == DialogResult.OK)
				sdrCore.SetAcceleratedMode();
		}

		/// <summary>
		/// Shows the device's assert text on the Debug page.
		/// </summary>
		private void OnBtnGetAsserts(object sender, System.EventArgs e)
		{
			textAsserts.Text = sdrCore.GetAsserts();
		}

		/// <summary>
		/// No is the default button. After a successful clear, the asserts are read back so the
		/// page shows the device's state.
		/// </summary>
		private void OnBtnClearAsserts(object sender, System.EventArgs e)
		{
			DialogResult result = MessageBox.Show("This will erase all software and hardware errors. Are you sure you want to do this?", "SDRComm",MessageBoxButtons.YesNo,MessageBoxIcon.Exclamation,MessageBoxDefaultButton.Button2);

			if (result == DialogResult.Yes)
			{
				if (!sdrCore.ClearAsserts())
					textAsserts.Text = "Error clearing asserts!";
				else
					textAsserts.Text = sdrCore.GetAsserts();
			}
		}
		#endregion Methods
	}
}
