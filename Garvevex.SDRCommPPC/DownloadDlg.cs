/*
 * Runs a log download and then its conversion as a step machine polled by a form timer, so the UI
 * stays responsive while the LogDownload and LogConvert workers run. The caller sets the public
 * fields before showing the dialog. Each tick reads the worker for the current step, updates the
 * bar and labels, and advances step. Complete reports errors, copies converter.LogEntries and
 * closes with OK; the Cancel button stops both workers and closes with Cancel.
 */
using System;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using System.IO;
using Garvevex.SDRComm;
namespace Garvevex.SDRCommPPC
{
	public class DownloadDlg : System.Windows.Forms.Form
	{
		/// <summary>
		/// Output path, by default log.csv in the Personal folder; without CSV export the raw
		/// download is written here directly.
		/// </summary>
		public string FileName = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\log.csv";
		public EDownloadSpans Span = EDownloadSpans.WHOLE_LOG;
		public System.DateTime StartTime = new System.DateTime(0);
		public System.DateTime EndTime = new System.DateTime(0);
		public bool RealDownload = true;

		public EDownloadContents Content = EDownloadContents.DATA;
		public bool ExportToCSV = true;
		public EExportFormats Format = EExportFormats.GROUP_CSV;
		public bool SeparateDateTime = false;
		public bool ConvertToLogEntryCollection = true;

		public LogEntryCollection LogEntries;

		public bool Connected = false;

		SDRCore sdrCore;
		enum ESteps {InitDownload,WaitForDownloadStart,Downloading,InitConvert,WaitForConvertStart,Converting,Complete,Cancel};
		ESteps step = ESteps.InitDownload;
		LogDownload downloader;
		LogConvert converter;

		/// <summary>
		/// Static, so it is shared by all instances; each constructor replaces it with a new Timer.
		/// </summary>
		static Timer progressTimer;

		private System.Windows.Forms.ProgressBar pb;
		private System.Windows.Forms.Label labelStatus;
		private System.Windows.Forms.Label labelFunction;
		private System.Windows.Forms.Button btnCancel;

		public DownloadDlg(SDRCore core)
		{
			InitializeComponent();
			sdrCore = core;
			downloader = new LogDownload(sdrCore.Port);
			converter = new LogConvert();
			progressTimer = new Timer();
			pb.Hide();
		}
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.labelFunction = new System.Windows.Forms.Label();
			this.btnCancel = new System.Windows.Forms.Button();
			this.pb = new System.Windows.Forms.ProgressBar();
			this.labelStatus = new System.Windows.Forms.Label();
			this.SuspendLayout();


			this.labelFunction.Location = new System.Drawing.Point(34, 28);
			this.labelFunction.Name = "labelFunction";
			this.labelFunction.Size = new System.Drawing.Size(172, 20);
			this.labelFunction.Text = "Downloading log...";
			this.labelFunction.TextAlign = System.Drawing.ContentAlignment.TopCenter;

			this.btnCancel.Location = new System.Drawing.Point(84, 152);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 22);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";

			this.btnCancel.Click += new System.EventHandler(this.OnBtnCancel);


			this.pb.Location = new System.Drawing.Point(27, 56);
			this.pb.Name = "pb";
			this.pb.Size = new System.Drawing.Size(188, 20);

			this.labelStatus.Location = new System.Drawing.Point(28, 84);
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new System.Drawing.Size(188, 20);
			this.labelStatus.Text = "Complete: 0/0k";
			this.labelStatus.TextAlign = System.Drawing.ContentAlignment.TopCenter;

			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 294);
			this.ControlBox = false;
			this.Controls.Add(this.labelStatus);
			this.Controls.Add(this.pb);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.labelFunction);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DownloadDlg";
			this.Text = "Download Log";
			this.Load += new System.EventHandler(this.OnFormLoad);



			this.ResumeLayout(false);

		}




		private void OnFormLoad(object sender, System.EventArgs e)
		{

			//start timer
			progressTimer.Tick += new EventHandler(TimerEventProcessor);
			progressTimer.Interval = 500;
			progressTimer.Enabled = true;
			pb.Show();
		}

		private void OnBtnCancel(object sender, System.EventArgs e)
		{

			//set abort flag
			
			progressTimer.Enabled = false;
			step = ESteps.Cancel;
			labelFunction.Text = "Cancelling...";
			// Repaints the Cancelling label before the Cancel calls, which run on the UI thread
			// under a wait cursor.
			Cursor.Current = Cursors.WaitCursor;
			this.Update();
			downloader.Cancel();
			converter.Cancel();
			// The temporary download goes with the cancelled download
			try
			{
				if (downloader.FileName != FileName)
					File.Delete(downloader.FileName);
			}
			catch
			{
			}
			Cursor.Current = Cursors.Default;
			this.DialogResult = DialogResult.Cancel;
		}

		private void TimerEventProcessor(Object myObject, EventArgs myEventArgs)
		{
			// Disarmed for the whole tick so a slow step or a MessageBox cannot cause re-entrant
			// ticks; it is re-enabled at the end unless the machine reached Complete.
			progressTimer.Enabled = false;
			// Raised for the tick and restored on both exits.
			System.Threading.ThreadPriority savedPri = System.Threading.Thread.CurrentThread.Priority;
			System.Threading.Thread.CurrentThread.Priority = System.Threading.ThreadPriority.Highest;
			switch (step)
			{
				case ESteps.InitDownload:
					//initialize
					labelFunction.Text = "Initializing download...";
					pb.Minimum = 0;
					//compute temporary file for the log
					downloader.FileName = System.IO.Path.GetTempFileName();
					if (ExportToCSV == false)
					{
						File.Delete(downloader.FileName);
						downloader.FileName = FileName;
					}
					downloader.Span = Span;
					downloader.StartTime = StartTime;
					downloader.EndTime = EndTime;
					downloader.RealDownload = RealDownload;
					//start download in new thread
					downloader.Start();
					step = ESteps.WaitForDownloadStart;
					
					break;
				case ESteps.WaitForDownloadStart:
					//wait until we know the file size
					if (downloader.FileSize > 0)
					{
						labelFunction.Text = "Downloading log...";
						// The bar counts kilobytes: a 25,300-byte file gives 25 + 1 = 26, and the
						// + 1 keeps the maximum at least 1 and covers the remainder.
						pb.Maximum = (downloader.FileSize / 1000) + 1;
						this.Update();
						step = ESteps.Downloading;
					}
					else if (downloader.IsDownloading == false)
					{
						step = ESteps.Complete; //no data
					}
					else
					{
						//wait
					}
					break;
				case ESteps.Downloading:
					//show progress
					if (downloader.CurrentPacket >= pb.Minimum && downloader.CurrentPacket <= pb.Maximum)
						pb.Value = downloader.CurrentPacket;
					labelStatus.Text = string.Format("Complete: {0}/{1}k", pb.Value, pb.Maximum);
					this.Update();
					//wait till we are done
					if (downloader.IsDownloading == false)
					{
						// Conversion runs only if CSV output or the in-memory collection is
						// wanted; otherwise the downloaded file is the result.
						if (ExportToCSV == true || ConvertToLogEntryCollection ==true)
						{
							step = ESteps.InitConvert;
						}
						else
						{
							step = ESteps.Complete;
						}
					}
					break;
				case ESteps.InitConvert:
					//start the converter
					labelFunction.Text = "Converting log...";
					this.Update();
					converter.InputFileName = downloader.FileName;
					converter.OutputFileName = FileName;
					converter.Content = Content;
					converter.ExportToCSV = ExportToCSV;
					converter.Format = Format;
					converter.SeparateDateTime = SeparateDateTime;
					converter.ConvertToLogEntryCollection = ConvertToLogEntryCollection;
					Setup cvtSetup = new Setup();
					if (sdrCore.FetchSetup(cvtSetup) == false)
					{
						//no setup available readily so use the most recently cached one (the one that we were using before disconnect).
						cvtSetup = sdrCore.Setup;
					}
					converter.Setup = cvtSetup;
					// A header is written only for CSV export, and any existing output file is
					// overwritten rather than appended to.
					converter.WriteHeader = ExportToCSV;
					converter.AppendToOutputFile = false;
					converter.Start();
					step = ESteps.WaitForConvertStart;
					break;

				case ESteps.WaitForConvertStart:
					//wait until we know the number of lines to convert
					if (converter.TotalLogLines > 0)
					{
                        // The bar still holds the download range, so it is reset before taking the
                        // line count as its new maximum.
                        pb.Minimum = 0;
                        pb.Value = 0;
						pb.Maximum = converter.TotalLogLines;
						this.Update();
						step = ESteps.Converting;
					}
					else if (converter.IsConverting == false)
					{
						step = ESteps.Complete; //no data
					}
					else
					{
						//wait
					}
					break;

				case ESteps.Converting:
					//show progress
					if (converter.CurrentLogLine >= pb.Minimum && converter.CurrentLogLine <= pb.Maximum)
						pb.Value = converter.CurrentLogLine;
					labelStatus.Text = string.Format("Converting {0} of {1}", pb.Value, pb.Maximum);
					this.Update();
					//wait till we are done
					if (converter.IsConverting == false)
					{
						step = ESteps.Complete;
					}
					break;

				case ESteps.Complete:
					labelFunction.Text = "Complete.";
					// Connected is set only when the download reported no error; a conversion
					// error is shown but does not change it.
					if (downloader.Error == true)
					{
						MessageBox.Show(downloader.ErrorDescription, "SDRComm", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
					}
					else
					{
						this.Connected = true;
					}
					if (ExportToCSV == true || ConvertToLogEntryCollection == true)
					{
						LogEntries = converter.LogEntries;
						if (converter.Error == true)
						{
							MessageBox.Show(converter.ErrorDescription, "SDRComm", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
						}
						//delete temp file
						try
						{
							// Deletes the temporary file the converter read, not the raw download kept
							// without CSV export; a failed delete is ignored.
							if (downloader.FileName != FileName)
								File.Delete(downloader.FileName);
						}
						catch
						{
						}
					}
					// Setting DialogResult closes the modal dialog; the return skips re-enabling
					// the timer so no further ticks run.
					this.DialogResult = DialogResult.OK;

					System.Threading.Thread.CurrentThread.Priority = savedPri;
					
					return;
			}
			progressTimer.Enabled = true;
			System.Threading.Thread.CurrentThread.Priority = savedPri;
			sdrCore.SystemIdleTimerReset();
		}


	}
}
