/*
 * Sets the logger's clock through sdrCore.SetTime, using either the handheld's current time or a
 * time chosen in dtp. The checkbox chooses the source, and the picker is enabled only while the
 * box is unchecked. The form closes with OK only when SetTime reports success; Cancel closes it
 * without touching the clock.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Garvevex.SDRCommPPC
{
	/// <summary>
	/// Summary description for SetTimeDlg.
	/// </summary>
	public class SetTimeDlg : System.Windows.Forms.Form
	{
		private Garvevex.SDRComm.SDRCore sdrCore;
		private System.Windows.Forms.Button btnSetTime;
		private System.Windows.Forms.Label labelSetTime;
		private System.Windows.Forms.CheckBox checkUsePDATime;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.DateTimePicker dtp;

		// PUB FUNCS and PROS
		public SetTimeDlg(Garvevex.SDRComm.SDRCore sdrCore)
		{
			InitializeComponent();

			this.sdrCore = sdrCore;

			// set the checkbox
			checkUsePDATime.Checked = true;

			// configure the DatePicker
			dtp.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			// The custom format shows the time of day down to seconds, which the Short format set
			// in InitializeComponent leaves out.
			dtp.CustomFormat = "MM/dd/yyyy HH:mm:ss";

			dtp.Value = DateTime.Now;

			// enable / disable the appropriate controls
			dtp.Enabled = false;
			// The checkbox already starts checked from InitializeComponent, so no
			// CheckStateChanged fires; the picker and label are disabled here by hand to match it.
			labelSetTime.Enabled = false;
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
			this.checkUsePDATime = new System.Windows.Forms.CheckBox();
			this.btnSetTime = new System.Windows.Forms.Button();
			this.labelSetTime = new System.Windows.Forms.Label();
			this.dtp = new System.Windows.Forms.DateTimePicker();
			this.btnCancel = new System.Windows.Forms.Button();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.SuspendLayout();
			// 
			// checkUsePDATime
			// 
			this.checkUsePDATime.Checked = true;
			this.checkUsePDATime.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkUsePDATime.Location = new System.Drawing.Point(27, 48);
			this.checkUsePDATime.Name = "checkUsePDATime";
			this.checkUsePDATime.Size = new System.Drawing.Size(186, 20);
			this.checkUsePDATime.TabIndex = 4;
			this.checkUsePDATime.Text = "Set time to current PDA time";
			this.checkUsePDATime.CheckStateChanged += new System.EventHandler(this.OnCheckUsePDATime);
			// 
			// btnSetTime
			// 
			this.btnSetTime.Location = new System.Drawing.Point(44, 148);
			this.btnSetTime.Name = "btnSetTime";
			this.btnSetTime.Size = new System.Drawing.Size(72, 22);
			this.btnSetTime.TabIndex = 3;
			this.btnSetTime.Text = "Set Time";
			this.btnSetTime.Click += new System.EventHandler(this.OnBtnSetTime);
			// 
			// labelSetTime
			// 
			this.labelSetTime.Location = new System.Drawing.Point(36, 80);
			this.labelSetTime.Name = "labelSetTime";
			this.labelSetTime.Size = new System.Drawing.Size(100, 20);
			this.labelSetTime.Text = "Set to this time:";
			// 
			// dtp
			// 
			this.dtp.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dtp.Location = new System.Drawing.Point(31, 104);
			this.dtp.MaxDate = new System.DateTime(9990, 12, 31, 0, 0, 0, 0);
			this.dtp.Name = "dtp";
			this.dtp.Size = new System.Drawing.Size(178, 22);
			this.dtp.TabIndex = 1;
			this.dtp.Value = new System.DateTime(2005, 3, 9, 15, 55, 34, 951);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(124, 148);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 22);
			this.btnCancel.TabIndex = 0;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.OnBtnCancel);
			// 
			// SetTimeDlg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.dtp);
			this.Controls.Add(this.labelSetTime);
			this.Controls.Add(this.btnSetTime);
			this.Controls.Add(this.checkUsePDATime);
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "SetTimeDlg";
			this.Text = "Set Time";
			this.ResumeLayout(false);

		}
		#endregion

		// EVENT HANDLERS
		
		// enable /disable controls based on checkbox
		private void OnCheckUsePDATime(object sender, System.EventArgs e)
		{
			if (this.checkUsePDATime.Checked)
			{
				dtp.Enabled = false;
				labelSetTime.Enabled = false;
			}
			else
			{
				dtp.Enabled = true;
				labelSetTime.Enabled = true;
			}
		}

		// get requested time and use it to set the clock
		private void OnBtnSetTime(object sender, System.EventArgs e)
		{
			// With the box ticked, DateTime.Now is read at the moment of the click, not when the
			// dialog opened; on a false result the dialog stays open with no message.
			bool success = false;

			// get the date and time from appropriate control
			if (this.checkUsePDATime.Checked)
				success = sdrCore.SetTime(DateTime.Now);
			else
				success = sdrCore.SetTime(this.dtp.Value);

			// close the dialog if succeeded
			if (success)
				DialogResult = System.Windows.Forms.DialogResult.OK;
		}

		// nothing doing; go back
		private void OnBtnCancel(object sender, System.EventArgs e)
		{
			DialogResult = System.Windows.Forms.DialogResult.Cancel;
		}
	}
}
