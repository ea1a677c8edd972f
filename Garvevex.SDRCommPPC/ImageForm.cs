/*
 * Holds three 32-pixel picture boxes, exposed as internal fields, whose check, question-mark and
 * red-X images are loaded from this form's resources and stretched to fit.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Garvevex.SDRCommPPC
{
	public class ImageForm : System.Windows.Forms.Form
	{
		internal System.Windows.Forms.PictureBox pbQuestionMark;
		internal System.Windows.Forms.PictureBox pbRedX;
		internal System.Windows.Forms.PictureBox pbCheckBox;

		public ImageForm()
		{
			InitializeComponent();
		}

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}
		#endregion

		#region InitializeComponent
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImageForm));
			this.pbCheckBox = new System.Windows.Forms.PictureBox();
			this.pbQuestionMark = new System.Windows.Forms.PictureBox();
			this.pbRedX = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// pbCheckBox
			// 
			this.pbCheckBox.Image = ((System.Drawing.Image)(resources.GetObject("pbCheckBox.Image")));
			this.pbCheckBox.Location = new System.Drawing.Point(16, 24);
			this.pbCheckBox.Name = "pbCheckBox";
			this.pbCheckBox.Size = new System.Drawing.Size(32, 32);
			this.pbCheckBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// pbQuestionMark
			// 
			this.pbQuestionMark.Image = ((System.Drawing.Image)(resources.GetObject("pbQuestionMark.Image")));
			this.pbQuestionMark.Location = new System.Drawing.Point(16, 64);
			this.pbQuestionMark.Name = "pbQuestionMark";
			this.pbQuestionMark.Size = new System.Drawing.Size(32, 32);
			this.pbQuestionMark.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// pbRedX
			// 
			this.pbRedX.Image = ((System.Drawing.Image)(resources.GetObject("pbRedX.Image")));
			this.pbRedX.Location = new System.Drawing.Point(16, 104);
			this.pbRedX.Name = "pbRedX";
			this.pbRedX.Size = new System.Drawing.Size(32, 32);
			this.pbRedX.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// ImageForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 294);
			this.Controls.Add(this.pbRedX);
			this.Controls.Add(this.pbQuestionMark);
			this.Controls.Add(this.pbCheckBox);
			this.Name = "ImageForm";
			this.Text = "ImageForm";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
