/*
 * A modal prompt for one typed value. Ok and Cancel set DialogResult, which closes the form, and
 * textValue is internal so code in the same assembly can read what was entered. The on-screen
 * input panel shows while the text box has focus and hides when it loses focus.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace Garvevex.SDRCommPPC
{
	/// <summary>
	/// Summary description for GetValueDlg.
	/// </summary>
	public class GetValueDlg : System.Windows.Forms.Form
	{
		internal System.Windows.Forms.Button btnCancel;
		internal System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.MainMenu mainMenu1;
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
		internal System.Windows.Forms.TextBox textValue;
		internal System.Windows.Forms.Label labelValue;

		public GetValueDlg()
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GetValueDlg));
			this.btnOk = new System.Windows.Forms.Button();
			this.labelValue = new System.Windows.Forms.Label();
			this.btnCancel = new System.Windows.Forms.Button();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
			this.textValue = new System.Windows.Forms.TextBox();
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
			// labelValue
			// 
			this.labelValue.Location = new System.Drawing.Point(12, 32);
			this.labelValue.Name = "labelValue";
			this.labelValue.Size = new System.Drawing.Size(96, 20);
			this.labelValue.Text = "Enter value:";
			this.labelValue.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(124, 128);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 22);
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.OnCancel);
			// 
			// textValue
			// 
			this.textValue.Location = new System.Drawing.Point(112, 28);
			this.textValue.Name = "textValue";
			this.textValue.Size = new System.Drawing.Size(108, 21);
			this.textValue.TabIndex = 0;
			this.textValue.GotFocus += new System.EventHandler(this.OnGotFocus);
			this.textValue.LostFocus += new System.EventHandler(this.OnLostFocus);
			// 
			// GetValueDlg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.textValue);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.labelValue);
			this.Controls.Add(this.btnOk);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "GetValueDlg";
			this.Text = "SDRComm";
			this.ResumeLayout(false);

		}
		#endregion

		// EVENT HANDLERS

		// when text box gets focus, enable the input panel
		private void OnGotFocus(object sender, System.EventArgs e)
		{
			this.inputPanel1.Enabled = true;
		}

		private void OnLostFocus(object sender, System.EventArgs e)
		{
			// Hides the input panel again once focus leaves the text box, for example when a
			// button is tapped.
			this.inputPanel1.Enabled = false;
		}

		// configure DialogResult on these buttons for ease of use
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
