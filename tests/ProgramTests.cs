using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using DeviceStandIn;
using Garvevex.SDRComm;
using Garvevex.SDRCommPPC;
using Microsoft.Win32;
using Xunit;

namespace SDRComm.Tests
{
	/// <summary>
	/// The program's jobs, each from its start in MainForm, against the device stand-in.
	/// </summary>
	public class ProgramTests
	{
		[Fact]
		public void StartAsksToConnectAndFillsTheMainTabRefreshAndPeriodicUpdateRereadIt()
		{
			using (ProgramHarness p = new ProgramHarness())
			{
				// No answer was queued, so the harness answered this prompt with its default (Yes
				// for a Yes/No box, OK otherwise). The fields checked below come from the
				// connection that answer allowed.
				Assert.Equal("Connect to 127.0.0.1?", p.Messages[0]);
				Assert.Equal("SDR", p.Text("textStationName"));
				Assert.Equal("Stage not set! Please calibrate!", p.Text("textCalibrationStatus"));
				Assert.Equal("Not set!", p.Text("textTimeStatus"));
				Assert.StartsWith("Ok: 12.", p.Text("textBatteryStatus"));
				Assert.Equal("Enabled.", p.Text("textDischargeEqStatus"));

				// Calibrating through the second connection changes the device without MainForm
				// seeing it; only OnRefresh makes the form read it again, which the next two
				// assertions prove.
				SDRCore other = p.Other();
				Assert.True(other.Calibrate(4.25, 1));
				p.Click("OnRefresh");
				Assert.Equal("Ok.", p.Text("textCalibrationStatus"));
				Assert.Equal("4.25 ft", p.Text("textStage"));

				// The time is set through the other connection, which is then closed. The form's
				// time text changes only when a periodic update polls the device, so the test
				// waits up to ten seconds for it.
				Assert.True(other.SetTime(new DateTime(2024, 5, 6, 7, 8, 9)));
				other.Close();
				p.Click("OnCheckUpdatePeriodically");
				ProgramHarness.Wait(() => p.Text("textTimeStatus") != "Not set!");
				// Only a prefix is checked, so time that passes on the device before the poll does
				// not break the match.
				Assert.StartsWith("05/06/24 07:0", p.Text("textTimeStatus"));
			}
		}

		[Fact]
		public void SetCommPortReconnectsAndExitSavesTheChoice()
		{
			using (ProgramHarness p = new ProgramHarness())
			using (DeviceServer second = new DeviceServer(new Device(EDeviceTypes.WaterMonitor, 2), 0))
			{
				p.OnDialog<ComPortDlg>(d => { p.Get<ComboBox>("cbComPort", d).Text = "/dev/no-such-port"; d.DialogResult = DialogResult.OK; });
				p.Click("OnOptionsSetCommPort");
				Assert.Equal("Failed communicating with device. Please check comm settings and connections.", p.LastMessage);
				Assert.Equal("Disconnected.", p.Text("textStationName"));

				// The dialog opens showing the port chosen last time, which the handler checks
				// before switching to TCP/IP and the second server's port; the address field is
				// left as it was.
				p.OnDialog<ComPortDlg>(d =>
				{
					Assert.Equal("/dev/no-such-port", p.Get<ComboBox>("cbComPort", d).Text);
					p.Get<ComboBox>("cbComPort", d).Text = "TCP/IP";
					p.Get<TextBox>("textPort", d).Text = second.TcpPort.ToString();
					d.DialogResult = DialogResult.OK;
				});
				p.Click("OnOptionsSetCommPort");
				// The new connection's device type changes the main tab's labels as well as the
				// name.
				Assert.Equal("WaterMonitor", p.Text("textStationName"));
				Assert.Equal("Level:", p.Text("labelStage"));

				// Exit writes the chosen port back under the key the harness seeded, and the test
				// reads it straight from the fresh HOME's registry.
				p.Click("OnFileExit");
				RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Garvevex\SDRComm");
				Assert.Equal("TCP/IP", key.GetValue("Port"));
				Assert.Equal(second.TcpPort, key.GetValue("IPPort"));
				key.Close();
			}
		}

		[Fact]
		public void SetupTabSendsItsFieldsAndGetsThemBack()
		{
			using (ProgramHarness p = new ProgramHarness())
			{
				// The fields are set on the UI thread so their change handlers run as they would
				// for a user, and the status label then reports the setup as out of sync.
				p.Run(f =>
				{
					p.Get<TextBox>("textStationName2").Text = "Creek1";
					p.Get<ComboBox>("cbInterval").SelectedIndex = (int)EStageIntervals._30_MIN;
					p.Get<CheckBox>("checkLogDailyValues").Checked = false;
					p.Get<TextBox>("textWDID").Text = "1234";
					p.Get<ComboBox>("cbBatteryType").SelectedIndex = (int)EBatteryTypes.Alkaline;
					p.Get<TextBox>("textStageRightDigits").Text = "3";
					p.Get<ComboBox>("cbUnits").SelectedIndex = (int)EStageUnits.Meters;
				});
				Assert.Equal("Setup changed. Press \"Send Setup\" to re-sync.", p.Text("labelSetupStatus1"));
				// Sending the setup raises the calibrate question checked below, and this queued
				// No declines it.
				p.Answer(DialogResult.No);
				p.Click("OnSendSetup");
				Assert.Equal("The device needs to be calibrated. Would you like to calibrate now?", p.LastMessage);
				Assert.Equal("Setup is in-sync with device.", p.Text("labelSetupStatus1"));
				Assert.Equal("Creek1", p.Text("textStationName"));
				// Three decimals match the right-digits value of 3 just sent, with the unit now
				// meters.
				Assert.Matches(@"^\d+\.\d{3} m$", p.Text("textStage"));

				// The name is changed only in the form, then OnGetSetup overwrites it with the
				// device's copy, which proves the earlier send arrived.
				p.Run(f => p.Get<TextBox>("textStationName2").Text = "Elsewhere");
				p.Click("OnGetSetup");
				Assert.Equal("Creek1", p.Text("textStationName2"));
				Assert.Equal("30 min", p.Text("cbInterval"));
				Assert.False(p.Get<CheckBox>("checkLogDailyValues").Checked);
				Assert.Equal("1234", p.Text("textWDID"));
				Setup s = p.DeviceSetup();
				Assert.Equal(EBatteryTypes.Alkaline, s.BatteryType);
				Assert.Equal(3, s.StageRightDigits);
				Assert.Equal(EStageUnits.Meters, s.StageUnits);
			}
		}

		[Fact]
		public void SetupTabRejectsBadEntriesWithItsOwnMessages()
		{
			using (ProgramHarness p = new ProgramHarness())
			{
				// The validator is called directly with a CancelEventArgs, as the Validating event
				// would; 9 is out of range, so it cancels and shows the range message. The box is
				// then left holding text that is not a number.
				p.Run(f =>
				{
					TextBox digits = p.Get<TextBox>("textStageRightDigits");
					digits.Text = "9";
					CancelEventArgs e = new CancelEventArgs();
					ProgramHarness.Call(f, "ValidateStageRightDigits", digits, e);
					Assert.True(e.Cancel);
					digits.Text = "x";
				});
				Assert.Equal("Right Digits must be between 0 and 7, inclusive. ", p.LastMessage);
				p.Click("OnSendSetup");
				Assert.Equal("An error occurred converting one of the settings. Please correct the problem and try again.", p.LastMessage);
				// The device's right-digits value is still 2, so the failed conversion sent
				// nothing.
				Assert.Equal(2, p.DeviceSetup().StageRightDigits);
				p.Answer(DialogResult.No);		// leave without sending
			}
		}

		[Fact]
		public void MoreSetupEnablesTheSecondSensorAndConfiguresSensorOne()
		{
			using (ProgramHarness p = new ProgramHarness())
			{
				string averagingMessage = null;
				bool sensor2Button = false;
				// MoreSetupDlg's handler opens SensorDlg through OnClickConfigSensor1, where this
				// earlier-queued handler catches it. Both handlers defer their work with
				// BeginInvoke, so it runs after the dialog's modal loop has started, and set
				// DialogResult to close it.
				p.OnDialog<SensorDlg>(d =>
				{
					p.Get<TextBox>("textAveragingTime", d).Text = "20";
					d.BeginInvoke((MethodInvoker)(() =>
					{
						CancelEventArgs e = new CancelEventArgs();
						ProgramHarness.Call(d, "ValidateAveragingTime", p.Get<TextBox>("textAveragingTime", d), e);
						// The message is kept only when the validator cancels; 20 exceeds the
						// averaging range, and 10 then lets the dialog close with a valid entry.
						averagingMessage = e.Cancel ? p.LastMessage : null;
						p.Get<TextBox>("textAveragingTime", d).Text = "10";
						p.Get<ComboBox>("cbSensorType", d).SelectedIndex = 1;	// SDI-12: the SDR has no analog option
						d.DialogResult = DialogResult.OK;
					}));
				});
				p.OnDialog<MoreSetupDlg>(d => d.BeginInvoke((MethodInvoker)(() =>
				{
					// Calling the checkbox's OnClick toggles it as a click would, and the second
					// sensor's button is read right after that toggle.
					ProgramHarness.Call(p.Get<CheckBox>("checkEnableSensor2", d), "OnClick", EventArgs.Empty);
					sensor2Button = p.Get<Button>("btnConfigSensor2", d).Enabled;
					ProgramHarness.Call(d, "OnClickConfigSensor1", p.Get<Button>("btnConfigSensor1", d), EventArgs.Empty);
					d.DialogResult = DialogResult.OK;
				})));
				// Click returns only after both nested dialogs have closed, because Invoke waits
				// through their modal loops; the values they captured are checked here on the test
				// thread.
				p.Click("OnBtnMoreSetup");
				Assert.True(sensor2Button);
				Assert.Equal("Averaging time must be between 0 and 15, inclusive. ", averagingMessage);
				Assert.Equal("Setup changed. Press \"Send Setup\" to re-sync.", p.Text("labelSetupStatus1"));

				p.Answer(DialogResult.No);
				p.Click("OnSendSetup");
				Setup s = p.DeviceSetup();
				Assert.True(s.SecondarySensorEnable);
				Assert.Equal(10, s.SensorAveragingTime);
				Assert.Equal(ESensorTypes.SDI12, s.SensorType);
				Assert.True(p.Get<Button>("btnSetStage2").Enabled);
			}
		}

		[Fact]
		public void SetStageAndSetStage2CalibrateToTheEnteredValue()
		{
			using (ProgramHarness p = new ProgramHarness())
			{
				// The second sensor is enabled on the device through the other connection, then
				// Get Setup and Refresh bring the form up to date.
				SDRCore other = p.Other();
				Setup s = new Setup();
				Assert.True(other.FetchSetup(s));
				s.SecondarySensorEnable = true;
				Assert.True(other.SendSetup(s));
				other.Close();
				p.Click("OnGetSetup");
				p.Click("OnRefresh");

				p.OnDialog<SetStageDlg>(d => d.BeginInvoke((MethodInvoker)(() =>
				{
					p.Get<TextBox>("textCurrentStage", d).Text = "abc";
					// OnBtnOk is called twice in one dialog: first with text that is not a number,
					// which shows a conversion error, then with 4.25, which calibrates.
					ProgramHarness.Call(d, "OnBtnOk", d, EventArgs.Empty);
					p.Get<TextBox>("textCurrentStage", d).Text = "4.25";
					ProgramHarness.Call(d, "OnBtnOk", d, EventArgs.Empty);
				})));
				p.Click("OnBtnSetStage");
				Assert.StartsWith("An error occurred converting your entry to a stage value: ", p.LastMessage);
				Assert.Equal("Ok.", p.Text("textCalibrationStatus"));
				Assert.Equal("4.25 ft", p.Text("textStage"));

				p.OnDialog<SetStageDlg>(d =>
				{
					p.Get<TextBox>("textCurrentStage", d).Text = "7.5";
					ProgramHarness.Call(d, "OnBtnOk", d, EventArgs.Empty);
				});
				// The sender is btnSetStage2, and the result lands in the second stage field, so
				// the test relies on the sender choosing which sensor is calibrated.
				p.Run(f => ProgramHarness.Call(f, "OnBtnSetStage", p.Get<Button>("btnSetStage2"), EventArgs.Empty));
				Assert.Equal("7.50 ft", p.Text("textStage2"));
			}

			// For a WaterMonitor the value entered in the same dialog appears as distance to water
			// in the discharge fields.
			using (ProgramHarness p = new ProgramHarness(EDeviceTypes.WaterMonitor))
			{
				p.OnDialog<SetStageDlg>(d =>
				{
					p.Get<TextBox>("textCurrentStage", d).Text = "6";
					ProgramHarness.Call(d, "OnBtnOk", d, EventArgs.Empty);
				});
				p.Click("OnBtnSetStage");
				Assert.Equal("Dist to Water:", p.Text("labelDischarge"));
				Assert.Equal("6.000 ft", p.Text("textDischarge"));
			}
		}

		[Fact]
		public void ExitOffersToSendTheUnsentSetupAndSavesTheSettings()
		{
			using (ProgramHarness p = new ProgramHarness())
			{
				// Renaming the station leaves the setup unsent, so exit asks first, and a Cancel
				// answer keeps the form open.
				p.Run(f => p.Get<TextBox>("textStationName2").Text = "Renamed");
				p.Answer(DialogResult.Cancel);
				p.Click("OnFileExit");
				Assert.Equal("You have made changes to the setup that have not been sent to the SDR device. Do you want to send the setup before exiting?", p.LastMessage);
				Assert.True(p.Form.Visible);

				// Periodic update is turned on before the second exit so the saved flag can be
				// checked as 1, where the harness seeded 0; Yes sends the setup before closing.
				p.Click("OnCheckUpdatePeriodically");
				p.Answer(DialogResult.Yes);
				p.Click("OnFileExit");
				Assert.Equal("Renamed", p.DeviceSetup().StationName);
				RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Garvevex\SDRComm");
				Assert.Equal("127.0.0.1", key.GetValue("IPAddress"));
				Assert.Equal(p.Server.TcpPort, key.GetValue("IPPort"));
				Assert.Equal(1, key.GetValue("PeriodicUpdate"));
				key.Close();
			}
		}
	}
}
