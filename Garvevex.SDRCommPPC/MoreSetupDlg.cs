/*
 * Shows and edits the measuring point, the reference point and the second-sensor switch held in
 * sdrCore.Setup, and opens a separate SensorDlg for each sensor. SetContent copies the setup
 * values into the controls. Changed compares the controls and both sensor dialogs against those
 * same setup values, so its answer only means something after SetContent has run. Nothing here
 * writes the setup back; the form only reports whether anything differs.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using Garvevex.SDRComm;

namespace Garvevex.SDRCommPPC
{
	/// <summary>
	/// Summary description for MoreSetupDlg.
	/// </summary>
	public class MoreSetupDlg : System.Windows.Forms.Form
	{
		private Garvevex.SDRComm.SDRCore sdrCore;
		internal SensorDlg sensor1Dlg;		// dialog to view/edit sensor1 related options
		internal SensorDlg sensor2Dlg;		// dialog to view/edit sensor2 related options
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel;
		private System.Windows.Forms.MainMenu mainMenu1;
		internal System.Windows.Forms.TextBox textMeasuringPoint;
		internal System.Windows.Forms.Label labelMeasuringPoint;
		internal System.Windows.Forms.TextBox textReferencePoint;
		internal System.Windows.Forms.Label labelReferencePoint;
		internal System.Windows.Forms.Button btnConfigSensor1;
		internal System.Windows.Forms.Button btnConfigSensor2;
		internal System.Windows.Forms.CheckBox checkEnableSensor2;

		// PUB FUNCS and PROS

		public MoreSetupDlg(Garvevex.SDRComm.SDRCore core)
		{
			InitializeComponent();

			sdrCore = core;
			// Both sensor dialogs are built once and kept for the life of this form, so edits made
			// in them survive closing and reopening and are still seen by Changed.
			sensor1Dlg = new SensorDlg(sdrCore, 1);	// pass in sensor number
			sensor2Dlg = new SensorDlg(sdrCore, 2);	// pass in sensor number
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.inputPanel = new Microsoft.WindowsCE.Forms.InputPanel();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.textMeasuringPoint = new System.Windows.Forms.TextBox();
			this.labelMeasuringPoint = new System.Windows.Forms.Label();
			this.textReferencePoint = new System.Windows.Forms.TextBox();
			this.labelReferencePoint = new System.Windows.Forms.Label();
			this.btnConfigSensor1 = new System.Windows.Forms.Button();
			this.btnConfigSensor2 = new System.Windows.Forms.Button();
			this.checkEnableSensor2 = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// textMeasuringPoint
			// 
			this.textMeasuringPoint.Location = new System.Drawing.Point(112, 4);
			this.textMeasuringPoint.MaxLength = 7;
			this.textMeasuringPoint.Name = "textMeasuringPoint";
			this.textMeasuringPoint.Size = new System.Drawing.Size(120, 21);
			this.textMeasuringPoint.TabIndex = 5;
			this.textMeasuringPoint.GotFocus += new System.EventHandler(this.OnGotFocus);
			// 
			// labelMeasuringPoint
			// 
			this.labelMeasuringPoint.Location = new System.Drawing.Point(8, 8);
			this.labelMeasuringPoint.Name = "labelMeasuringPoint";
			this.labelMeasuringPoint.Size = new System.Drawing.Size(100, 20);
			this.labelMeasuringPoint.Text = "Measuring Point:";
			this.labelMeasuringPoint.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// textReferencePoint
			// 
			this.textReferencePoint.Location = new System.Drawing.Point(112, 28);
			this.textReferencePoint.MaxLength = 7;
			this.textReferencePoint.Name = "textReferencePoint";
			this.textReferencePoint.Size = new System.Drawing.Size(120, 21);
			this.textReferencePoint.TabIndex = 3;
			this.textReferencePoint.GotFocus += new System.EventHandler(this.OnGotFocus);
			// 
			// labelReferencePoint
			// 
			this.labelReferencePoint.Location = new System.Drawing.Point(8, 32);
			this.labelReferencePoint.Name = "labelReferencePoint";
			this.labelReferencePoint.Size = new System.Drawing.Size(100, 20);
			this.labelReferencePoint.Text = "Reference Point:";
			this.labelReferencePoint.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// btnConfigSensor1
			// 
			this.btnConfigSensor1.Location = new System.Drawing.Point(84, 60);
			this.btnConfigSensor1.Name = "btnConfigSensor1";
			this.btnConfigSensor1.Size = new System.Drawing.Size(72, 22);
			this.btnConfigSensor1.TabIndex = 2;
			this.btnConfigSensor1.Text = "Sensor 1...";
			this.btnConfigSensor1.Click += new System.EventHandler(this.OnClickConfigSensor1);
			// 
			// btnConfigSensor2
			// 
			this.btnConfigSensor2.Location = new System.Drawing.Point(84, 124);
			this.btnConfigSensor2.Name = "btnConfigSensor2";
			this.btnConfigSensor2.Size = new System.Drawing.Size(72, 22);
			this.btnConfigSensor2.TabIndex = 1;
			this.btnConfigSensor2.Text = "Sensor 2...";
			this.btnConfigSensor2.Click += new System.EventHandler(this.OnClickConfigSensor2);
			// 
			// checkEnableSensor2
			// 
			this.checkEnableSensor2.Location = new System.Drawing.Point(64, 96);
			this.checkEnableSensor2.Name = "checkEnableSensor2";
			this.checkEnableSensor2.Size = new System.Drawing.Size(112, 20);
			this.checkEnableSensor2.TabIndex = 0;
			this.checkEnableSensor2.Text = "Enable sensor 2:";
			this.checkEnableSensor2.CheckStateChanged += new System.EventHandler(this.OnClickEnableSensor2);
			// 
			// MoreSetupDlg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.checkEnableSensor2);
			this.Controls.Add(this.btnConfigSensor2);
			this.Controls.Add(this.btnConfigSensor1);
			this.Controls.Add(this.textReferencePoint);
			this.Controls.Add(this.labelReferencePoint);
			this.Controls.Add(this.textMeasuringPoint);
			this.Controls.Add(this.labelMeasuringPoint);
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "MoreSetupDlg";
			this.Text = "More Setup";
			this.ResumeLayout(false);

		}
		#endregion

		// PUB FUNCS and PROS

		public void SetContent()
		{
			textMeasuringPoint.Text = sdrCore.Setup.MeasuringPoint.ToString();
			textReferencePoint.Text = sdrCore.Setup.ReferencePoint.ToString();
			checkEnableSensor2.Checked = sdrCore.Setup.SecondarySensorEnable;
			// Set explicitly because assigning Checked raises CheckStateChanged only when the
			// state actually changes, so an unchanged box would otherwise leave the button out of
			// step.
			btnConfigSensor2.Enabled = checkEnableSensor2.Checked;
		}

		public bool Changed()
		{
			bool changes = false;

			// check for changes in sensor dialogs
			changes = sensor1Dlg.Changed();
			// The || short-circuits, so sensor2Dlg.Changed is not called once sensor 1 already
			// reports a change.
			changes = changes || sensor2Dlg.Changed();

			try
			{
				// check the controls on this dialog for changes
				if (this.checkEnableSensor2.Checked != sdrCore.Setup.SecondarySensorEnable ||
					Convert.ToSingle(this.textMeasuringPoint.Text) != sdrCore.Setup.MeasuringPoint ||
					Convert.ToSingle(this.textReferencePoint.Text) != sdrCore.Setup.ReferencePoint)
				{
					changes = true;
				}
			}
			catch
			{
				// Text that Convert.ToSingle cannot parse, such as an empty box or 1.2.3, throws
				// and is counted as a change.
				changes = true;
			}
			return changes;
		}

		// EVENT HANDLERS

		// when text box gets focus, enable the input panel
		private void OnGotFocus(object sender, System.EventArgs e)
		{
			this.inputPanel.Enabled = true;
		}

		// show the sensor1 dialog
		private void OnClickConfigSensor1(object sender, System.EventArgs e)
		{
			sensor1Dlg.ShowDialog();
		}

		// show the sensor2 dialog
		private void OnClickConfigSensor2(object sender, System.EventArgs e)
		{
			sensor2Dlg.ShowDialog();
		}

		// change enabled state of the associated button based on whether
		// the checkbox is checked
		private void OnClickEnableSensor2(object sender, System.EventArgs e)
		{
			this.btnConfigSensor2.Enabled = this.checkEnableSensor2.Checked;
		}
	}
}
