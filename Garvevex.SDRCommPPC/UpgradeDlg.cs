/*
 * Upgrades the SDR firmware by sending a file over the core's serial port with YModem, from a
 * modal progress form. OnFormLoad checks the file, then starts a 250 ms timer and a worker thread.
 * The thread runs ActivateUpgrade and then TransferFile and only advances StepIdx, while the timer
 * reads StepIdx, cancel and success on the UI thread to update the labels and bars. At step 5 the
 * timer sets DialogResult: Cancel if the user cancelled, Yes on success, No otherwise.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Garvevex.SDRComm;
using Garvevex.SerialComm;
using System.IO;

namespace Garvevex.SDRCommPPC
{
	/// <summary>
	/// Summary description for UpgradeDlg.
	/// </summary>
	public class UpgradeDlg : System.Windows.Forms.Form
	{
        private Garvevex.SDRComm.SDRCore sdrCore;
        private System.Windows.Forms.ProgressBar pbXfer;
        private System.Windows.Forms.ProgressBar pbUpg;
        private System.Windows.Forms.Label labelXferStatus;
        private System.Windows.Forms.Label labelStep;
        private System.Windows.Forms.Button btnCancel;
        private string fileName;
        /// <summary>
        /// Progress step written by the worker thread: 0 activating, 1 ready, 2 transferring, 3
        /// complete, 4 failed or cancelled, 5 close the dialog.
        /// </summary>
        private int StepIdx;
        private YModem ymod;
        private Thread upgradeThread;
        /// <summary>
        /// Set by the Cancel button or by declining the reset prompt. ActivateUpgrade's wait loop
        /// checks it, and the timer uses it to choose the final text and result.
        /// </summary>
        private bool cancel;
        private bool success;
        /// <summary>
        /// Static, so one timer is shared by all instances and each constructor replaces it.
        /// </summary>
        private static System.Windows.Forms.Timer progressTimer;

		public UpgradeDlg(Garvevex.SDRComm.SDRCore core, string fileName)
		{
			InitializeComponent();
            this.sdrCore = core;
            this.fileName = fileName;

            StepIdx = 0;
            // YModem works on the core's serial port, the same port whose timeouts TransferFile
            // changes.
            ymod = new YModem(this.sdrCore.Port);
            cancel = false;
            success = false;
            progressTimer = new System.Windows.Forms.Timer();

            // The bars and the transfer label stay hidden until the timer reaches the matching
            // step.
            pbUpg.Hide();
            pbXfer.Hide();
            labelXferStatus.Hide();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
            if (disposing)
            {
                // Unhooks the tick handler before disposing the timer.
                progressTimer.Tick -= new EventHandler(TimerEventProcessor);
                progressTimer.Dispose();
            }
            base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.labelStep = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.pbXfer = new System.Windows.Forms.ProgressBar();
            this.labelXferStatus = new System.Windows.Forms.Label();
            this.pbUpg = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // labelStep
            // 
            this.labelStep.Location = new System.Drawing.Point(34, 28);
            this.labelStep.Name = "labelStep";
            this.labelStep.Size = new System.Drawing.Size(172, 20);
            this.labelStep.Text = "Activating bootloader...";
            this.labelStep.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(84, 152);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(72, 22);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.OnBtnCancel);
            // 
            // pbXfer
            // 
            this.pbXfer.Location = new System.Drawing.Point(27, 76);
            this.pbXfer.Name = "pbXfer";
            this.pbXfer.Size = new System.Drawing.Size(188, 20);
            // 
            // labelXferStatus
            // 
            this.labelXferStatus.Location = new System.Drawing.Point(28, 104);
            this.labelXferStatus.Name = "labelXferStatus";
            this.labelXferStatus.Size = new System.Drawing.Size(188, 20);
            this.labelXferStatus.Text = "Complete: 0/0k";
            this.labelXferStatus.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // pbUpg
            // 
            this.pbUpg.Location = new System.Drawing.Point(28, 52);
            this.pbUpg.Name = "pbUpg";
            this.pbUpg.Size = new System.Drawing.Size(188, 20);
            // 
            // UpgradeDlg
            // 
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScaleDimensions = new SizeF(96.0F, 96.0F);
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.ControlBox = false;
            this.Controls.Add(this.pbUpg);
            this.Controls.Add(this.labelXferStatus);
            this.Controls.Add(this.pbXfer);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.labelStep);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpgradeDlg";
            this.Text = "Upgrade SDR";
            this.Load += new System.EventHandler(this.OnFormLoad);
            this.ResumeLayout(false);

        }

        /*********************************************/
        private void OnFormLoad(object sender, System.EventArgs e)
        {
            pbUpg.Minimum = 0;
            // The range 0 to 4 matches the pbUpg values set per step in TimerEventProcessor.
            pbUpg.Maximum = 4;

            FileInfo info = new FileInfo(fileName);
            if (info.Exists && info.Length > 0)
            {
                pbXfer.Minimum = 0;
                // The transfer bar counts bytes, so its maximum is the file length.
                pbXfer.Maximum = (int)info.Length;
                pbXfer.Value = 0;
                StepIdx = 0;

                progressTimer.Tick += new EventHandler(TimerEventProcessor);
                progressTimer.Interval = 250;
                progressTimer.Enabled = true;
                cancel = false;

                this.upgradeThread = new Thread(new ThreadStart(this.UpgradeThread));
                upgradeThread.Start();
            }
            else
            {
                MessageBox.Show("Failed obtaining upgrade file size information.", "SDRComm",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button1);
                // Without a usable file no thread starts and the dialog returns No.
                this.DialogResult = DialogResult.No;
            }
        }

        /*********************************************/
        private void OnBtnCancel(object sender, System.EventArgs e)
        {
            cancel = true;
            // Besides aborting YModem, the flag makes the final step show "Cancelled!" and skips
            // the transfer error message.
            ymod.Abort();
        }

        /*********************************************/
        private void TimerEventProcessor(Object myObject, EventArgs myEventArgs)
        {
            // Runs on the UI thread every 250 ms. Each case updates the controls only when pbUpg
            // is not yet at that step's value, so repeated ticks do not redraw, except at step 2,
            // which refreshes the byte count on every tick.
            switch (StepIdx)
            {
                case 0:
                    if (pbUpg.Value != 1)
                    {
                        pbUpg.Show();
                        pbUpg.Value = 1;
                        labelStep.Text = "Activating bootloader...";
                    }
                    break;

                case 1:
                    if (pbUpg.Value != 2)
                    {
                        pbUpg.Value = 2;
                        labelStep.Text = "Ready to upgrade.";
                    }
                    break;

                case 2:
                    if (pbUpg.Value != 3)
                    {
                        pbUpg.Value = 3;
                        pbXfer.Show();
                        labelXferStatus.Show();
                        labelStep.Text = "Transferring file...";
                    }

                    // Clamps the count to the bar maximum. For example, 4200 bytes reported
                    // against a 4096-byte file shows 4096/4096.
                    if (ymod.GetSize() > pbXfer.Maximum)
                        pbXfer.Value = pbXfer.Maximum;
                    else
                        pbXfer.Value = (int)ymod.GetSize();

                    labelXferStatus.Text = String.Format("Complete: {0}/{1}",
                        pbXfer.Value, pbXfer.Maximum);

                    // Called on every tick while the file transfers.
                    sdrCore.SystemIdleTimerReset();
                    break;

                case 3:
                    if (pbUpg.Value != 4)
                    {
                        pbUpg.Value = 4;
                        pbXfer.Hide();
                        labelXferStatus.Hide();
                        labelStep.Text = "Upgrade complete.";
                    }
                    break;

                case 4:
                    if (pbUpg.Value != 4)
                    {
                        pbUpg.Value = 4;
                        pbXfer.Hide();
                        labelXferStatus.Hide();

                        if (cancel == true)
                            labelStep.Text = "Cancelled!";
                        else
                            labelStep.Text = "Error!";
                    }
                    break;

                case 5:
                    progressTimer.Enabled = false;
                    Thread.Sleep(100);

                    // Cancel takes priority over success when picking the result.
                    if (cancel == true)
                        this.DialogResult = DialogResult.Cancel;

                    else if (success == true)
                        this.DialogResult = DialogResult.Yes;

                    else
                        this.DialogResult = DialogResult.No;
                    break;
            }
        }

        /*********************************************/
        private void UpgradeThread()
        {
            StepIdx = 0;
            success = false;

            // An activation failure skips the transfer and leaves success false, which leads to
            // step 4.
            if (ActivateUpgrade() == true)
                success = TransferFile();

            if (success == true)
            {
                StepIdx = 3;
            }
            else
            {
                StepIdx = 4;
            }
            // The one-second pause lets about four 250 ms ticks show the final text before step 5
            // closes the dialog.
            Thread.Sleep(1000);
            StepIdx = 5;
        }

        /*********************************************/
        private bool ActivateUpgrade()
        {
            bool success = false;

            // This local success hides the field of the same name. UpgradeThread stores the
            // overall result there.
            success = sdrCore.ActivateUpgrade();

            if (success == false)
            {
                // If the unit does not answer, the user may reset it and press OK to try
                // InitiateSend instead; pressing Cancel sets the cancel flag.
                DialogResult r = MessageBox.Show("SDR failed to respond to the upgrade "
                    + "request. To attempt to upgrade the unit anyway, reset the "
                    + "unit and immediately press OK. To cancel the upgrade, press Cancel.","SDRComm",
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button2);

                if (r == DialogResult.OK)
                    success = sdrCore.InitiateSend();
                else
                    cancel = true;
            }

            if (success == true)
            {
                StepIdx = 1;

                // Waits 6 × 250 ms = 1.5 s after activation, checking the cancel flag every 250
                // ms.
                for (int timeout=0; timeout<6; timeout++)
                {
                    Thread.Sleep(250);
                    if (cancel == true)
                        return false;
                }
                return true;
            }

            return false;
        }

        /*********************************************/
        private bool TransferFile()
        {
            uint oldReadIntervalTimeoutVal = 0;
            uint oldTotalTimeoutMultiplierVal = 0;
            uint oldTotalTimeoutConstantVal = 0;
            bool success;

            //save the current timeouts
            oldReadIntervalTimeoutVal = sdrCore.Port.DetailedSettings.ReadIntervalTimeout;
            oldTotalTimeoutMultiplierVal = sdrCore.Port.DetailedSettings.ReadTotalTimeoutMultiplier;
            oldTotalTimeoutConstantVal = sdrCore.Port.DetailedSettings.ReadTotalTimeoutConstant;

            // Read timeouts are set to 1 for the transfer, while the current write timeouts are
            // passed back unchanged.
            sdrCore.Port.SetCommTimeouts(1, 1, 1, sdrCore.Port.DetailedSettings.WriteTotalTimeoutConstant, sdrCore.Port.DetailedSettings.WriteTotalTimeoutMultiplier);

            success = false;

            StepIdx = 2;
            success = ymod.SendFile(fileName);

            // The error message is skipped when the user cancelled.
            if ((success == false) && (cancel == false))
            {
                MessageBox.Show("An error occurred during the upgrade. Please reset the SDR and try again.", "SDRComm",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button1);
            }

            // Restores the saved read timeouts whatever the outcome of the transfer.
            sdrCore.Port.SetCommTimeouts(oldReadIntervalTimeoutVal, oldTotalTimeoutConstantVal, oldTotalTimeoutMultiplierVal, sdrCore.Port.DetailedSettings.WriteTotalTimeoutConstant, sdrCore.Port.DetailedSettings.WriteTotalTimeoutMultiplier);

            return success;
        }
    }
}
