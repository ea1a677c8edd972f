/*
 * Exercises the Discharge and DitchMaster tabs, their More… dialogs and the Tools menu through
 * ProgramHarness, including dialogs that open further dialogs and file dialogs. Three helpers keep
 * the tests short: OnFileDialog queues a handler that types a path into the file dialog's form and
 * presses its open or save button; InDialog queues a handler that runs a body once a dialog's loop
 * is running and then closes it with OK; Validate runs a named validator on a text box and reports
 * whether it cancelled. Answers and handlers are queued before the call that raises them, in the
 * order the program asks.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Garvevex.SDRComm;
using Garvevex.SDRCommPPC;
using Xunit;

namespace SDRComm.Tests
{
	/// <summary>
	/// The Discharge and DM tabs with their More… dialogs, and the Tools menu, against the device stand-in.
	/// </summary>
	public class ProgramToolsTests
	{
		// answers the next file dialog (under Mono a CommonDialog's form) as a user would: a file name, then Open or Save
		private static void OnFileDialog(ProgramHarness p, string file)
		{
			// The handler is queued for any Form, and the harness takes the first queued handler
			// whose type matches. It must therefore be queued just before the call that opens the
			// file dialog, or it would take whatever other dialog shows first.
			p.OnDialog<Form>(f =>
			{
				// The shown form keeps its FileDialog in a private field named owner. The name
				// goes into the dialog's file name box, and the open or save handler is invoked as
				// a button click would.
				FileDialog dialog = ProgramHarness.Field<FileDialog>(f, "owner");
				((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog)).Text = file;
				typeof(FileDialog).GetMethod("OnClickOpenSaveButton", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dialog, new object[] { dialog, EventArgs.Empty });
			});
		}

		// runs a dialog's handlers once it is up, then closes it
		private static void InDialog<T>(ProgramHarness p, Action<T> body) where T : Form
		{
			// BeginInvoke defers the body until the dialog's own modal loop runs, so the body can
			// raise further boxes and dialogs; setting DialogResult afterwards closes the dialog.
			p.OnDialog<T>(d => d.BeginInvoke((MethodInvoker)(() => { body(d); d.DialogResult = DialogResult.OK; })));
		}

		private static bool Validate(Form f, string validator, TextBox box, string text)
		{
			// The text is set first, then the validator is called as the Validating event would;
			// true means the entry was rejected.
			box.Text = text;
			CancelEventArgs e = new CancelEventArgs();
			ProgramHarness.Call(f, validator, box, e);
			return e.Cancel;
		}

		[Fact]
		public void DischargeTabSendsTheEquationAndMoreMovesTheRatingTable()
		{
			// A temporary directory holds a valid table of three pairs, one file with a value that
			// cannot be parsed, and later the saved copy.
			string dir = Path.Combine(Path.GetTempPath(), "sdrcomm-rt-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, "in.txt"), "0.5,1.0\n1.0,4.0\n3.0,25.0\n");
			File.WriteAllText(Path.Combine(dir, "bad.txt"), "0.5,one\n");
			using (ProgramHarness p = new ProgramHarness())
			{
				p.Run(f =>
				{
					// 700 is outside the width range; 24 is then entered so the later send carries
					// an accepted value.
					Assert.True(Validate(f, "ValidateParshallWidth", p.Get<TextBox>("textParshallWidth"), "700"));
					p.Get<TextBox>("textParshallWidth").Text = "24";
					p.Get<ComboBox>("cbDischargeEquation").SelectedItem = EDischargeEquations.RatingTable;
					p.Get<TextBox>("textGaugeHeightShift").Text = "0.1";
				});
				Assert.Equal("Parshall Width must be between 1 and 600, inclusive. ", p.LastMessage);

				string badFile = null;
				InDialog<MoreDischargeDlg>(p, d =>
				{
					// Inside More Discharge the gate area is rejected and corrected, the bad file
					// is sent to capture its error, the good file is sent, and the table is read
					// back into out.txt. Each file dialog handler is queued just before the button
					// that opens it.
					Assert.True(Validate(d, "ValidatePositive", ProgramHarness.Field<TextBox>(d, "textGateArea"), "abc"));
					ProgramHarness.Field<TextBox>(d, "textGateArea").Text = "4";
					OnFileDialog(p, Path.Combine(dir, "bad.txt"));
					ProgramHarness.Call(d, "OnBtnSendRatingTable", d, EventArgs.Empty);
					badFile = p.LastMessage;
					OnFileDialog(p, Path.Combine(dir, "in.txt"));
					// The confirmation giving the pair count is answered with the harness default,
					// OK, so loading goes on.
					ProgramHarness.Call(d, "OnBtnSendRatingTable", d, EventArgs.Empty);
					OnFileDialog(p, Path.Combine(dir, "out.txt"));
					ProgramHarness.Call(d, "OnBtnGetRatingTable", d, EventArgs.Empty);
					ProgramHarness.Field<ComboBox>(d, "cbTableType").SelectedIndex = (int)ERatingTableTypes.LogLinear;
				});
				p.Click("OnBtnMoreDischarge");
				Assert.StartsWith("An error occurred interpreting file: ", badFile);
				Assert.Contains("Value must be greater than 0. ", p.Messages);
				Assert.Contains("3 element pairs will be loaded. Press OK to continue, otherwise, press Cancel.", p.Messages);
				Assert.Contains("Rating table loaded successfully.", p.Messages);
				Assert.Equal("The rating table has been saved.", p.LastMessage);
				// Each pair is written as "stage, value", with whole values printed without
				// decimals; carriage returns are stripped so the check holds for either line
				// ending.
				Assert.Equal("0.5, 1\n1, 4\n3, 25\n", File.ReadAllText(Path.Combine(dir, "out.txt")).Replace("\r", ""));

				// The main-tab choices reach the device only through Send Setup; No answers the
				// prompt the send raises.
				p.Answer(DialogResult.No);
				p.Click("OnSendSetup");
				Setup s = p.DeviceSetup();
				Assert.Equal(EDischargeEquations.RatingTable, s.DischargeEquation);
				Assert.Equal(ERatingTableTypes.LogLinear, s.RatingTableType);
				Assert.Equal(24, s.ParshallFlumeWidth);
				Assert.Equal(0.1f, s.GaugeHeightShift);

				// the device is gone: no file is written
				p.Server.Dispose();
				InDialog<MoreDischargeDlg>(p, d =>
				{
					OnFileDialog(p, Path.Combine(dir, "lost.txt"));
					ProgramHarness.Call(d, "OnBtnGetRatingTable", d, EventArgs.Empty);
				});
				p.Click("OnBtnMoreDischarge");
				Assert.Contains("An error occurred getting the rating table.", p.Messages);
				Assert.False(File.Exists(Path.Combine(dir, "lost.txt")));
			}
			Directory.Delete(dir, true);
		}

		[Fact]
		public void DitchMasterTabAndMoreSetTargetsMoveTheGateAndResetTheVolume()
		{
			// The flag is static, so turning it on makes any control touched off its UI thread
			// throw for the whole run; the finally turns it off again so later tests are
			// unaffected.
			Control.CheckForIllegalCrossThreadCalls = true;	// the gate position is shown from the UI thread
			using (ProgramHarness p = new ProgramHarness(EDeviceTypes.DitchMaster))
			try
			{
				p.Run(f =>
				{
					// 500 exceeds the control interval range; 60 and a startup height of 50 are
					// then left for the send later on.
					Assert.True(Validate(f, "ValidateGateControlInterval", p.Get<TextBox>("textControlInterval"), "500"));
					p.Get<TextBox>("textControlInterval").Text = "60";
					p.Get<TextBox>("textStartupGateHeight").Text = "50";
				});
				Assert.Equal("Control interval must be between 1 and 300, inclusive. ", p.LastMessage);

				string gateText = null, moving = null, moved = null, maxMessage = null, badTarget = null;
				// MoveGateDlg is opened later, from inside More DitchMaster by OnBtnMoveGate, but
				// its handler can wait in the queue because handlers are matched by dialog type.
				p.OnDialog<MoveGateDlg>(d => d.BeginInvoke((MethodInvoker)(() =>
				{
					TextBox position = p.Get<TextBox>("textGatePosition", d);
					p.Get<TextBox>("textTarget", d).Text = "eighty";
					ProgramHarness.Call(d, "OnClickSet", d, EventArgs.Empty);
					badTarget = p.LastMessage;
					p.Get<TextBox>("textTarget", d).Text = "80";
					ProgramHarness.Call(d, "OnClickSet", d, EventArgs.Empty);
					// The position text is polled up to 50 times, 100 ms apart, with DoEvents
					// letting the dialog's updates through. The last text that shows Moving is
					// kept, and the loop ends once the gate reads Stationary.
					for (int i = 0; i < 50 && !(moved = position.Text).Contains("Stationary"); i++)
					{
						if (moved.Contains("Moving"))
							moving = moved;
						Application.DoEvents();
						Thread.Sleep(100);
					}
					d.Close();
				})));
				InDialog<MoreDitchMasterDlg>(p, d =>
				{
					// x fails the non-negative validator, whose message is kept; 4 then becomes
					// the maximum gate height.
					maxMessage = Validate(d, "ValidatePositiveOrZero", ProgramHarness.Field<TextBox>(d, "textMaxGateHeight"), "x") ? p.LastMessage : null;
					ProgramHarness.Field<TextBox>(d, "textMaxGateHeight").Text = "4";
					ProgramHarness.Field<ComboBox>(d, "cbGateFailureAction").SelectedIndex = (int)EGateControlFailureActions.Nothing;

					// commit, target level, value 2.5, start now, no stop time
					p.Answer(DialogResult.OK, DialogResult.Yes);
					p.OnDialog<GetValueDlg>(v => { ProgramHarness.Field<TextBox>(v, "textValue").Text = "2.5"; v.DialogResult = DialogResult.OK; });
					p.Answer(DialogResult.No, DialogResult.No);
					// The successive prompts inside OnBtnModifyGateControl consume the queued
					// answers in order, and the value dialog between them takes 2.5 from its
					// handler.
					ProgramHarness.Call(d, "OnBtnModifyGateControl", d, EventArgs.Empty);
					// The text is read straight after Modify: control ON, the current level, then
					// the 2.50 target.
					gateText = ProgramHarness.Field<TextBox>(d, "textGateControl2").Text;

					p.Answer(DialogResult.OK);	// stop gate control to move the gate
					// OnBtnMoveGate opens the gate dialog handled above, and
					// OnResetVolumeDelivered runs only after that dialog has closed.
					ProgramHarness.Call(d, "OnBtnMoveGate", d, EventArgs.Empty);
					ProgramHarness.Call(d, "OnResetVolumeDelivered", d, EventArgs.Empty);
				});
				p.Click("OnBtnMoreDitchMaster");
				Assert.Equal("Value must be greater than or equal to 0. ", maxMessage);
				Assert.Equal("An error occurred converting the value entered. Please try again.", badTarget);
				Setup committed = p.DeviceSetup();	// Modify committed the dialog's pending changes
				Assert.Equal(4f, committed.MaxGateHeight);
				Assert.Equal(EGateControlFailureActions.Nothing, committed.GateControlFailureAction);
				Assert.Matches(@"^Gate Control ON\r\nLevel \d+\.\d\d / 2\.50$", gateText);
				Assert.Matches("Gate open [0-9]+% .*Moving", moving);
				// 80% of the 4 ft maximum gate height gives the 3.20 ft shown.
				Assert.Equal("Gate open 80% 3.20ft Stationary", moved);

				p.Answer(DialogResult.No);
				p.Click("OnSendSetup");
				// The main tab shows control off, the gate at 80% and the 2.50 target, and the
				// volume reads from zero after the reset.
				Assert.Equal("OFF/80%/2.50", p.Text("textGateInfo"));
				Assert.StartsWith("0.0", p.Text("textVolume"));
				Setup s = p.DeviceSetup();
				Assert.Equal(4f, s.MaxGateHeight);
				Assert.Equal(EGateControlFailureActions.Nothing, s.GateControlFailureAction);
				Assert.Equal(50, s.StartupGateHeight);
				Assert.Equal(60, s.GateControlInterval);
				Assert.True(s.TargetWaterLevel);
				Assert.Equal(2.5f, s.TargetLevel);

				p.Run(f => p.Get<ComboBox>("cbTarget").SelectedIndex = 1);	// Discharge, and nothing else
				Assert.Equal("Setup changed. Press \"Send Setup\" to re-sync.", p.Text("labelSetupStatus3"));
				p.Answer(DialogResult.No);
				p.Click("OnSendSetup");
				Assert.False(p.DeviceSetup().TargetWaterLevel);
			}
			finally
			{
				Control.CheckForIllegalCrossThreadCalls = false;
			}
		}

		[Fact]
		public void ModifyGateControlStopsOnATargetOfZeroOrLessAndADismissedTargetKeepsTheOldOne()
		{
			using (ProgramHarness p = new ProgramHarness(EDeviceTypes.DitchMaster))
			{
				InDialog<MoreDitchMasterDlg>(p, d =>
				{
					// OK commits and No picks discharge over level, matching the sequences
					// commented below; the value dialog then gets -1.
					p.Answer(DialogResult.OK, DialogResult.No);
					p.OnDialog<GetValueDlg>(v => { ProgramHarness.Field<TextBox>(v, "textValue").Text = "-1"; v.DialogResult = DialogResult.OK; });
					ProgramHarness.Call(d, "OnBtnModifyGateControl", d, EventArgs.Empty);
				});
				p.Click("OnBtnMoreDitchMaster");
				Assert.Equal("Target value must be greater than 0.", p.LastMessage);
				// The refused target leaves control off and the gate info at its starting values.
				Assert.Equal("OFF/0%/0.20", p.Text("textGateInfo"));

				InDialog<MoreDitchMasterDlg>(p, d =>
				{
					// target level 3, start now, no stop time
					p.Answer(DialogResult.OK, DialogResult.Yes);
					p.OnDialog<GetValueDlg>(v => { ProgramHarness.Field<TextBox>(v, "textValue").Text = "3"; v.DialogResult = DialogResult.OK; });
					p.Answer(DialogResult.No, DialogResult.No);
					ProgramHarness.Call(d, "OnBtnModifyGateControl", d, EventArgs.Empty);
					// commit, stop control, target discharge with its value dialog dismissed
					p.Answer(DialogResult.OK, DialogResult.OK, DialogResult.No);
					p.OnDialog<GetValueDlg>(v => v.DialogResult = DialogResult.Cancel);
					p.Answer(DialogResult.No, DialogResult.No);
					ProgramHarness.Call(d, "OnBtnModifyGateControl", d, EventArgs.Empty);
				});
				p.Click("OnBtnMoreDitchMaster");
				Setup s = p.DeviceSetup();
				Assert.False(s.TargetWaterLevel);
				// The dismissed value dialog left the discharge target at its starting 0.2, while
				// the level target of 3 from the first Modify stays on the device even though the
				// target type is now discharge.
				Assert.Equal(0.2f, s.TargetDischarge);
				Assert.Equal(3f, s.TargetLevel);
			}
		}

		[Fact]
		public void SetTimeGetVersionAndAbout()
		{
			using (ProgramHarness p = new ProgramHarness())
			{
				p.OnDialog<SetTimeDlg>(d =>
				{
					// The checkbox is cleared so the picker's value is used, and OnBtnSetTime is
					// called from inside the handler.
					p.Get<CheckBox>("checkUsePDATime", d).Checked = false;
					p.Get<DateTimePicker>("dtp", d).Value = new DateTime(2024, 5, 6, 7, 8, 9);
					ProgramHarness.Call(d, "OnBtnSetTime", d, EventArgs.Empty);
				});
				p.Click("OnToolsSetTime");
				Assert.StartsWith("05/06/24 07:0", p.Text("textTimeStatus"));

				p.Click("OnToolsGetVersion");
				Assert.Equal("SDR firmware 1.00", p.LastMessage);
				p.Click("OnToolsAboutSDRComm");
				Assert.Matches(@"^SDRComm v.+\.\r\nCopyright, Garvevex, Corp\.$", p.LastMessage);
			}
		}

		[Fact]
		public void UpgradeFirmwareSendsTheFileAndTheVersionNamesIt()
		{
			string dir = Path.Combine(Path.GetTempPath(), "sdrcomm-upg-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			File.WriteAllBytes(Path.Combine(dir, "NEWSDR.upg"), new byte[3000]);
			File.WriteAllBytes(Path.Combine(dir, "EMPTYSDR.upg"), new byte[0]);
			using (ProgramHarness p = new ProgramHarness())
			{
				// The empty file fails on its size before anything is sent, and the version shown
				// afterwards is still the old firmware.
				OnFileDialog(p, Path.Combine(dir, "EMPTYSDR.upg"));
				p.Click("OnToolsUpgradeFirmware");
				Assert.Contains("Failed obtaining upgrade file size information.", p.Messages);
				Assert.Equal("SDR firmware 1.00", p.LastMessage);

				OnFileDialog(p, Path.Combine(dir, "NEWSDR.upg"));
				p.Click("OnToolsUpgradeFirmware");
				// After the 3000-byte file is sent, the version reported names that file and its
				// size.
				Assert.Equal("NEWSDR.upg (3000 bytes)", p.LastMessage);
			}
			Directory.Delete(dir, true);
		}

		[Fact]
		public void SetupToDefaultResetPasswordAndChangeDeviceType()
		{
			using (ProgramHarness p = new ProgramHarness(EDeviceTypes.DitchMaster))
			{
				// The interval is first sent as 30 min. The first reset-to-default is declined
				// with No and leaves it; the second gets the default Yes, so the device takes a
				// new Setup's interval and the form reloads it.
				p.Run(f => p.Get<ComboBox>("cbInterval").SelectedIndex = (int)EStageIntervals._30_MIN);
				p.Answer(DialogResult.No);
				p.Click("OnSendSetup");
				p.Answer(DialogResult.No);
				p.Click("OnToolsSetSetupDefault");
				Assert.Equal("30 min", p.Text("cbInterval"));
				p.Click("OnToolsSetSetupDefault");
				Assert.Equal("This will reset all setup settings in the unit to the default! Are you sure you want to do this?", p.LastMessage);
				Assert.Equal(new Setup().Interval, p.DeviceSetup().Interval);
				Assert.NotEqual("30 min", p.Text("cbInterval"));

				p.Click("OnToolsResetPassword");
				Assert.Equal("The password has been reset.", p.LastMessage);

				// An unsent interval change makes the device type change warn that setup changes
				// will be lost; the harness answers that warning with its default.
				p.Run(f => p.Get<ComboBox>("cbInterval").SelectedIndex = (int)EStageIntervals._5_MIN);
				p.OnDialog<DeviceSelectDlg>(d =>
				{
					Assert.Equal("DitchMaster", d.cbDevice.Text);
					// The combo's indices follow the EDeviceTypes values, so the cast enum selects
					// WaterMonitor.
					d.cbDevice.SelectedIndex = (int)EDeviceTypes.WaterMonitor;
					ProgramHarness.Call(d, "OnBtnOk", d, EventArgs.Empty);
				});
				p.Click("OnToolsChangeDeviceType");
				Assert.Equal("The device type has been changed.", p.LastMessage);
				Assert.Contains(p.Messages, m => m.StartsWith("Changes you've made to the setup will be lost!"));
				Assert.Equal(EDeviceTypes.WaterMonitor, p.DeviceSetup().DeviceType);
				Assert.Equal("Level:", p.Text("labelStage"));
			}
		}
	}
}
