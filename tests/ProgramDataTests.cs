/*
 * Drives the main form through ProgramHarness against a device with two days of history. Get looks
 * up controls by name on the form or on a dialog, Click calls a handler by its name, OnDialog
 * registers code to run on a dialog of a type opened by a later click, and Answer and LastMessage
 * deal with message boxes. The Data tab test reads the list and graph. The Download tests check
 * files written to disk and the messages the dialog shows. The Debug test shows and hides that tab
 * through the station name. Other gives a second SDRCore, which the tests use to change device
 * state or read it back.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Dratalin.GI;
using Garvevex.SDRComm;
using Garvevex.SDRCommPPC;
using Xunit;

namespace SDRComm.Tests
{
	/// <summary>
	/// The Data tab (recent data, More…, Graph), Data > Download… and the Debug tab, from MainForm,
	/// against the device stand-in (two days of history at 15 minutes).
	/// </summary>
	public class ProgramDataTests
	{
		/// <summary>
		/// Collects the text of each row of listViewData inside Run.
		/// </summary>
		private static string[] ListNames(ProgramHarness p)
		{
			string[] names = null;
			p.Run(f => names = p.Get<ListView>("listViewData").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());
			return names;
		}

		private static void Select(ProgramHarness p, string tab)
		{
			p.Run(f => p.Get<TabControl>("tabControl1").SelectedTab = p.Get<TabPage>(tab));
		}

		// Data > Download…: fill the dialog, press Download, and close it if the download did not;
		// pressed after the harness's tick, which answers the message boxes it shows
		private static void Download(ProgramHarness p, Action<ExportLogDlg> fill)
		{
			p.OnDialog<ExportLogDlg>(d =>
			{
				fill(d);
				// Queued with BeginInvoke so the press runs after fill has set the dialog up; a
				// dialog the press left open is cancelled so the click returns.
				d.BeginInvoke((MethodInvoker)(() =>
				{
					ProgramHarness.Call(d, "OnBtnDownload", d, EventArgs.Empty);
					if (d.DialogResult == DialogResult.None)
						d.DialogResult = DialogResult.Cancel;
				}));
			});
			// Opens the dialog, where the handler registered above takes over.
			p.Click("OnBtnDownload");
		}

		private static DateTime Time(string date, string time)
		{
			// Parses the separate date and time columns of a flat CSV row.
			return DateTime.ParseExact(date + " " + time, "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
		}

		[Fact]
		public void DataTabListsRecentDataByViewMoreWidensItAndGraphShowsTheSeries()
		{
			using (ProgramHarness p = new ProgramHarness())
			{
				SDRCore other = p.Other();
				// Made through a second connection that is closed before the Data tab is selected;
				// it is why Events lists exactly Password Change.
				Assert.True(other.ResetPassword());	// the device logs a Password Change event
				other.Close();
				Select(p, "tabData");
				Assert.NotEmpty(ListNames(p));
				// without CSV export the raw download stays at the download's file
				Assert.True(new FileInfo(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\log.csv").Length > 0);
				Assert.All(ListNames(p), n => Assert.Contains(n, new[] { "Stage", "Discharge", "Batt Voltage" }));
				p.Run(f => p.Get<ComboBox>("cbViewData").SelectedIndex = 1);	// Events
				Assert.Equal(new[] { "Password Change" }, ListNames(p));
				p.Run(f => p.Get<ComboBox>("cbViewData").SelectedIndex = 4);	// Daily Stage
				Assert.True(ListNames(p).Length <= 1, "half a day holds one midnight at most");

				// Choosing a week covers the whole two-day history, so Daily Stage shows two rows.
				p.OnDialog<MoreDataDlg>(d => { p.Get<RadioButton>("rbWeek", d).Checked = true; ProgramHarness.Call(d, "OnBtnOk", d, EventArgs.Empty); });
				p.Click("OnBtnMore");
				Assert.Equal(new[] { "Daily Stage", "Daily Stage" }, ListNames(p));

				string title = null, title2 = null;
				int points = 0, reds = 0;
				double normal = 0, zoomedOut = 0, back = 0;
				// Reads the graph as opened, zooms out and back, switches to series index 2
				// (Discharge), and counts the red pixels drawn before closing the dialog.
				p.OnDialog<GraphDlg>(d =>
				{
					Graph gr = p.Get<Graph>("gr", d);
					Func<double> span = () => gr.XAxis.MaxValue - gr.XAxis.MinValue;
					title = gr.Title.Text;
					points = gr.XDateValues.Length;
					normal = span();
					ProgramHarness.Call(d, "OnBtnZoomOut", d, EventArgs.Empty);
					zoomedOut = span();
					ProgramHarness.Call(d, "OnBtnZoomNormal", d, EventArgs.Empty);
					back = span();
					p.Get<ComboBox>("cbSeries", d).SelectedIndex = 2;
					title2 = gr.Title.Text;
					Bitmap bmp = new Bitmap(gr.Width, gr.Height);
					gr.DrawToBitmap(bmp, new Rectangle(0, 0, gr.Width, gr.Height));
					for (int x = 0; x < bmp.Width; x++)
						for (int y = 0; y < bmp.Height; y++)
						{
							Color c = bmp.GetPixel(x, y);
							if (c.R > 200 && c.G < 100 && c.B < 100)
								reds++;
						}
					d.Close();
				});
				p.Click("OnBtnGraph");
				Assert.Equal("Stage (ft)", title);
				// About 192 fifteen-minute readings over two days.
				Assert.InRange(points, 180, 200);
				Assert.InRange(zoomedOut / normal, 1.999, 2.001);
				Assert.Equal(normal, back);
				Assert.Equal("Discharge (cfs)", title2);
				Assert.True(reds > 200, "the series is drawn: " + reds + " red pixels");
			}
		}

		[Fact]
		public void DownloadWritesGroupCsvToTheDefaultFolderFlatCsvOverASpanAndGraphsIt()
		{
			// The current directory is replaced by a fresh folder and restored in finally.
			string cwd = Environment.CurrentDirectory;
			string work = Path.Combine(Path.GetTempPath(), "sdrcomm-download-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(work);
			Environment.CurrentDirectory = work;
			try
			{
				using (ProgramHarness p = new ProgramHarness())
				{
					string file = null;
					int graphed = 0;
					// Registered before the download so it is in place when the download opens the
					// graph.
					p.OnDialog<GraphDlg>(g => { graphed = p.Get<Graph>("gr", g).XDateValues.Length; g.Close(); });
					Download(p, d =>
					{
						// Records the default folder and file name the dialog offers before any
						// change.
						file = Path.Combine(p.Get<TextBox>("textDir", d).Text, p.Get<TextBox>("textFileName", d).Text);
						p.Get<ComboBox>("cbDownload", d).SelectedIndex = 1;	// whole log
						p.Get<CheckBox>("checkDisplayGraph", d).Checked = true;
					});
					// the Windows CE folder is a folder of that name in the current one
					Assert.Equal(@"\My Documents\SDRComm\/SDR " + DateTime.Now.ToString("yyyy-MM-dd") + ".txt", file);
					// The group CSV has a station-name header, the station row and a column
					// header, then one data row per time at whole minutes.
					string[] lines = File.ReadAllLines(Path.Combine(work, file));
					Assert.StartsWith("' station name, wdid,", lines[0]);
					Assert.StartsWith("SDR, ", lines[1]);
					Assert.Equal("' date time,Stage,units,quality,Discharge,units,quality,Daily Stage,units,quality,Volume,units,quality,Batt Voltage,units,quality,Daily Discharge,units,quality,Events", lines[2]);
					Assert.InRange(lines.Length - 3, 190, 200);
					Assert.All(lines.Skip(3), l => Assert.Matches(@"^\d\d/\d\d/\d{4} \d\d:\d\d:00,", l));
					Assert.Contains(lines, l => l.Contains(",ft,") && l.Contains(",cfs,") && l.Contains(",V,"));
					// The graph handler may still be pending when Download returns, so this waits
					// for it.
					ProgramHarness.Wait(() => graphed > 0);
					Assert.InRange(graphed, 180, 200);

					DateTime start = DateTime.Now.AddDays(-1);
					Download(p, d =>
					{
						p.Get<ComboBox>("cbDownload", d).SelectedIndex = 3;	// start time to end of log
						p.Get<DateTimePicker>("dtpStartTime", d).Value = start;
						p.Get<TextBox>("textFileName", d).Text = "flat.csv";
						p.Get<ComboBox>("cbContent", d).SelectedIndex = (int)EDownloadContents.DATA_AND_EVENTS;
						p.Get<ComboBox>("cbFormat", d).SelectedIndex = (int)EExportFormats.FLAT_CSV;
						p.Get<CheckBox>("checkSeparateDateTime", d).Checked = true;
						p.Get<CheckBox>("checkDisplayGraph", d).Checked = false;
					});
					lines = File.ReadAllLines(Path.Combine(work, @"\My Documents\SDRComm\", "flat.csv"));
					Assert.Equal("' date,time,label,value,units,quality", lines[2]);
					string[][] rows = lines.Skip(3).Select(l => l.Split(',')).ToArray();
					// Three rows per time across about 96 quarter-hours in the last day.
					Assert.InRange(rows.Length, 3 * 94, 3 * 98);
					// Rows may start up to one second before the chosen start time.
					Assert.All(rows, r => Assert.True(Time(r[0], r[1]) >= start.AddSeconds(-1), r[0] + " " + r[1]));
					Assert.Contains(rows, r => r[2] == "Stage" && r[4] == "ft");
					Assert.Contains(rows, r => r[2] == "Log Downloaded");
				}
			}
			finally
			{
				Environment.CurrentDirectory = cwd;
				Directory.Delete(work, true);
			}
		}

		[Fact]
		public void DownloadRefusesAnUnusableFolderAsksBeforeOverwritingAndReportsAnEmptyLog()
		{
			string dir = Path.Combine(Path.GetTempPath(), "sdrcomm-log-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			try
			{
				using (ProgramHarness p = new ProgramHarness())
				{
					// A file stands where a folder is needed, so creating the sub folder under it
					// fails.
					string blocker = Path.Combine(dir, "a file");
					File.WriteAllText(blocker, "");
					Download(p, d => p.Get<TextBox>("textDir", d).Text = Path.Combine(blocker, "sub"));
					Assert.Equal("Failed creating the specified directory.", p.LastMessage);

					Action<ExportLogDlg, int, string> to = (d, span, name) =>
					{
						p.Get<TextBox>("textDir", d).Text = dir;
						p.Get<TextBox>("textFileName", d).Text = name;
						p.Get<ComboBox>("cbDownload", d).SelectedIndex = span;
					};
					// Index 1 downloads the whole log, which fills more than 10000 bytes.
					Download(p, d => to(d, 1, "log.txt"));
					long length = new FileInfo(Path.Combine(dir, "log.txt")).Length;
					Assert.True(length > 10000);

					// No is queued before the overwrite question, so the existing file keeps its
					// length.
					p.Answer(DialogResult.No);
					Download(p, d => to(d, 0, "log.txt"));
					Assert.Equal("The file specified already exists. Overwrite file?", p.LastMessage);
					Assert.Equal(length, new FileInfo(Path.Combine(dir, "log.txt")).Length);

					// Span index 0 now yields no entries, and no file is written.
					Download(p, d => to(d, 0, "new.txt"));
					Assert.Equal("The downloaded log was empty.", p.LastMessage);
					Assert.False(File.Exists(Path.Combine(dir, "new.txt")));
				}
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void DebugTabShowsForProductionGetsAndClearsAssertsAcceleratesAndResetsToFactoryDefaults()
		{
			using (ProgramHarness p = new ProgramHarness())
			{
				// The Debug tab is shown only while it is among the tab pages.
				Func<bool> debugShown = () =>
				{
					bool shown = false;
					p.Run(f => shown = p.Get<TabControl>("tabControl1").TabPages.Contains(p.Get<TabPage>("tabDebug")));
					return shown;
				};
				Assert.False(debugShown());
				// Sending setup with the station name Production adds the Debug tab; No answers
				// the message box the send raises.
				p.Run(f => p.Get<TextBox>("textStationName2").Text = "Production");
				p.Answer(DialogResult.No);
				p.Click("OnSendSetup");
				Assert.True(debugShown());

				SDRCore other = p.Other();
				// a request with a spoilt CRC makes the device assert
				other.Port.Write(new byte[] { 0xAA, 1, 0x70, 0x00, 0, 0, 0x12, 0x34 });
				Thread.Sleep(200);
				// Selecting the Debug tab fills textAsserts.
				Select(p, "tabDebug");
				Assert.Contains("bad CRC", p.Text("textAsserts"));

				// Answering No leaves the asserts; with no No queued, the second clear empties
				// them.
				p.Answer(DialogResult.No);
				p.Click("OnBtnClearAsserts");
				p.Click("OnBtnGetAsserts");
				Assert.Contains("bad CRC", p.Text("textAsserts"));
				p.Click("OnBtnClearAsserts");
				Assert.Equal("", p.Text("textAsserts"));

				p.Click("OnBtnSetAcceleratedMode");
				// The second connection confirms accelerated mode (operating mode 1).
				Assert.True(other.FetchStatus());
				Assert.Equal(1, other.Status.OperatingMode);

				// pressed on the Debug tab, which goes with the station name
				p.Run(f => p.Get<Button>("btnSetToFactoryDefaults").Focus());
				// Factory defaults show the power-down warning, put the station name back to SDR,
				// hide the Debug tab and return the operating mode to 0.
				p.Click("OnBtnSetToFactoryDefaults");
				Assert.StartsWith("Do NOT power down", p.LastMessage);
				Assert.Equal("SDR", p.Text("textStationName"));
				Assert.False(debugShown());
				Assert.True(other.FetchStatus());
				Assert.Equal(0, other.Status.OperatingMode);
				other.Close();
			}
		}
	}
}
