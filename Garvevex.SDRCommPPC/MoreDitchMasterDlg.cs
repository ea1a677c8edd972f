/*
 * Displays and edits gate settings kept in a shared SDRCore, and is the only place in this form
 * where they are sent to the unit. SetContent must run before the form is shown: it fills the
 * height box, the failure-action list and the gate-control summary from sdrCore.Setup and
 * sdrCore.Status. Changed then compares the edited fields against Setup. The Modify button walks
 * the user through a chain of prompts, builds a copy of Setup, sends it, and may then start
 * control and refresh Status. Moving the gate and resetting delivered volume are handed to other
 * dialogs or to the core.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Garvevex.SerialComm;
using Garvevex.SDRComm;

namespace Garvevex.SDRCommPPC
{
	/// <summary>
	/// DitchMaster settings form.
	/// </summary>
	public class MoreDitchMasterDlg : System.Windows.Forms.Form
	{
        /// <summary>
        /// Supplies Setup and Status and carries every command to the unit; the caller passes it in
        /// and it is never replaced here.
        /// </summary>
        private SDRCore sdrCore;
        /// <summary>
        /// Soft keyboard, shown only while the max gate height box has focus.
        /// </summary>
        private Microsoft.WindowsCE.Forms.InputPanel inputPanel;
        internal System.Windows.Forms.Label labelMaxGateHeight;
        internal System.Windows.Forms.TextBox textMaxGateHeight;
        internal System.Windows.Forms.Label labelGateFailureAction;
        internal System.Windows.Forms.ComboBox cbGateFailureAction;
        internal System.Windows.Forms.Button btnMoveGate;
        internal System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label labelGateControl;
        /// <summary>
        /// Read-only multi-line summary that UpdateGateControlDescription rebuilds after every
        /// change to gate control.
        /// </summary>
        internal System.Windows.Forms.TextBox textGateControl2;
        internal System.Windows.Forms.Button btnModifyGateControl;
        internal System.Windows.Forms.Button btnResetVolumeDelivered;
        private System.Windows.Forms.MainMenu mainMenu1;

        /// <summary>
        /// Only stores the core; the fields stay empty until SetContent is called.
        /// </summary>
        public MoreDitchMasterDlg(SDRCore core)
        {
            InitializeComponent();
            sdrCore = core;
        }

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion

        #region InitializeComponent
        /// <summary>
        /// Wires focus handlers and validation to the max height box only; the order of the
        /// failure-action items must match the numeric values of GateControlFailureAction, because
        /// they are mapped by index.
        /// </summary>
        private void InitializeComponent()
        {
            this.inputPanel = new Microsoft.WindowsCE.Forms.InputPanel();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.textMaxGateHeight = new System.Windows.Forms.TextBox();
            this.labelMaxGateHeight = new System.Windows.Forms.Label();
            this.labelGateFailureAction = new System.Windows.Forms.Label();
            this.cbGateFailureAction = new System.Windows.Forms.ComboBox();
            this.btnMoveGate = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnModifyGateControl = new System.Windows.Forms.Button();
            this.textGateControl2 = new System.Windows.Forms.TextBox();
            this.labelGateControl = new System.Windows.Forms.Label();
            this.btnResetVolumeDelivered = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // textMaxGateHeight
            // 
            this.textMaxGateHeight.Location = new System.Drawing.Point(116, 4);
            this.textMaxGateHeight.Name = "textMaxGateHeight";
            this.textMaxGateHeight.Size = new System.Drawing.Size(120, 21);
            this.textMaxGateHeight.TabIndex = 5;
            this.textMaxGateHeight.GotFocus += new System.EventHandler(this.OnGotFocus);
            this.textMaxGateHeight.LostFocus += new System.EventHandler(this.OnLostFocus);
            this.textMaxGateHeight.Validating += new System.ComponentModel.CancelEventHandler(this.ValidatePositiveOrZero);
            // 
            // labelMaxGateHeight
            // 
            this.labelMaxGateHeight.Location = new System.Drawing.Point(8, 8);
            this.labelMaxGateHeight.Name = "labelMaxGateHeight";
            this.labelMaxGateHeight.Size = new System.Drawing.Size(104, 20);
            this.labelMaxGateHeight.Text = "Max gate hght ft:";
            this.labelMaxGateHeight.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelGateFailureAction
            // 
            this.labelGateFailureAction.Location = new System.Drawing.Point(8, 32);
            this.labelGateFailureAction.Name = "labelGateFailureAction";
            this.labelGateFailureAction.Size = new System.Drawing.Size(104, 20);
            this.labelGateFailureAction.Text = "Gate fail action:";
            this.labelGateFailureAction.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // cbGateFailureAction
            // 
            this.cbGateFailureAction.Items.Add("Close gate");
            this.cbGateFailureAction.Items.Add("Nothing");
            this.cbGateFailureAction.Location = new System.Drawing.Point(116, 28);
            this.cbGateFailureAction.Name = "cbGateFailureAction";
            this.cbGateFailureAction.Size = new System.Drawing.Size(120, 22);
            this.cbGateFailureAction.TabIndex = 3;
            // 
            // btnMoveGate
            // 
            this.btnMoveGate.Location = new System.Drawing.Point(76, 180);
            this.btnMoveGate.Name = "btnMoveGate";
            this.btnMoveGate.Size = new System.Drawing.Size(88, 22);
            this.btnMoveGate.TabIndex = 2;
            this.btnMoveGate.Text = "Move Gate...";
            this.btnMoveGate.Click += new System.EventHandler(this.OnBtnMoveGate);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnModifyGateControl);
            this.panel1.Controls.Add(this.textGateControl2);
            this.panel1.Controls.Add(this.labelGateControl);
            this.panel1.Location = new System.Drawing.Point(4, 56);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(232, 116);
            // 
            // btnModifyGateControl
            // 
            this.btnModifyGateControl.Location = new System.Drawing.Point(72, 88);
            this.btnModifyGateControl.Name = "btnModifyGateControl";
            this.btnModifyGateControl.Size = new System.Drawing.Size(88, 22);
            this.btnModifyGateControl.TabIndex = 0;
            this.btnModifyGateControl.Text = "Modify...";
            this.btnModifyGateControl.Click += new System.EventHandler(this.OnBtnModifyGateControl);
            // 
            // textGateControl2
            // 
            this.textGateControl2.Location = new System.Drawing.Point(8, 28);
            this.textGateControl2.Multiline = true;
            this.textGateControl2.Name = "textGateControl2";
            this.textGateControl2.ReadOnly = true;
            this.textGateControl2.Size = new System.Drawing.Size(216, 53);
            this.textGateControl2.TabIndex = 1;
            // 
            // labelGateControl
            // 
            this.labelGateControl.Location = new System.Drawing.Point(8, 8);
            this.labelGateControl.Name = "labelGateControl";
            this.labelGateControl.Size = new System.Drawing.Size(84, 20);
            this.labelGateControl.Text = "Gate Control:";
            this.labelGateControl.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // btnResetVolumeDelivered
            // 
            this.btnResetVolumeDelivered.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
            this.btnResetVolumeDelivered.Location = new System.Drawing.Point(52, 224);
            this.btnResetVolumeDelivered.Name = "btnResetVolumeDelivered";
            this.btnResetVolumeDelivered.Size = new System.Drawing.Size(136, 24);
            this.btnResetVolumeDelivered.TabIndex = 0;
            this.btnResetVolumeDelivered.Text = "Reset Vol Delivered...";
            this.btnResetVolumeDelivered.Click += new System.EventHandler(this.OnResetVolumeDelivered);
            // 
            // MoreDitchMasterDlg
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.btnResetVolumeDelivered);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btnMoveGate);
            this.Controls.Add(this.cbGateFailureAction);
            this.Controls.Add(this.labelGateFailureAction);
            this.Controls.Add(this.textMaxGateHeight);
            this.Controls.Add(this.labelMaxGateHeight);
            this.MaximizeBox = false;
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "MoreDitchMasterDlg";
            this.Text = "More DitchMaster";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region ShowContent
        /// <summary>
        /// Show the content.
        /// </summary>
        public void SetContent()
        {
            textMaxGateHeight.Text = sdrCore.Setup.MaxGateHeight.ToString();
            // The enum value is used directly as a list index, so value 0 selects "Close gate" and
            // value 1 selects "Nothing".
            cbGateFailureAction.SelectedIndex = (int)sdrCore.Setup.GateControlFailureAction;

            UpdateGateControlDescription();
        }
        #endregion

        #region UpdateGateControlDescription
        /// <summary>
        ///  Update gatecontrol2 field
        /// </summary>
        private void UpdateGateControlDescription()
        {
            TimeSpan time;
            string format;

            // Running control shows an optional stop time plus current against target; stopped
            // control shows either the scheduled start or OFF.
            if (sdrCore.Status.GateControlEnable == true)
            {
                if (sdrCore.Status.AutoOffEnable == true)
                {
                    // Only hours and minutes are shown, so a stop time of 18:05:40 reads "Control
                    // ON till 18:05".
                    time = sdrCore.Status.AutoOffTime;
                    textGateControl2.Text = string.Format("Control ON till {0}:{1}", time.Hours.ToString("00"), time.Minutes.ToString("00"));
                }
                else
                {
                    textGateControl2.Text = "Gate Control ON";
                }
                // Builds a fixed-point format from the unit's decimal count, e.g. RightDigits 2
                // gives "F02", and 3.5 is shown as "3.50".
                format = "F" + sdrCore.Status.RightDigits.ToString("00");
                if (sdrCore.Status.TargetLevel == true)
                {
                    textGateControl2.Text += string.Format("\r\nLevel {0} / {1}",
                        sdrCore.Status.Stage.ToString(format), sdrCore.Status.Target.ToString(format));
                }
                else
                {
                    textGateControl2.Text += string.Format("\r\nDischarge {0} / {1}",
                        sdrCore.Status.Discharge.ToString(format), sdrCore.Status.Target.ToString(format));
                }
            }
            else
            {
                if (sdrCore.Status.AutoStartEnable == true)
                {
                    time = sdrCore.Status.AutoStartTime;
                    textGateControl2.Text = string.Format("Scheduled for {0}:{1}", time.Hours.ToString("00"), time.Minutes.ToString("00"));
                }
                else
                {
                    textGateControl2.Text = "Gate Control OFF";
                }
            }
        }
        #endregion

        #region Changed
        /// <summary>
        /// Indicates whether the settings have changed.
        /// </summary>
        public bool Changed()
        {
            bool result = false;
            try
            {
                // Text that cannot be parsed makes the conversion throw, and the catch below then
                // reports a change.
                if (Convert.ToSingle(textMaxGateHeight.Text) != sdrCore.Setup.MaxGateHeight ||
                    cbGateFailureAction.SelectedIndex != (int)sdrCore.Setup.GateControlFailureAction)
                {
                    result = true;
                }
            }
            catch
            {
                // Any failure, including an empty box, counts as changed, so the caller treats the
                // form as having edits.
                result = true;
            }

            return result;
        }

        #endregion

        #region OnBtnModifyGateControl
        /// <summary>
        /// Pops up a series of message boxes to help assist with the assembly
        /// of gate control handling settings, and then sends them to the unit.
        /// </summary>
        private void OnBtnModifyGateControl(object sender, EventArgs e)
        {
            DialogResult result;

            // Button2 (Cancel) is the default, so an accidental Enter leaves everything untouched.
            result = MessageBox.Show("This will commit any pending changes to setup. If this is acceptable, press \"Ok\". Otherwise, press \"Cancel\" (gate control paramters will not change).",
                "SDRComm", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
            if (result == DialogResult.Cancel)
            {
                return;
            }

            // Parameters cannot be changed while control runs; declining leaves the unit as it
            // was.
            if (sdrCore.Status.GateControlEnable == true)
            {
                result = MessageBox.Show("Gate control must be stopped in order to modify gate control parameters. Would you like to stop it now?",
                    "SDRComm", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                if (result == DialogResult.OK)
                {
                    sdrCore.SetGateControl(false);
                    // Refreshes the summary at once, because control stays stopped even if a later
                    // prompt is cancelled.
                    sdrCore.FetchStatus();
                    UpdateGateControlDescription();
                }
                else
                {
                    return;
                }
            }

            // Every local value starts from the current Setup, so a prompt the user skips keeps
            // the existing setting.
            bool target_water_level = sdrCore.Setup.TargetWaterLevel;
            float target_level = target_water_level == true ? sdrCore.Setup.TargetLevel : sdrCore.Setup.TargetDischarge;
            bool auto_start_enable = sdrCore.Setup.AutoStartEnable;
            TimeSpan auto_start_time = new TimeSpan(sdrCore.Setup.AutoStartTime.Ticks);
            bool auto_shutoff_enable = sdrCore.Setup.AutoShutoffEnable;
            TimeSpan auto_shutoff_time = new TimeSpan(sdrCore.Setup.AutoShutoffTime.Ticks);
            bool repeat_daily = sdrCore.Setup.RepeatDaily;

            // determine incoming gate control parameters
            result = MessageBox.Show("Would you like to target Water Level? (\"No\" targets Discharge)",
                "SDRComm", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            if (result == DialogResult.Cancel)
            {
                return;
            }
            if (result == DialogResult.Yes)
                target_water_level = true;
            else
                target_water_level = false;
            // A dismissed value dialog keeps the existing target of the kind chosen
            target_level = target_water_level == true ? sdrCore.Setup.TargetLevel : sdrCore.Setup.TargetDischarge;

            // A single dialog instance is reused for the target, start-time and stop-time prompts.
            GetValueDlg dlg = new GetValueDlg();
            dlg.labelValue.Text = target_water_level == true ? "Target level:" : "Target discharge:";
            dlg.textValue.Text = target_water_level == true ? sdrCore.Setup.TargetLevel.ToString() : sdrCore.Setup.TargetDischarge.ToString();
            result = dlg.ShowDialog();
            // If the value dialog is dismissed, the existing target is kept and the flow
            // continues.
            if (result == DialogResult.OK)
            {
                try
                {
                    target_level = Convert.ToSingle(dlg.textValue.Text);
                }
                catch
                {
                    MessageBox.Show("An error occurred converting the value entered. Please try again.", "SDRComm");
                    return;
                }
                // Zero and negative targets are rejected, and the whole flow stops without sending
                // anything.
                if (target_level <= 0.0f)
                {
                    MessageBox.Show("Target value must be greater than 0.", "SDRComm");
                    return;
                }
            }

            result = MessageBox.Show("Start gate control on a schedule? (\"No\" starts now)",
                "SDRComm", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            if (result == DialogResult.Cancel)
            {
                return;
            }
            // Choosing Yes but then dismissing the time dialog leaves auto_start_enable at its
            // Setup value.
            if (result == DialogResult.Yes)
            {
                dlg.labelValue.Text = "Start time:";
                dlg.textValue.Text = auto_start_time.ToString();
                result = dlg.ShowDialog();
                if (result == DialogResult.OK)
                {
                    try
                    {
                        // Only the time of day is kept from the parsed text, so "6:30" becomes
                        // 06:30:00 and any date part is dropped.
                        auto_start_time = Convert.ToDateTime(dlg.textValue.Text).TimeOfDay;
                    }
                    catch
                    {
                        MessageBox.Show("An error occurred converting the value entered. Please try again.", "SDRComm");
                        return;
                    }
                    auto_start_enable = true;
                }
            }
            else
                auto_start_enable = false;

            // Same pattern as the start prompt: No disables the stop time, and a dismissed dialog
            // keeps the Setup values.
            result = MessageBox.Show("Stop gate control at a certain time?",
                "SDRComm", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            if (result == DialogResult.Cancel)
            {
                return;
            }
            if (result == DialogResult.Yes)
            {
                dlg.labelValue.Text = "Stop time:";
                dlg.textValue.Text = auto_shutoff_time.ToString();
                result = dlg.ShowDialog();
                if (result == DialogResult.OK)
                {
                    try
                    {
                        auto_shutoff_time = Convert.ToDateTime(dlg.textValue.Text).TimeOfDay;
                    }
                    catch
                    {
                        MessageBox.Show("An error occurred converting the value entered. Please try again.", "SDRComm");
                        return;
                    }
                    auto_shutoff_enable = true;
                }
            }
            else
                auto_shutoff_enable = false;

            // The daily-repeat question is asked only when both a start and a stop are set;
            // otherwise repeat_daily keeps its Setup value.
            if (auto_start_enable == true)
            {
                if (auto_shutoff_enable == true)
                {
                    result = MessageBox.Show("Would you like to repeat this schedule every day?",
                        "SDRComm", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    if (result == DialogResult.Cancel)
                    {
                        return;
                    }
                    if (result == DialogResult.Yes)
                        repeat_daily = true;
                    else
                        repeat_daily = false;
                }
            }

            bool start_gate_control_now = false;
            if (repeat_daily == true)
            {
                // Estimates the unit's clock by removing the stored offset from local time.
                DateTime unitNow = DateTime.Now - sdrCore.Status.TimeDelta;
                // The strict comparison means an overnight schedule (stop earlier than start)
                // never matches, so no start-now prompt is shown for it.
                if ((unitNow.TimeOfDay > auto_start_time) &&
                    (unitNow.TimeOfDay < auto_shutoff_time))
                {
                    result = MessageBox.Show("Would you like to start now? (\"No\" waits till tomorrow)",
                        "SDRComm", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    if (result == DialogResult.Cancel)
                    {
                        return;
                    }
                    if (result == DialogResult.Yes)
                        start_gate_control_now = true;
                    else
                        start_gate_control_now = false;
                }
            }

            // build new setup
            Setup setup = new Setup();
            // Copying first keeps every setting not edited here; the height and failure action
            // edited in this dialog are the pending changes the first prompt commits.
            sdrCore.Setup.CopyTo(setup);
            setup.MaxGateHeight = Convert.ToSingle(textMaxGateHeight.Text);
            setup.GateControlFailureAction = (EGateControlFailureActions)cbGateFailureAction.SelectedIndex;
            setup.TargetWaterLevel = target_water_level;
            if (target_water_level == true)
            {
                setup.TargetLevel = target_level;
            }
            else
            {
                setup.TargetDischarge = target_level;
            }
            setup.AutoStartEnable = auto_start_enable;
            setup.AutoStartTime = auto_start_time;
            setup.AutoShutoffEnable = auto_shutoff_enable;
            setup.AutoShutoffTime = auto_shutoff_time;
            setup.RepeatDaily = repeat_daily;

            // Local Setup is replaced only after a successful send; on failure nothing local
            // changes and control stays stopped.
            if (sdrCore.SendSetup(setup) == true)
            {
                sdrCore.Setup = setup;
                // Starts immediately when there is no scheduled start, or when the user chose to
                // start inside today's window.
                if (auto_start_enable == false || start_gate_control_now == true)
                {
                    sdrCore.SetGateControl(true);
                }
                // Reloads Status so the summary shows what the unit now reports, not the values
                // just sent.
                sdrCore.FetchStatus();
                UpdateGateControlDescription();
            }
        }
        #endregion

        #region OnBtnMoveGate
        /// <summary>
        /// Asks the user to make sure they want to move the gate, then starts their adventure.
        /// Starting by making sure they aren't automatically controling the gate.
        /// </summary>
        private void OnBtnMoveGate(object sender, EventArgs e)
        {
            DialogResult result;

            // Manual moves need automatic control off; declining cancels the move.
            if (sdrCore.Status.GateControlEnable == true)
            {
                result = MessageBox.Show("Gate control must be stopped in order to move the gate. Would you like to stop it now?",
                    "SDRComm", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                if (result == DialogResult.OK)
                {
                    sdrCore.SetGateControl(false);
                }
                else
                {
                    return;
                }
            }

            MoveGateDlg dlg = new MoveGateDlg(sdrCore);
            dlg.ShowDialog();
            // The gate may have moved and control may have been stopped, so Status is reloaded
            // after the dialog closes, and the summary with it.
            sdrCore.FetchStatus();
            UpdateGateControlDescription();
        }
        #endregion

        #region OnResetVolumeDelivered
        /// <summary>
        /// Button click for resetting volume delivered
        /// </summary>
        private void OnResetVolumeDelivered(object sender, EventArgs e)
        {
            // Acts at once, with no confirmation prompt and no local refresh.
            sdrCore.ResetVolumeDelivered();
        }

        #endregion

        #region OnGotFocus
        /// <summary>
        /// textfield got focus
        /// </summary>
        private void OnGotFocus(object sender, EventArgs e)
        {
            // Shown while the max height box has focus; OnLostFocus hides it again.
            inputPanel.Enabled = true;
        }
        #endregion

        #region OnLostFocus
        /// <summary>
        /// textfield lost focus
        /// </summary>
        private void OnLostFocus(object sender, EventArgs e)
        {
            inputPanel.Enabled = false;
        }
        #endregion

        #region ValidatePositiveOrZero
        /// <summary>
        /// Makes sure value is >= 0 (ignores 'disconnected' values)
        /// </summary>
        private void ValidatePositiveOrZero(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Starting below zero means a parse failure is also caught by the negative check, but
            // the message is shown only once.
            float fVal = -1.0f;
            e.Cancel = false;

            TextBox txtBox = (TextBox)sender;
            // This text is accepted without checking, so it never blocks leaving the box.
            if (txtBox.Text == "Disconnected")
            {
                return;
            }

            try
            {
                fVal = Convert.ToSingle(txtBox.Text);
            }
            catch
            {
                e.Cancel = true;
            }

            if (fVal < 0)
            {
                e.Cancel = true;
            }
            // Cancelling keeps focus in the box until a value of zero or more is entered.
            if (e.Cancel == true)
            {
                MessageBox.Show("Value must be greater than or equal to 0. ", "SDRComm");
            }
        }

        #endregion
    }
}
