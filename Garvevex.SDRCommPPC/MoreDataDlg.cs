/*
 * Asks how much more data to add, with Day checked by default; the radio buttons are internal so
 * code in the same assembly can read the choice.
 */
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using Garvevex.SDRComm;

namespace Garvevex.SDRCommPPC
{
	/// <summary>
	/// Keeps no result field of its own; the caller reads which internal radio button is checked,
	/// and since all three sit in the form itself only one stays checked.
	/// </summary>
	public class MoreDataDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		internal System.Windows.Forms.RadioButton rbDay;
		internal System.Windows.Forms.RadioButton rbWeek;
		private System.Windows.Forms.Label labelMoreData;
		internal System.Windows.Forms.RadioButton rbMonth;

		public MoreDataDlg()
		{
			InitializeComponent();
		}
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		/// <summary>
		/// Tab order runs opposite to screen order: Month 1, Week 2, Day 3, Cancel 4, Ok 5.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.rbDay = new System.Windows.Forms.RadioButton();
			this.rbWeek = new System.Windows.Forms.RadioButton();
			this.rbMonth = new System.Windows.Forms.RadioButton();
			this.labelMoreData = new System.Windows.Forms.Label();
			this.SuspendLayout();


			this.btnOk.Location = new System.Drawing.Point(44, 160);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(72, 22);
			this.btnOk.TabIndex = 5;
			this.btnOk.Text = "Ok";

			this.btnOk.Click += new System.EventHandler(this.OnBtnOk);

			this.btnCancel.Location = new System.Drawing.Point(124, 160);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 22);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";

			this.btnCancel.Click += new System.EventHandler(this.OnBtnCancel);


			this.rbDay.Checked = true;
			this.rbDay.Location = new System.Drawing.Point(89, 68);
			this.rbDay.Name = "rbDay";
			this.rbDay.Size = new System.Drawing.Size(63, 20);
			this.rbDay.TabIndex = 3;
			this.rbDay.Text = "Day";

			this.rbWeek.Location = new System.Drawing.Point(89, 92);
			this.rbWeek.Name = "rbWeek";
			this.rbWeek.Size = new System.Drawing.Size(63, 20);
			this.rbWeek.TabIndex = 2;
			this.rbWeek.Text = "Week";

			this.rbMonth.Location = new System.Drawing.Point(89, 116);
			this.rbMonth.Name = "rbMonth";
			this.rbMonth.Size = new System.Drawing.Size(63, 20);
			this.rbMonth.TabIndex = 1;
			this.rbMonth.Text = "Month";

			this.labelMoreData.Location = new System.Drawing.Point(22, 28);
			this.labelMoreData.Name = "labelMoreData";
			this.labelMoreData.Size = new System.Drawing.Size(196, 20);
			this.labelMoreData.Text = "Amount of additional data to add:";

			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 294);
			this.Controls.Add(this.labelMoreData);
			this.Controls.Add(this.rbMonth);
			this.Controls.Add(this.rbWeek);
			this.Controls.Add(this.rbDay);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MoreDataDlg";
			this.Text = "More Data";




			this.ResumeLayout(false);

		}


		/// <summary>
		/// Setting DialogResult closes the modal dialog with OK, leaving the radio buttons as they
		/// were for the caller to read.
		/// </summary>
		private void OnBtnOk(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.OK;
		}

		private void OnBtnCancel(object sender, System.EventArgs e)
		{
			// Closes the dialog with Cancel.
			DialogResult = DialogResult.Cancel;
		}
	}
}
