/*
 * Chooses the port the device is reached through: a serial port by name, or TCP/IP with an address
 * and a port number. The caller fills the three fields before showing the dialog and reads them
 * back after OK; Ok and Cancel set DialogResult, which closes the form. The on-screen input panel
 * shows while a text box has focus.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace Garvevex.SDRCommPPC
{
	public class ComPortDlg : System.Windows.Forms.Form
	{
		internal System.Windows.Forms.Button btnCancel;
		internal System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.MainMenu mainMenu1;
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
		internal System.Windows.Forms.Label labelComPort;
		internal System.Windows.Forms.ComboBox cbComPort;
		internal System.Windows.Forms.Label labelIPAddress;
		internal System.Windows.Forms.TextBox textIPAddress;
		internal System.Windows.Forms.Label labelPort;
		internal System.Windows.Forms.TextBox textPort;

		public ComPortDlg()
		{
			InitializeComponent();

			// the serial ports this machine has, then TCP/IP; the box stays editable for any other name
			foreach (string portName in System.IO.Ports.SerialPort.GetPortNames())
				cbComPort.Items.Add(portName);
			cbComPort.Items.Add("TCP/IP");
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
			this.btnOk = new System.Windows.Forms.Button();
			this.labelComPort = new System.Windows.Forms.Label();
			this.cbComPort = new System.Windows.Forms.ComboBox();
			this.labelIPAddress = new System.Windows.Forms.Label();
			this.textIPAddress = new System.Windows.Forms.TextBox();
			this.labelPort = new System.Windows.Forms.Label();
			this.textPort = new System.Windows.Forms.TextBox();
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
			this.btnOk.Click += new System.EventHandler(this.OnOk);
			// 
			// labelComPort
			// 
			this.labelComPort.Location = new System.Drawing.Point(12, 32);
			this.labelComPort.Name = "labelComPort";
			this.labelComPort.Size = new System.Drawing.Size(96, 20);
			this.labelComPort.Text = "Comm port:";
			this.labelComPort.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// cbComPort
			// 
			this.cbComPort.Location = new System.Drawing.Point(112, 28);
			this.cbComPort.Name = "cbComPort";
			this.cbComPort.Size = new System.Drawing.Size(112, 22);
			this.cbComPort.TabIndex = 0;
			// 
			// labelIPAddress
			// 
			this.labelIPAddress.Location = new System.Drawing.Point(12, 60);
			this.labelIPAddress.Name = "labelIPAddress";
			this.labelIPAddress.Size = new System.Drawing.Size(96, 20);
			this.labelIPAddress.Text = "IP address:";
			this.labelIPAddress.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// textIPAddress
			// 
			this.textIPAddress.Location = new System.Drawing.Point(112, 56);
			this.textIPAddress.Name = "textIPAddress";
			this.textIPAddress.Size = new System.Drawing.Size(112, 21);
			this.textIPAddress.TabIndex = 1;
			this.textIPAddress.GotFocus += new System.EventHandler(this.OnGotFocus);
			this.textIPAddress.LostFocus += new System.EventHandler(this.OnLostFocus);
			// 
			// labelPort
			// 
			this.labelPort.Location = new System.Drawing.Point(12, 88);
			this.labelPort.Name = "labelPort";
			this.labelPort.Size = new System.Drawing.Size(96, 20);
			this.labelPort.Text = "IP port:";
			this.labelPort.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// textPort
			// 
			this.textPort.Location = new System.Drawing.Point(112, 84);
			this.textPort.Name = "textPort";
			this.textPort.Size = new System.Drawing.Size(112, 21);
			this.textPort.TabIndex = 2;
			this.textPort.GotFocus += new System.EventHandler(this.OnGotFocus);
			this.textPort.LostFocus += new System.EventHandler(this.OnLostFocus);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(124, 128);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 22);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.OnCancel);
			// 
			// ComPortDlg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.textPort);
			this.Controls.Add(this.labelPort);
			this.Controls.Add(this.textIPAddress);
			this.Controls.Add(this.labelIPAddress);
			this.Controls.Add(this.cbComPort);
			this.Controls.Add(this.labelComPort);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "ComPortDlg";
			this.Text = "Comm Port";
			this.ResumeLayout(false);

		}
		#endregion

		// EVENT HANDLERS

		// when a text box gets focus, enable the input panel
		private void OnGotFocus(object sender, System.EventArgs e)
		{
			this.inputPanel1.Enabled = true;
		}

		private void OnLostFocus(object sender, System.EventArgs e)
		{
			this.inputPanel1.Enabled = false;
		}

		private void OnOk(object sender, System.EventArgs e)
		{
			DialogResult = System.Windows.Forms.DialogResult.OK;
		}

		private void OnCancel(object sender, System.EventArgs e)
		{
			DialogResult = System.Windows.Forms.DialogResult.Cancel;
		}

	}
}
