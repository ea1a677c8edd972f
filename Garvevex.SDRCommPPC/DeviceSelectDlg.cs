/*
 * Lets the user pick a device from a list and then confirm or cancel; the caller fills cbDevice
 * and reads its selection after the dialog returns.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using Garvevex.SDRComm;

namespace Garvevex.SDRCommPPC
{
	public class DeviceSelectDlg : System.Windows.Forms.Form
	{
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.Button btnOk;
    private System.Windows.Forms.MainMenu mainMenu1;
    private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
    private System.Windows.Forms.Label labelDevice;
    /// <summary>
    /// Public so the owning code can load the choices and read the selection directly.
    /// </summary>
    public System.Windows.Forms.ComboBox cbDevice;

		public DeviceSelectDlg()
		{
      InitializeComponent();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceSelectDlg));
			this.btnOk = new System.Windows.Forms.Button();
			this.labelDevice = new System.Windows.Forms.Label();
			this.cbDevice = new System.Windows.Forms.ComboBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
			this.SuspendLayout();
			// 
			// btnOk
			// 
			this.btnOk.Location = new System.Drawing.Point(44, 128);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(72, 22);
			this.btnOk.TabIndex = 3;
			this.btnOk.Text = "Ok";
			this.btnOk.Click += new System.EventHandler(this.OnBtnOk);
			// 
			// labelDevice
			// 
			this.labelDevice.Location = new System.Drawing.Point(12, 32);
			this.labelDevice.Name = "labelDevice";
			this.labelDevice.Size = new System.Drawing.Size(96, 20);
			this.labelDevice.Text = "Device:";
			this.labelDevice.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// cbDevice
			// 
			this.cbDevice.Location = new System.Drawing.Point(112, 28);
			this.cbDevice.Name = "cbDevice";
			this.cbDevice.Size = new System.Drawing.Size(112, 22);
			this.cbDevice.TabIndex = 1;
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(124, 128);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 22);
			this.btnCancel.TabIndex = 0;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.OnBtnCancel);
			// 
			// DeviceSelectDlg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.cbDevice);
			this.Controls.Add(this.labelDevice);
			this.Controls.Add(this.btnOk);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "DeviceSelectDlg";
			this.Text = "Select Device";
			this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// Setting DialogResult ends a modal ShowDialog with this result; OK does not check that a
    /// device is selected.
    /// </summary>
    private void OnBtnOk(object sender, System.EventArgs e)
    {
      this.DialogResult = DialogResult.OK;
    }

    private void OnBtnCancel(object sender, System.EventArgs e)
    {
      this.DialogResult = DialogResult.Cancel;
    }
  }
}
