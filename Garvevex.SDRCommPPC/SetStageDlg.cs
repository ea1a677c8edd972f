/*
 * Asks the user for the current reading of one sensor and sends it to the device through
 * SDRCore.Calibrate. The constructor fills the text box with the starting value at the setup's
 * stage precision. It also words the prompt and OK button by device type and sensor number. The
 * dialog closes with OK only when the entry parses and Calibrate reports success, and the soft
 * input panel is shown while the text box has focus.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using Garvevex.SDRComm;

namespace Garvevex.SDRCommPPC
{
	public class SetStageDlg : System.Windows.Forms.Form
	{
		private Garvevex.SDRComm.SDRCore sdrCore;
		private System.Windows.Forms.TextBox textCurrentStage;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.MainMenu mainMenu1;
    private System.Windows.Forms.Label label1;
    /// <summary>
    /// A value of 1 selects the first sensor's wording; any other value gets the second sensor's
    /// wording and is passed unchanged to Calibrate.
    /// </summary>
    private int sensorToCalibrate = 1;
    private Microsoft.WindowsCE.Forms.InputPanel inputPanel = new InputPanel();


		public SetStageDlg( Garvevex.SDRComm.SDRCore sdrCore, double initialValue, int sensorToCalibrate )
		{
      InitializeComponent();

      this.sensorToCalibrate = sensorToCalibrate;
			this.sdrCore = sdrCore;

      // Example: a StageRightDigits of 2 gives the format F02, so an initial value of 42.4 shows
      // as 42.40.
      string format = "F" + sdrCore.Setup.StageRightDigits.ToString( "00" );

      textCurrentStage.Text = initialValue.ToString( format );

      if( sdrCore.Status.DeviceType == EDeviceTypes.SDR )
      {
        if( sensorToCalibrate == 1 )
        {
          label1.Text = "Enter current stage value:";
          btnOk.Text = "&Set Stage";
        }
        else
        {
          label1.Text = "Enter current stage2 value:";
          btnOk.Text = "&Set Stage2";
        }
      }
      else if( sdrCore.Status.DeviceType == EDeviceTypes.DitchMaster )
      {
        if( sensorToCalibrate == 1 )
        {
          label1.Text = "Enter current ditch level:";
          btnOk.Text = "&Set Level";
        }
        else
        {
          label1.Text = "Enter current canal level:";
          btnOk.Text = "&Set Level";
        }
      }
      else
      {
        // Any device type other than logger or RTU is asked for a distance to water, whatever the
        // sensor number.
        label1.Text = "Enter distance to water:";
        btnOk.Text = "&Calibrate";
      }
		}

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
        inputPanel.Dispose();
      base.Dispose( disposing );
    }
    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
			this.label1 = new System.Windows.Forms.Label();
			this.textCurrentStage = new System.Windows.Forms.TextBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(40, 68);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(156, 20);
			this.label1.Text = "Enter current stage value:";
			// 
			// textCurrentStage
			// 
			this.textCurrentStage.Location = new System.Drawing.Point(70, 96);
			this.textCurrentStage.Name = "textCurrentStage";
			this.textCurrentStage.Size = new System.Drawing.Size(100, 21);
			this.textCurrentStage.TabIndex = 2;
			this.textCurrentStage.Text = "42.42";
			this.textCurrentStage.GotFocus += new System.EventHandler(this.OnStageGotFocus);
			this.textCurrentStage.LostFocus += new System.EventHandler(this.OnStageLostFocus);
			// 
			// btnOk
			// 
			this.btnOk.Location = new System.Drawing.Point(45, 148);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(72, 22);
			this.btnOk.TabIndex = 1;
			this.btnOk.Text = "Set Stage";
			this.btnOk.Click += new System.EventHandler(this.OnBtnOk);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(123, 148);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 22);
			this.btnCancel.TabIndex = 0;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.OnBtnCancel);
			// 
			// SetStageDlg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.textCurrentStage);
			this.Controls.Add(this.label1);
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "SetStageDlg";
			this.Text = "Set Stage";
			this.ResumeLayout(false);

    }
    #endregion

    #region SetStageDlg event handlers
    private void OnBtnOk(object sender, System.EventArgs e)
    {
      bool success = false;

      try
      {
        success = sdrCore.Calibrate( Convert.ToDouble( textCurrentStage.Text ), 
          this.sensorToCalibrate );
      }
      catch (Exception exception)
      {
        // The same handler catches failures from parsing and from Calibrate, so the message text
        // may describe either one.
        MessageBox.Show( "An error occurred converting your entry to a stage value: " 
          + exception.ToString(), "SDRComm", MessageBoxButtons.OK, MessageBoxIcon.Exclamation,
          MessageBoxDefaultButton.Button1);
        success = false;
      }

      // On failure DialogResult stays unset and the dialog remains open for another try; because
      // the control box is off, only the two buttons end it.
      if ( success )
      {
        this.DialogResult = DialogResult.OK;
      }
    }

    private void OnBtnCancel(object sender, System.EventArgs e)
    {
      this.DialogResult = DialogResult.Cancel;
    }

    private void OnStageGotFocus(object sender, System.EventArgs e)
    {
      inputPanel.Enabled = true;
    }
    private void OnStageLostFocus(object sender, System.EventArgs e)
    {
      inputPanel.Enabled = false;
    }
    #endregion
  }
}
