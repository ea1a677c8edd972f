/*
 * Edits the gate area, whether it is fixed and the rating table type in sdrCore.Setup. It also
 * moves a rating table between the logger and a text file of x,y pairs. SetContent loads the
 * controls from the setup and Changed compares them back, treating unparsable text as a change.
 * Sending reads a file, confirms the pair count with the user, then deletes the logger's table
 * before sending the new one; getting writes the logger's table out one pair per line.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using Garvevex.SDRComm;
using System.IO;

namespace Garvevex.SDRCommPPC
{
	/// <summary>
	/// Summary description for MoreDischargeDlg.
	/// </summary>
	public class MoreDischargeDlg : System.Windows.Forms.Form
	{
		private Garvevex.SDRComm.SDRCore sdrCore;
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel;
		internal System.Windows.Forms.Label labelGateArea;
		internal System.Windows.Forms.TextBox textGateArea;
		internal System.Windows.Forms.CheckBox checkGateAreaFixed;
		internal System.Windows.Forms.Label labelRatingTableType;
		internal System.Windows.Forms.ComboBox cbTableType;
		internal System.Windows.Forms.Button btnSendTable;
		internal System.Windows.Forms.Button btnGetTable;
		private System.Windows.Forms.MainMenu mainMenu1;

		// PUB FUNCS and PROS
		public MoreDischargeDlg(Garvevex.SDRComm.SDRCore core)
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
			this.inputPanel = new Microsoft.WindowsCE.Forms.InputPanel();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.textGateArea = new System.Windows.Forms.TextBox();
			this.labelGateArea = new System.Windows.Forms.Label();
			this.checkGateAreaFixed = new System.Windows.Forms.CheckBox();
			this.labelRatingTableType = new System.Windows.Forms.Label();
			this.cbTableType = new System.Windows.Forms.ComboBox();
			this.btnSendTable = new System.Windows.Forms.Button();
			this.btnGetTable = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// textGateArea
			// 
			this.textGateArea.Location = new System.Drawing.Point(116, 28);
			this.textGateArea.Name = "textGateArea";
			this.textGateArea.Size = new System.Drawing.Size(120, 21);
			this.textGateArea.TabIndex = 5;
			this.textGateArea.GotFocus += new System.EventHandler(this.OnGotFocus);
			this.textGateArea.Validating += new System.ComponentModel.CancelEventHandler(this.ValidatePositive);
			// 
			// labelGateArea
			// 
			this.labelGateArea.Location = new System.Drawing.Point(8, 32);
			this.labelGateArea.Name = "labelGateArea";
			this.labelGateArea.Size = new System.Drawing.Size(104, 20);
			this.labelGateArea.Text = "Gate area (sq ft):";
			this.labelGateArea.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// checkGateAreaFixed
			// 
			this.checkGateAreaFixed.Location = new System.Drawing.Point(64, 8);
			this.checkGateAreaFixed.Name = "checkGateAreaFixed";
			this.checkGateAreaFixed.Size = new System.Drawing.Size(112, 20);
			this.checkGateAreaFixed.TabIndex = 4;
			this.checkGateAreaFixed.Text = "Gate area fixed";
			this.checkGateAreaFixed.CheckStateChanged += new System.EventHandler(this.OnCheckGateAreaFixed);
			// 
			// labelRatingTableType
			// 
			this.labelRatingTableType.Location = new System.Drawing.Point(8, 56);
			this.labelRatingTableType.Name = "labelRatingTableType";
			this.labelRatingTableType.Size = new System.Drawing.Size(104, 20);
			this.labelRatingTableType.Text = "Rating table type:";
			this.labelRatingTableType.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// cbTableType
			// 
			this.cbTableType.Items.Add("Linear");
			this.cbTableType.Items.Add("LogLinear");
			this.cbTableType.Items.Add("LinearLog");
			this.cbTableType.Items.Add("Log");
			this.cbTableType.Location = new System.Drawing.Point(116, 52);
			this.cbTableType.Name = "cbTableType";
			this.cbTableType.Size = new System.Drawing.Size(120, 22);
			this.cbTableType.TabIndex = 2;
			// 
			// btnSendTable
			// 
			this.btnSendTable.Location = new System.Drawing.Point(41, 80);
			this.btnSendTable.Name = "btnSendTable";
			this.btnSendTable.Size = new System.Drawing.Size(76, 22);
			this.btnSendTable.TabIndex = 1;
			this.btnSendTable.Text = "Send Table";
			this.btnSendTable.Click += new System.EventHandler(this.OnBtnSendRatingTable);
			// 
			// btnGetTable
			// 
			this.btnGetTable.Location = new System.Drawing.Point(123, 80);
			this.btnGetTable.Name = "btnGetTable";
			this.btnGetTable.Size = new System.Drawing.Size(76, 22);
			this.btnGetTable.TabIndex = 0;
			this.btnGetTable.Text = "Get Table";
			this.btnGetTable.Click += new System.EventHandler(this.OnBtnGetRatingTable);
			// 
			// MoreDischargeDlg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.btnGetTable);
			this.Controls.Add(this.btnSendTable);
			this.Controls.Add(this.cbTableType);
			this.Controls.Add(this.labelRatingTableType);
			this.Controls.Add(this.checkGateAreaFixed);
			this.Controls.Add(this.textGateArea);
			this.Controls.Add(this.labelGateArea);
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "MoreDischargeDlg";
			this.Text = "More Discharge";
			this.ResumeLayout(false);

		}
		#endregion

		// PUB FUNCS and PROS

		public void SetContent()
		{
			checkGateAreaFixed.Checked = sdrCore.Setup.FixedGateArea;
			textGateArea.Text = sdrCore.Setup.GateArea.ToString();
			// The combo index is the enum's numeric value, so this relies on the enum order
			// matching the items added in InitializeComponent: 0 Linear, 1 LogLinear, 2 LinearLog,
			// 3 Log.
			cbTableType.SelectedIndex = (int) sdrCore.Setup.RatingTableType;
		}

		public bool Changed()
		{
			bool changes = false;

			try
			{
				// Any differing field makes the result true; a gate area that Convert.ToSingle
				// cannot parse throws and is caught below as a change.
				if (checkGateAreaFixed.Checked != sdrCore.Setup.FixedGateArea ||
					Convert.ToSingle(textGateArea.Text) != sdrCore.Setup.GateArea ||
					cbTableType.SelectedIndex != (int) sdrCore.Setup.RatingTableType)
				{
					changes = true;
				}
			}
			catch
			{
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

		// send current rating table to SDR
		private void OnBtnSendRatingTable(object sender, System.EventArgs e)
		{
			// prompt user to select file to open
			OpenFileDialog fileDlg = new OpenFileDialog();
			DialogResult result = fileDlg.ShowDialog();

			// send file to DataLogger
			if (result == DialogResult.OK)
			{
				// open input file
				StreamReader reader = null;
				string[] elements = null;
				// Each row is one pair, with x in column 0 and y in column 1, and only the first
				// numElements rows are sent.
				float[,] array = new float[50,2];	// max 50 elements in array
				int numElements = 0;

				// read file and sends its lines
				try
				{
					char[] sep = new char[2];
					sep[0] = ',';
					sep[1] = '\n';
					reader = new StreamReader(fileDlg.FileName, System.Text.Encoding.ASCII);
					string fileContents = reader.ReadToEnd();
					// Splitting on both comma and newline flattens the file into one list that
					// alternates x and y, so the two separators are interchangeable.
					elements = fileContents.Split(sep);

					// put array elements into array for sending
					for (int i=0; i<elements.Length; i++)
					{
						// Reading stops at the first empty element, normally the one after a
						// trailing newline; anything after a blank line is dropped too.
						if (elements[i].Length <= 0)
							break;		// skip last bogus element
						// Example: 1.0,2.0 newline 3.0,4.0 newline splits into 1.0, 2.0, 3.0, 4.0
						// and an empty string; i=0 and 1 fill row 0, i=2 and 3 fill row 1,
						// numElements ends at 2 and i=4 breaks. An x with no following y is stored
						// but not counted.
						array[i/2, i%2] = Convert.ToSingle(elements[i]);	// every even element is an x value; every odd an y value
						if (i % 2 > 0)
							numElements++;	// count the pairs
					}
				}
				catch (System.Exception except)
				{
					System.Windows.Forms.MessageBox.Show("An error occurred interpreting file: " + except.ToString(), "SDRComm");
					if (reader != null)
						reader.Close();
					// Any parse or file error ends the handler before the logger is contacted.
					return;
				}

				reader.Close();
				// prompt user to continue
				string strMessage = String.Format("{0} element pairs will be loaded. Press OK to continue, otherwise, press Cancel.", numElements.ToString());
				if (DialogResult.OK == MessageBox.Show(strMessage, "SDRComm", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1))
				{
					// delete current table and send the new one
					Cursor.Current = Cursors.WaitCursor;
					bool success = false;


					// The && short-circuits, so SendRatingTable runs only when DeleteRatingTable
					// reports success; either one reporting false leads to the error message.
					if (sdrCore.DeleteRatingTable() && sdrCore.SendRatingTable(array, numElements))
					{
						success = true;
					}

					Cursor.Current = Cursors.Default;

					if (success)
						MessageBox.Show("Rating table loaded successfully.", "SDRComm");
					else
						MessageBox.Show("An error occurred loading new rating table.", "SDRComm");
				}
			}
		}

		// get current rating table from SDR and store in a file
		private void OnBtnGetRatingTable(object sender, System.EventArgs e)
		{
			// prompt user to select file to save to
			SaveFileDialog fileDlg = new SaveFileDialog();
			DialogResult result = fileDlg.ShowDialog();

			// save table from DataLogger to file
			if (result == DialogResult.OK)
			{
				// check if user is trying to save to existing file
				if (System.IO.File.Exists(fileDlg.FileName))
				{
					// ask if they are sure
					result = System.Windows.Forms.MessageBox.Show("Are you sure you want to overwrite the file?", "SDRComm",
						MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
					if (result == System.Windows.Forms.DialogResult.Cancel)
						return;
				}

				StreamWriter writer = null;
				Cursor.Current = Cursors.WaitCursor;

				// open file
				try
				{
					float[,] array;
					int numElements;

					// get the rating table from the DataLogger
					if (sdrCore.GetRatingTable(out array, out numElements))
					{
						writer = new StreamWriter(fileDlg.FileName, false, System.Text.Encoding.ASCII);	// overwrite any existing file
						for (int i=0; i<numElements; i++)
						{
							// Pairs are written as x, y on one line each, which is the same comma
							// and newline layout the send handler splits on.
							writer.WriteLine("{0}, {1}", array[i, 0], array[i, 1]);	// separate each pair by a new line
						}
					}
					else
					{
						// the file is left as it was
						Cursor.Current = Cursors.Default;
						System.Windows.Forms.MessageBox.Show("An error occurred getting the rating table.", "SDRComm",
							MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
						return;
					}
					writer.Flush();
					writer.Close();
				}
				catch (System.Exception except)
				{
					Cursor.Current = Cursors.Default;
					System.Windows.Forms.MessageBox.Show("An error occurred getting the rating table: " + except.ToString(), "SDRComm", 
						MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
					if (writer != null)
						writer.Close();
					return;
				}

				Cursor.Current = Cursors.Default;
				System.Windows.Forms.MessageBox.Show("The rating table has been saved.", "SDRComm");
			}
		}

		// enable gate area text box when check box is checked
		private void OnCheckGateAreaFixed(object sender, System.EventArgs e)
		{
			textGateArea.Enabled = checkGateAreaFixed.Checked;
		}

		// validation routine for text boxes (to ensure only positive numbers are typed in)
		private void ValidatePositive(object sender, System.ComponentModel.CancelEventArgs e)
		{
			float value = -1;

			e.Cancel = false;
			TextBox textbox = (TextBox) sender;

			// Text reading Disconnected passes without parsing or a message.
			if (textbox.Text == "Disconnected")
				return;

			try
			{
				value = Convert.ToSingle(textbox.Text);
			}
			catch
			{
				e.Cancel = true;
			}

			// value stays -1 when parsing fails, so this also catches bad text; for example 0 or
			// -2 cancel and 0.5 passes, and either way only one message is shown.
			if (value <= 0)
				e.Cancel = true;

			if (e.Cancel)
			{
				MessageBox.Show("Value must be greater than 0. ", "SDRComm");
			}

		}

	}
}
