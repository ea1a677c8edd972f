/*
 * Moves a gate to a target position and shows its live position. On load, a background thread
 * polls the device every 750 ms while the device is an RTU. Closing the form sets a flag and waits
 * until that thread clears it, which is the handshake that stops polling. Set converts the entry
 * to percent when Feet is chosen and sends it with SetGatePosition.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using Garvevex.SDRComm;

namespace Garvevex.SDRCommPPC
{
	public class MoveGateDlg : System.Windows.Forms.Form
	{
		private Garvevex.SDRComm.SDRCore sdrCore;
		private System.Threading.Thread gatePositionThread;
		/// <summary>
		/// Shared stop flag: OnClosing sets it to true, and the polling thread sets it back to
		/// false as it exits.
		/// </summary>
		private bool closing;
    private System.Windows.Forms.MainMenu mainMenu1;
    private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
    private System.Windows.Forms.Button btnSet;
    private System.Windows.Forms.TextBox textTarget;
    private System.Windows.Forms.Label labelTarget;
    private System.Windows.Forms.RadioButton rbFeet;
    private System.Windows.Forms.TextBox textGatePosition;
    private System.Windows.Forms.Label labelGatePostion;
    private System.Windows.Forms.RadioButton rbPercent;


		public MoveGateDlg( Garvevex.SDRComm.SDRCore core )
		{
      InitializeComponent();

			sdrCore = core;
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MoveGateDlg));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
			this.btnSet = new System.Windows.Forms.Button();
			this.textTarget = new System.Windows.Forms.TextBox();
			this.labelTarget = new System.Windows.Forms.Label();
			this.rbFeet = new System.Windows.Forms.RadioButton();
			this.rbPercent = new System.Windows.Forms.RadioButton();
			this.textGatePosition = new System.Windows.Forms.TextBox();
			this.labelGatePostion = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// btnSet
			// 
			this.btnSet.Location = new System.Drawing.Point(92, 76);
			this.btnSet.Name = "btnSet";
			this.btnSet.Size = new System.Drawing.Size(68, 32);
			this.btnSet.TabIndex = 2;
			this.btnSet.Text = "&Set";
			this.btnSet.Click += new System.EventHandler(this.OnClickSet);
			// 
			// textTarget
			// 
			this.textTarget.Location = new System.Drawing.Point(136, 40);
			this.textTarget.MaxLength = 19;
			this.textTarget.Name = "textTarget";
			this.textTarget.Size = new System.Drawing.Size(68, 21);
			this.textTarget.TabIndex = 3;
			this.textTarget.Text = "100";
			this.textTarget.GotFocus += new System.EventHandler(this.OnGotFocus);
			this.textTarget.LostFocus += new System.EventHandler(this.OnLostFocus);
			// 
			// labelTarget
			// 
			this.labelTarget.Location = new System.Drawing.Point(40, 40);
			this.labelTarget.Name = "labelTarget";
			this.labelTarget.Size = new System.Drawing.Size(88, 24);
			this.labelTarget.Text = "Target (%):";
			this.labelTarget.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// rbFeet
			// 
			this.rbFeet.Location = new System.Drawing.Point(140, 8);
			this.rbFeet.Name = "rbFeet";
			this.rbFeet.Size = new System.Drawing.Size(60, 24);
			this.rbFeet.TabIndex = 5;
			this.rbFeet.Text = "&Feet";
			// 
			// rbPercent
			// 
			this.rbPercent.Checked = true;
			this.rbPercent.Location = new System.Drawing.Point(48, 8);
			this.rbPercent.Name = "rbPercent";
			this.rbPercent.Size = new System.Drawing.Size(84, 24);
			this.rbPercent.TabIndex = 6;
			this.rbPercent.Text = "&Percent";
			// 
			// textGatePosition
			// 
			this.textGatePosition.Location = new System.Drawing.Point(12, 148);
			this.textGatePosition.MaxLength = 19;
			this.textGatePosition.Multiline = true;
			this.textGatePosition.Name = "textGatePosition";
			this.textGatePosition.ReadOnly = true;
			this.textGatePosition.Size = new System.Drawing.Size(216, 80);
			this.textGatePosition.TabIndex = 1;
			// 
			// labelGatePostion
			// 
			this.labelGatePostion.Location = new System.Drawing.Point(12, 124);
			this.labelGatePostion.Name = "labelGatePostion";
			this.labelGatePostion.Size = new System.Drawing.Size(88, 24);
			this.labelGatePostion.Text = "Gate position:";
			this.labelGatePostion.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// MoveGateDlg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.labelGatePostion);
			this.Controls.Add(this.textGatePosition);
			this.Controls.Add(this.btnSet);
			this.Controls.Add(this.textTarget);
			this.Controls.Add(this.labelTarget);
			this.Controls.Add(this.rbFeet);
			this.Controls.Add(this.rbPercent);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "MoveGateDlg";
			this.Text = "Move Gate";
			this.Load += new System.EventHandler(this.OnLoad);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.OnClosing);
			this.ResumeLayout(false);

    }
    #endregion

    private void OnLoad(object sender, System.EventArgs e)
    {
      // The target box starts at the device's current gate position, formatted as at least two
      // digits.
      textTarget.Text = sdrCore.Status.GatePosition.ToString( "00" );
      rbPercent.Checked = true;

      gatePositionThread = new Thread( new ThreadStart( UpdateGatePositionThread ) );
      gatePositionThread.Priority = System.Threading.ThreadPriority.BelowNormal;
      gatePositionThread.Start();
    }

    private void UpdateGatePositionThread()
    {
      while( !closing )
      {
        if( sdrCore.Status.DeviceType == EDeviceTypes.DitchMaster )
        {
          // Set on the UI thread, without waiting for it, as OnClosing holds it until this thread ends
          string position = sdrCore.GetGatePosition( true );
          BeginInvoke( (MethodInvoker)delegate { textGatePosition.Text = position; } );
        }

        Thread.Sleep( 750 );
      }
      closing = false;
    }

    private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      closing = true;
      // Blocks the closing form until the polling thread finishes its current poll and sleep and
      // resets the flag.
      while( closing )
      {
        Thread.Sleep( 100 );
      }
    }

    private void OnClickSet(object sender, System.EventArgs e)
    {
      float val = 0;

      try
      {
        // An entry that does not parse is reported, and nothing is sent.
        val = Convert.ToSingle( textTarget.Text );
      }
      catch
      {
        MessageBox.Show( "An error occurred converting the value entered. Please try again.", "SDRComm" );
        return;
      }

      if( rbFeet.Checked )
      {
        // Example: 2 feet with a MaxGateHeight of 4 gives 2 / 4 * 100 = 50 percent.
        val = val / sdrCore.Status.MaxGateHeight * 100;
      }

      sdrCore.SetGatePosition( val );

    }


    
    private void OnGotFocus(object sender, System.EventArgs e)
    {
      inputPanel1.Enabled = true;
    }
    private void OnLostFocus(object sender, System.EventArgs e)
    {
      inputPanel1.Enabled = false;
    }
  }
}
