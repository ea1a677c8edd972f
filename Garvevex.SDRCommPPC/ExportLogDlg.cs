/*
 * Collects the options for exporting a log to a text file, restores and saves them under a
 * per-user registry key, and passes them to a DownloadDlg that performs the transfer. The
 * constructor fills in defaults first, then replaces each one with its stored registry value,
 * writing the default back wherever no value exists yet. The Download button checks the target
 * directory, saves the current choices, configures the DownloadDlg, confirms any overwrite and
 * maps the span choice to EDownloadSpans. It then runs the download modally and afterwards may
 * show a graph or open the file. The span handler keeps the date pickers enabled only where the
 * chosen span uses them, and the browse button sets the directory and file name together.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Diagnostics;
using Microsoft.Win32;

using Garvevex.SDRComm;

namespace Garvevex.SDRCommPPC
{
    public class ExportLogDlg : System.Windows.Forms.Form
    {
        /// <summary>
        /// Shared core object that supplies the registry key and value names, the station name, the
        /// default directory and the clock offset. It is passed in by the caller and is not
        /// disposed here.
        /// </summary>
        SDRCore   sdrCore;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label labelDownload;
        private System.Windows.Forms.DateTimePicker dtpStartTime;
        private System.Windows.Forms.Label labelStartTime;
        private System.Windows.Forms.Label labelEndTime;
        private System.Windows.Forms.DateTimePicker dtpEndTime;
        private System.Windows.Forms.Label labelFileName;
        private System.Windows.Forms.TextBox textFileName;
        private System.Windows.Forms.Button btnDownload;
        private System.Windows.Forms.ComboBox cbContent;
        private System.Windows.Forms.Label labelContent;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.Button btnBrowse;
        private System.Windows.Forms.Label labelDir;
        private System.Windows.Forms.CheckBox checkOpen;
        private System.Windows.Forms.CheckBox checkDisplayGraph;
        private System.Windows.Forms.TextBox textDir;
        private System.Windows.Forms.Label labelFormat;
        private System.Windows.Forms.ComboBox cbFormat;
        private System.Windows.Forms.CheckBox checkSeparateDateTime;
        private System.Windows.Forms.ComboBox cbDownload;

        /// <summary>
        /// The order matters: controls must exist before defaults are assigned, and defaults must
        /// be set before the registry block so that missing values can be seeded from them.
        /// </summary>
        public ExportLogDlg(SDRCore sdrCore)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            this.sdrCore = sdrCore;

            // Selecting index 0 raises SelectedIndexChanged, which is already wired to
            // OnSpanChange, so both date pickers start disabled. These indexes are also the values
            // written to the registry when nothing is stored.
            cbDownload.SelectedIndex = 0;
            cbContent.SelectedIndex = 0;
            cbFormat.SelectedIndex = 0;

            // The default window is the 24 hours before the dialog opens; opening it at 10:00
            // gives 10:00 the previous day as the start and 10:00 today as the end.
            TimeSpan dayTimeSpan = new TimeSpan(24, 0, 0);
            dtpStartTime.Format = DateTimePickerFormat.Custom;
            // The custom format replaces the Short format set in InitializeComponent, so the
            // picker shows the time down to seconds.
            dtpStartTime.CustomFormat = "MM/dd/yyyy HH:mm:ss";
            dtpStartTime.Value = DateTime.Now - dayTimeSpan;

            dtpEndTime.Format = DateTimePickerFormat.Custom;
            dtpEndTime.CustomFormat = "MM/dd/yyyy HH:mm:ss";
            dtpEndTime.Value = DateTime.Now;

            //create default file name
            DateTime  now = DateTime.Now;
            // An empty station name falls back to "SDR" so the file name never starts with a
            // space.
            string    stationName = sdrCore.Setup.StationName;

            if (stationName.Length == 0)
                stationName = "SDR";

            // The year is padded to four digits and the month and day to two, so month 3 becomes
            // "03", and the name always ends in ".txt".
            textFileName.Text = string.Format("{0} {1}-{2}-{3}.txt", stationName, now.Year.ToString("0000"), now.Month.ToString("00"), now.Day.ToString("00"));

            //initial default directory info
            textDir.Text      =  "\\My Documents\\" + sdrCore.strDefaultDir;

            // The key is opened writable because missing values are written back below. If the key
            // does not exist, OpenSubKey returns null and the form keeps all of its defaults.
            RegistryKey registry = Registry.CurrentUser.OpenSubKey(sdrCore.strRegKey, true);

            if (registry != null)
            {
                //check for empty value
                if (registry.GetValue(sdrCore.strDownloadSpanKey) == null)
                    registry.SetValue(sdrCore.strDownloadSpanKey, cbDownload.SelectedIndex);

                // The int cast relies on the value having been stored as an integer, which is how
                // both this constructor and OnBtnDownload write it.
                cbDownload.SelectedIndex = (int)registry.GetValue(sdrCore.strDownloadSpanKey);

                //check for empty value
                if (registry.GetValue(sdrCore.strDownloadStartTimeKey) == null)
                    registry.SetValue(sdrCore.strDownloadStartTimeKey, Convert.ToString(dtpStartTime.Value));

                // Times are saved with Convert.ToString and read back with Convert.ToDateTime,
                // both using the current culture, so the stored text parses only while that
                // culture is unchanged.
                dtpStartTime.Value = Convert.ToDateTime(registry.GetValue(sdrCore.strDownloadStartTimeKey));

                //check for empty value
                if (registry.GetValue(sdrCore.strDownloadEndTimeKey) == null)
                    registry.SetValue(sdrCore.strDownloadEndTimeKey, Convert.ToString(dtpEndTime.Value));

                dtpEndTime.Value = Convert.ToDateTime(registry.GetValue(sdrCore.strDownloadEndTimeKey));

                //check for empty value
                if (registry.GetValue(sdrCore.strDefaultDirKey) == null)
                    registry.SetValue(sdrCore.strDefaultDirKey, textDir.Text);

                // A stored directory replaces the "\My Documents\" default that was built from
                // strDefaultDir.
                textDir.Text     = (string)registry.GetValue(sdrCore.strDefaultDirKey);

                //check for empty value
                if (registry.GetValue(sdrCore.strDownloadContentIdxKey) == null)
                    registry.SetValue(sdrCore.strDownloadContentIdxKey, cbContent.SelectedIndex);

                cbContent.SelectedIndex = (int)registry.GetValue(sdrCore.strDownloadContentIdxKey);


                //check for empty value
                if (registry.GetValue(sdrCore.strDownloadFormatIdxKey) == null)
                    registry.SetValue(sdrCore.strDownloadFormatIdxKey, cbFormat.SelectedIndex);

                // The format index is restored like the others; the three check boxes below are
                // stored as 0 or 1 and turned back into booleans.
                cbFormat.SelectedIndex = (int)registry.GetValue(sdrCore.strDownloadFormatIdxKey);

                //check for empty value
                if (registry.GetValue(sdrCore.strSeparateDateTimeKey) == null)
                    registry.SetValue(sdrCore.strSeparateDateTimeKey, Convert.ToInt32(checkSeparateDateTime.Checked));

                //set check status
                checkSeparateDateTime.Checked = Convert.ToBoolean(registry.GetValue(sdrCore.strSeparateDateTimeKey));

                //check for empty value
                if (registry.GetValue(sdrCore.strOpenAfterDownloadKey) == null)
                    registry.SetValue(sdrCore.strOpenAfterDownloadKey, Convert.ToInt32(checkOpen.Checked));

                //set check status
                checkOpen.Checked = Convert.ToBoolean(registry.GetValue(sdrCore.strOpenAfterDownloadKey));

                //check for empty value
                if (registry.GetValue(sdrCore.strDisplayAfterDownloadKey) == null)
                    registry.SetValue(sdrCore.strDisplayAfterDownloadKey, Convert.ToInt32(checkDisplayGraph.Checked));

                //set check status
                checkDisplayGraph.Checked = Convert.ToBoolean(registry.GetValue(sdrCore.strDisplayAfterDownloadKey));

                // The key is closed only on this path; when it could not be opened there is
                // nothing to close.
                registry.Close();
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region Windows Forms Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            dtpStartTime = new System.Windows.Forms.DateTimePicker();
            btnCancel = new System.Windows.Forms.Button();
            labelDownload = new System.Windows.Forms.Label();
            cbDownload = new System.Windows.Forms.ComboBox();
            labelStartTime = new System.Windows.Forms.Label();
            labelEndTime = new System.Windows.Forms.Label();
            dtpEndTime = new System.Windows.Forms.DateTimePicker();
            labelFileName = new System.Windows.Forms.Label();
            textFileName = new System.Windows.Forms.TextBox();
            btnDownload = new System.Windows.Forms.Button();
            cbContent = new System.Windows.Forms.ComboBox();
            labelContent = new System.Windows.Forms.Label();
            mainMenu1 = new System.Windows.Forms.MainMenu();
            btnBrowse = new System.Windows.Forms.Button();
            textDir = new System.Windows.Forms.TextBox();
            labelDir = new System.Windows.Forms.Label();
            checkOpen = new System.Windows.Forms.CheckBox();
            checkDisplayGraph = new System.Windows.Forms.CheckBox();
            labelFormat = new System.Windows.Forms.Label();
            cbFormat = new System.Windows.Forms.ComboBox();
            checkSeparateDateTime = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // dtpStartTime
            // 
            dtpStartTime.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            dtpStartTime.Location = new System.Drawing.Point(72, 28);
            dtpStartTime.MaxDate = new System.DateTime(9990, 12, 31, 0, 0, 0, 0);
            dtpStartTime.Name = "dtpStartTime";
            dtpStartTime.Size = new System.Drawing.Size(164, 22);
            dtpStartTime.TabIndex = 19;
            dtpStartTime.Value = new System.DateTime(2011, 4, 7, 0, 0, 0, 0);
            // 
            // btnCancel
            // 
            btnCancel.Location = new System.Drawing.Point(124, 248);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(72, 22);
            btnCancel.TabIndex = 18;
            btnCancel.Text = "Cancel";
            btnCancel.Click += new System.EventHandler(this.OnBtnCancel);
            // 
            // labelDownload
            // 
            labelDownload.Location = new System.Drawing.Point(4, 4);
            labelDownload.Name = "labelDownload";
            labelDownload.Size = new System.Drawing.Size(64, 20);
            labelDownload.Text = "Download:";
            labelDownload.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // cbDownload
            // 
            cbDownload.Items.Add("Since Last");
            cbDownload.Items.Add("Whole log");
            cbDownload.Items.Add("\"Start time\" to \"End time\"");
            cbDownload.Items.Add("\"Start time\" to end of log");
            cbDownload.Items.Add("Start of log to \"End time\"");
            cbDownload.Items.Add("Last 7 days");
            cbDownload.Items.Add("Last 30 days");
            cbDownload.Items.Add("Year-to-date");
            cbDownload.Location = new System.Drawing.Point(72, 4);
            cbDownload.Name = "cbDownload";
            cbDownload.Size = new System.Drawing.Size(164, 22);
            cbDownload.TabIndex = 16;
            cbDownload.SelectedIndexChanged += new System.EventHandler(this.OnSpanChange);
            // 
            // labelStartTime
            // 
            labelStartTime.Location = new System.Drawing.Point(4, 28);
            labelStartTime.Name = "labelStartTime";
            labelStartTime.Size = new System.Drawing.Size(64, 20);
            labelStartTime.Text = "Start time:";
            labelStartTime.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelEndTime
            // 
            labelEndTime.Location = new System.Drawing.Point(4, 52);
            labelEndTime.Name = "labelEndTime";
            labelEndTime.Size = new System.Drawing.Size(64, 20);
            labelEndTime.Text = "End time:";
            labelEndTime.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // dtpEndTime
            // 
            dtpEndTime.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            dtpEndTime.Location = new System.Drawing.Point(72, 52);
            dtpEndTime.MaxDate = new System.DateTime(9990, 12, 31, 0, 0, 0, 0);
            dtpEndTime.Name = "dtpEndTime";
            dtpEndTime.Size = new System.Drawing.Size(164, 22);
            dtpEndTime.TabIndex = 14;
            dtpEndTime.Value = new System.DateTime(2011, 4, 7, 0, 0, 0, 0);
            // 
            // labelFileName
            // 
            labelFileName.Location = new System.Drawing.Point(4, 76);
            labelFileName.Name = "labelFileName";
            labelFileName.Size = new System.Drawing.Size(64, 20);
            labelFileName.Text = "File name:";
            labelFileName.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // textFileName
            // 
            textFileName.Location = new System.Drawing.Point(72, 76);
            textFileName.Name = "textFileName";
            textFileName.Size = new System.Drawing.Size(132, 21);
            textFileName.TabIndex = 11;
            textFileName.Text = "Garvevex SDR 2005-03-15.csv";
            // 
            // btnDownload
            // 
            btnDownload.Location = new System.Drawing.Point(44, 248);
            btnDownload.Name = "btnDownload";
            btnDownload.Size = new System.Drawing.Size(72, 22);
            btnDownload.TabIndex = 10;
            btnDownload.Text = "Download";
            btnDownload.Click += new System.EventHandler(this.OnBtnDownload);
            // 
            // cbContent
            // 
            cbContent.Items.Add("Data");
            cbContent.Items.Add("Events");
            cbContent.Items.Add("Both");
            cbContent.Location = new System.Drawing.Point(72, 124);
            cbContent.Name = "cbContent";
            cbContent.Size = new System.Drawing.Size(100, 22);
            cbContent.TabIndex = 9;
            // 
            // labelContent
            // 
            labelContent.Location = new System.Drawing.Point(4, 128);
            labelContent.Name = "labelContent";
            labelContent.Size = new System.Drawing.Size(64, 20);
            labelContent.Text = "Content:";
            labelContent.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // btnBrowse
            // 
            btnBrowse.Location = new System.Drawing.Point(208, 76);
            btnBrowse.Name = "btnBrowse";
            btnBrowse.Size = new System.Drawing.Size(28, 22);
            btnBrowse.TabIndex = 7;
            btnBrowse.Text = "...";
            btnBrowse.Click += new System.EventHandler(this.OnBtnBrowse);
            // 
            // textDir
            // 
            textDir.Location = new System.Drawing.Point(72, 100);
            textDir.Name = "textDir";
            textDir.ReadOnly = true;
            textDir.Size = new System.Drawing.Size(164, 21);
            textDir.TabIndex = 5;
            textDir.Text = "\\SDRComm\\";
            // 
            // labelDir
            // 
            labelDir.Location = new System.Drawing.Point(4, 104);
            labelDir.Name = "labelDir";
            labelDir.Size = new System.Drawing.Size(64, 20);
            labelDir.Text = "Directory:";
            labelDir.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // checkOpen
            // 
            checkOpen.Location = new System.Drawing.Point(40, 200);
            checkOpen.Name = "checkOpen";
            checkOpen.Size = new System.Drawing.Size(184, 20);
            checkOpen.TabIndex = 4;
            checkOpen.Text = "Open after download";
            // 
            // checkDisplayGraph
            // 
            checkDisplayGraph.Location = new System.Drawing.Point(40, 224);
            checkDisplayGraph.Name = "checkDisplayGraph";
            checkDisplayGraph.Size = new System.Drawing.Size(184, 20);
            checkDisplayGraph.TabIndex = 3;
            checkDisplayGraph.Text = "Display graph after download";
            // 
            // labelFormat
            // 
            labelFormat.Location = new System.Drawing.Point(4, 152);
            labelFormat.Name = "labelFormat";
            labelFormat.Size = new System.Drawing.Size(64, 20);
            labelFormat.Text = "Format:";
            labelFormat.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // cbFormat
            // 
            cbFormat.Items.Add("Group");
            cbFormat.Items.Add("Flat");
            cbFormat.Location = new System.Drawing.Point(72, 148);
            cbFormat.Name = "cbFormat";
            cbFormat.Size = new System.Drawing.Size(100, 22);
            cbFormat.TabIndex = 2;
            // 
            // checkSeparateDateTime
            // 
            checkSeparateDateTime.Location = new System.Drawing.Point(40, 176);
            checkSeparateDateTime.Name = "checkSeparateDateTime";
            checkSeparateDateTime.Size = new System.Drawing.Size(184, 20);
            checkSeparateDateTime.TabIndex = 0;
            checkSeparateDateTime.Text = "Separate date/time fields";
            // 
            // ExportLogDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(checkSeparateDateTime);
            this.Controls.Add(labelFormat);
            this.Controls.Add(cbFormat);
            this.Controls.Add(checkDisplayGraph);
            this.Controls.Add(checkOpen);
            this.Controls.Add(textDir);
            this.Controls.Add(labelDir);
            this.Controls.Add(btnBrowse);
            this.Controls.Add(labelContent);
            this.Controls.Add(cbContent);
            this.Controls.Add(btnDownload);
            this.Controls.Add(textFileName);
            this.Controls.Add(labelFileName);
            this.Controls.Add(labelEndTime);
            this.Controls.Add(dtpEndTime);
            this.Controls.Add(labelStartTime);
            this.Controls.Add(cbDownload);
            this.Controls.Add(labelDownload);
            this.Controls.Add(btnCancel);
            this.Controls.Add(dtpStartTime);
            this.MaximizeBox = false;
            this.Menu = mainMenu1;
            this.MinimizeBox = false;
            this.Name = "ExportLogDlg";
            this.Text = "Download Log";
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// The size set here is the same 240 by 268 that InitializeComponent assigns, and it is
        /// applied before base.OnLoad raises the Load event.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // Mono takes a desktop menu bar out of the client size set before the window existed
            ClientSize = new Size(240, 268);
            base.OnLoad(e);
        }

        private void OnBtnCancel(object sender, System.EventArgs e)
        {
            // Setting DialogResult on a form shown modally closes it and returns Cancel to the
            // caller.
            DialogResult = DialogResult.Cancel;
        }


        /// <summary>
        /// The steps run in a fixed order: the directory check, saving the settings, configuring
        /// the download, the overwrite check, mapping the span, running the download and then the
        /// follow-up actions. Any early return leaves this dialog open.
        /// </summary>
        private void OnBtnDownload(object sender, System.EventArgs e)
        {
            //verify / create the directory first
            try
            {
                // Because the directory is checked first, a failed creation returns before any
                // setting is saved.
                if (!Directory.Exists(textDir.Text))
                    Directory.CreateDirectory(textDir.Text);
            }
            catch
            {
                //unable to create the directory so inform the user
                MessageBox.Show("Failed creating the specified directory.", "SDRComm", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return;
            }

            //store the data
            RegistryKey registry = Registry.CurrentUser.OpenSubKey(sdrCore.strRegKey, true);

            // Every choice is saved before the download runs, so it is kept even if the user then
            // declines the overwrite or the download fails.
            if (registry != null)
            {
                //store the span
                registry.SetValue(sdrCore.strDownloadSpanKey, cbDownload.SelectedIndex);

                //store the start and end time
                registry.SetValue(sdrCore.strDownloadStartTimeKey, Convert.ToString(dtpStartTime.Value));
                registry.SetValue(sdrCore.strDownloadEndTimeKey,   Convert.ToString(dtpEndTime.Value));

                //store the directory the file will be saved to
                registry.SetValue(sdrCore.strDefaultDirKey, textDir.Text);

                //store the content
                registry.SetValue(sdrCore.strDownloadContentIdxKey, cbContent.SelectedIndex);


                //store the format
                registry.SetValue(sdrCore.strDownloadFormatIdxKey, cbFormat.SelectedIndex);

                //store the separate date and time field option
                registry.SetValue(sdrCore.strSeparateDateTimeKey, Convert.ToInt32(checkSeparateDateTime.Checked));

                //store the open file option
                registry.SetValue(sdrCore.strOpenAfterDownloadKey, Convert.ToInt32(checkOpen.Checked));

                //store the display graph option
                registry.SetValue(sdrCore.strDisplayAfterDownloadKey, Convert.ToInt32(checkDisplayGraph.Checked));

                registry.Close();
            }


            //set up the download dialog
            DownloadDlg downloadLogDlg = new DownloadDlg(sdrCore);

            // The full path is the read-only directory box combined with the editable file name
            // box.
            downloadLogDlg.FileName = Path.Combine(textDir.Text, textFileName.Text);

            //allow the download to commence
            downloadLogDlg.RealDownload = true;

            //the desired content
            downloadLogDlg.Content = (EDownloadContents)cbContent.SelectedIndex;

            // CSV export is switched on whatever format is selected; the format only chooses
            // between the Group and Flat layouts.
            downloadLogDlg.ExportToCSV = true;

            //the desired format
            downloadLogDlg.Format = (EExportFormats)cbFormat.SelectedIndex;

            // The content and format casts assume the combo box order matches the enum order:
            // Data, Events, Both and Group, Flat.
            downloadLogDlg.SeparateDateTime = checkSeparateDateTime.Checked;

            //should we convert this into a log entry collection
            downloadLogDlg.ConvertToLogEntryCollection = checkDisplayGraph.Checked;

            //check to see if the file exist (prompt to overwrite it)
            if (File.Exists(downloadLogDlg.FileName))
            {
                // Answering No disposes the unused download dialog and leaves this form open so
                // the name can be changed.
                if (DialogResult.No == MessageBox.Show("The file specified already exists. Overwrite file?", "SDRComm", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1))
                {
                    downloadLogDlg.Dispose();
                    return;
                }
                else
                {
                    //make sure the file can be opened for writing
                    try
                    {
                        // File.OpenWrite opens an existing file without truncating it, so this
                        // only tests write access; a file locked by another process lands in the
                        // catch.
                        FileStream stream = File.OpenWrite(downloadLogDlg.FileName);

                        stream.Close();
                    }
                    catch
                    {
                        //unable to open the file so inform the user
                        MessageBox.Show("The file specified could not be opened for writing. It may be in use.", "SDRComm", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                        downloadLogDlg.Dispose();
                        return;
                    }
                }
            }

            // Index 1 ("Whole log") has no case and falls to the default. Indices 5 to 7 reuse
            // START_TIME_TO_END_LOG with a computed start, so the start picker is ignored for
            // them.
            switch (cbDownload.SelectedIndex)
            {
                case 0:
                    downloadLogDlg.Span = EDownloadSpans.SINCE_LAST;
                    break;
                case 2:
                    downloadLogDlg.Span         = EDownloadSpans.START_TIME_TO_END_TIME;
                    downloadLogDlg.StartTime    = dtpStartTime.Value;
                    downloadLogDlg.EndTime      = dtpEndTime.Value;
                    break;
                case 3:
                    downloadLogDlg.Span      = EDownloadSpans.START_TIME_TO_END_LOG;
                    downloadLogDlg.StartTime = dtpStartTime.Value;
                    break;
                case 4:
                    downloadLogDlg.Span    = EDownloadSpans.START_LOG_TO_END_TIME;
                    downloadLogDlg.EndTime = dtpEndTime.Value;
                    break;
                case 5:
                    downloadLogDlg.Span      = EDownloadSpans.START_TIME_TO_END_LOG;
                    // The local clock is shifted back by Status.TimeDelta before going back seven
                    // days; with a delta of 2 minutes the start is now minus 7 days and 2 minutes.
                    downloadLogDlg.StartTime = DateTime.Now - sdrCore.Status.TimeDelta - new TimeSpan(7, 0, 0, 0);
                    break;
                case 6:
                    downloadLogDlg.Span      = EDownloadSpans.START_TIME_TO_END_LOG;
                    downloadLogDlg.StartTime = DateTime.Now - sdrCore.Status.TimeDelta - new TimeSpan(30, 0, 0, 0);
                    break;
                case 7:
                    downloadLogDlg.Span      = EDownloadSpans.START_TIME_TO_END_LOG;

                    // The year comes from the shifted clock, so just after midnight on 1 January a
                    // positive delta can give the previous year, and the export then starts at 1
                    // January of that year.
                    int year = (DateTime.Now - sdrCore.Status.TimeDelta).Year;

                    downloadLogDlg.StartTime = new DateTime(year, 1, 1, 0, 0, 0, 0);
                    break;

                default:
                    downloadLogDlg.Span     = EDownloadSpans.WHOLE_LOG;
                    break;
            }

            //run the download
            DialogResult result = downloadLogDlg.ShowDialog();

            // The follow-up actions run only for OK; for any other result this form stays open and
            // only the download dialog is disposed.
            if (result == DialogResult.OK)
            {
                // check to see if download was successful (file exists and has length greater than zero)
                FileInfo fileInfo = new FileInfo(downloadLogDlg.FileName);

                // A missing or zero-length file counts as an empty log. The graph uses LogEntries,
                // which is filled because ConvertToLogEntryCollection was set from the same check
                // box; the graph is shown modelessly, so it can outlive this form.
                if (fileInfo.Exists && fileInfo.Length > 0)
                {
                    //check to displaygraph
                    if (checkDisplayGraph.Checked)
                    {
                        //create a graph dialog from the downloaded collection
                        GraphDlg graph = new GraphDlg(downloadLogDlg.LogEntries);

                        //display
                        graph.Show();
                    }

                    if (checkOpen.Checked)
                    {
                        //open the file
                        try
                        {
                            // Passing the file name to Process.Start opens it with its associated
                            // program, and any failure is reported with the full exception text.
                            Process.Start(downloadLogDlg.FileName, "");
                        }
                        catch (Exception ex)
                        {
                            //unable to open file so inform the user
                            MessageBox.Show("Failed opening download file: " + ex.ToString(), "SDRComm", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                        }
                    }
                }
                else
                {
                    // An empty result still falls through to close this form with OK.
                    MessageBox.Show("The downloaded log was empty.", "SDRComm", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                }

                // Closes this form once a download has returned OK, whether or not the file had
                // content.
                DialogResult = DialogResult.OK;
            }

            // Reached on every path that did not return earlier, so the download dialog is
            // released after it has been used.
            downloadLogDlg.Dispose();
        }


        /// <summary>
        /// This mirrors the switch in OnBtnDownload: index 2 uses both times, 3 only the start and
        /// 4 only the end. Every other span, including the computed 7-day, 30-day and year-to-date
        /// ones, ignores both pickers, so they are disabled.
        /// </summary>
        private void OnSpanChange(object sender, System.EventArgs e)
        {
            switch (cbDownload.SelectedIndex)
            {
                case 2:
                    dtpStartTime.Enabled = true;
                    dtpEndTime.Enabled = true;
                    break;
                case 3:
                    dtpStartTime.Enabled = true;
                    dtpEndTime.Enabled = false;
                    break;
                case 4:
                    dtpStartTime.Enabled = false;
                    dtpEndTime.Enabled = true;
                    break;
                default:
                    dtpStartTime.Enabled = false;
                    dtpEndTime.Enabled = false;
                    break;
            }
        }

        /// <summary>
        /// Because the directory box is read-only, this dialog is the only way the user can change
        /// the directory; the file name box can also be edited directly.
        /// </summary>
        private void OnBtnBrowse(object sender, System.EventArgs e)
        {
            SaveFileDialog fDlg = new SaveFileDialog();

            fDlg.FileName = textFileName.Text;
            // Only *.txt files are listed, which matches the extension of the default file name.
            fDlg.Filter   = "Text Files|*.txt";

            //try creating the directory first so that the SaveFileDialog can then open within it on the PC
            try
            {
                if (!Directory.Exists(textDir.Text))
                    Directory.CreateDirectory(textDir.Text);
            }
            catch
            {
                //ignore the exception (Windows CE will define the directory in the next dialog by default)
            }

            // On OK the chosen path is split so the directory and name boxes always change
            // together; Cancel leaves both as they were.
            if (fDlg.ShowDialog() == DialogResult.OK)
            {
                textDir.Text      = Path.GetDirectoryName(fDlg.FileName);
                textFileName.Text = Path.GetFileName(fDlg.FileName);
            }
            // The SaveFileDialog is disposed whichever button the user pressed.
            fDlg.Dispose();
        }
    }
}
