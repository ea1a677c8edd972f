using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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
	/// A fresh HOME, so that Mono's registry (under $HOME/.mono/registry) starts empty.
	/// </summary>
	public static class TestHome
	{
		public static string Use()
		{
			string home = Path.Combine(Path.GetTempPath(), "sdrcomm-home-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(home);
			Environment.SetEnvironmentVariable("HOME", home);
			// Mono read HOME when it started and keeps the registry root in KeyHandler.user_store
			FieldInfo store = typeof(RegistryKey).Assembly.GetType("Microsoft.Win32.KeyHandler")?.GetField("user_store", BindingFlags.Static | BindingFlags.NonPublic);
			store?.SetValue(null, Path.Combine(home, ".mono", "registry"));
			// and caches the open keys under the root it had (the root key included)
			foreach (string cache in new[] { "key_to_handler", "dir_to_handler" })
				((System.Collections.Hashtable)store?.DeclaringType.GetField(cache, BindingFlags.Static | BindingFlags.NonPublic)?.GetValue(null))?.Clear();
			return home;
		}
	}

	/// <summary>
	/// Runs the program's MainForm on a UI thread of its own against a device stand-in, with the saved
	/// settings pointing at it, as a user would after Options > Set Comm Port…. Message boxes are
	/// answered from a queue (Yes, or OK, when it is empty) and their texts kept; a dialog is handed to
	/// the handler queued for its type, which fills it in and closes it.
	/// </summary>
	public sealed class ProgramHarness : IDisposable
	{
		public readonly DeviceServer Server;
		public readonly List<string> Messages = new List<string>();
		public MainForm Form;
		private readonly Queue<DialogResult> answers = new Queue<DialogResult>();
		private readonly List<KeyValuePair<Type, Action<Form>>> dialogs = new List<KeyValuePair<Type, Action<Form>>>();
		private readonly HashSet<Form> handled = new HashSet<Form>();
		private readonly Thread ui;
		private static readonly Type messageBoxForm = typeof(Form).Assembly.GetType("System.Windows.Forms.MessageBox+MessageBoxForm");

		public ProgramHarness(EDeviceTypes type = EDeviceTypes.SDR, bool saveSettings = true)
		{
			TestHome.Use();
			Server = new DeviceServer(new Device(type, 2), 0);
			if (saveSettings)
			{
				RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Garvevex\SDRComm");
				key.SetValue("Port", "TCP/IP");
				key.SetValue("IPAddress", "127.0.0.1");
				key.SetValue("IPPort", Server.TcpPort);
				key.SetValue("PeriodicUpdate", 0);
				key.Close();
			}

			ManualResetEvent shown = new ManualResetEvent(false);
			ui = new Thread(() =>
			{
				Form = new MainForm();
				System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
				timer.Tick += (s, e) => AnswerOpenForms();
				timer.Start();
				Form.Shown += (s, e) => shown.Set();
				Application.Run(Form);
				timer.Dispose();
			});
			ui.SetApartmentState(ApartmentState.STA);
			ui.Start();
			Assert.True(shown.WaitOne(30000), "the main form did not show");
		}

		/// <summary>The answer to the next message box.</summary>
		public void Answer(params DialogResult[] results)
		{
			lock (answers)
				foreach (DialogResult r in results)
					answers.Enqueue(r);
		}

		/// <summary>The handler for the next dialog of type T: it fills the dialog in and closes it.</summary>
		public void OnDialog<T>(Action<T> fill) where T : Form
		{
			lock (dialogs)
				dialogs.Add(new KeyValuePair<Type, Action<Form>>(typeof(T), f => fill((T)f)));
		}

		/// <summary>Runs on the UI thread and waits for it, modal dialogs included.</summary>
		public void Run(Action<MainForm> action)
		{
			Form.Invoke((MethodInvoker)(() => action(Form)));
		}

		/// <summary>Calls one of MainForm's event handlers, as the control or menu item wired to it does.</summary>
		public void Click(string handler)
		{
			Run(f => Call(f, handler, f, EventArgs.Empty));
		}

		public static object Call(object target, string method, params object[] args)
		{
			return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
		}

		/// <summary>A private field of a form, read on the UI thread.</summary>
		public T Get<T>(string field, object owner = null)
		{
			T value = default(T);
			Run(f => value = Field<T>(owner ?? f, field));
			return value;
		}

		/// <summary>A private field of an object, read on the calling thread (a dialog handler's, say).</summary>
		public static T Field<T>(object owner, string field)
		{
			return (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
		}

		public string Text(string control)
		{
			string text = null;
			Run(f => text = Get<Control>(control).Text);
			return text;
		}

		/// <summary>A second connection to the stand-in, to change or read the device behind the program's back.</summary>
		public SDRCore Other()
		{
			SDRCore core = new SDRCore(ok => { });
			core.PortName = "TCP/IP";
			core.IPAddress = "127.0.0.1";
			core.IPPort = Server.TcpPort;
			Assert.True(core.Open());
			return core;
		}

		/// <summary>The setup the device holds now.</summary>
		public Setup DeviceSetup()
		{
			Setup s = new Setup();
			SDRCore core = Other();
			Assert.True(core.FetchSetup(s));
			core.Close();
			return s;
		}

		/// <summary>Waits up to ten seconds for a condition.</summary>
		public static void Wait(Func<bool> done)
		{
			for (int i = 0; i < 100 && !done(); i++)
				Thread.Sleep(100);
		}

		public string LastMessage
		{
			get { lock (Messages) return Messages.LastOrDefault(); }
		}

		private void AnswerOpenForms()
		{
			foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
			{
				if (f == Form || !f.Visible)
				{
					handled.Remove(f);
					continue;
				}
				if (!handled.Add(f))
					continue;
				// a dialog shown again (the program keeps some) is handled again, even when no tick saw it hidden
				f.VisibleChanged += (s, e) => { if (!f.Visible) handled.Remove(f); };
				if (f.GetType() == messageBoxForm)
				{
					lock (Messages)
						Messages.Add((string)messageBoxForm.GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f));
					MessageBoxButtons buttons = (MessageBoxButtons)messageBoxForm.GetField("msgbox_buttons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f);
					DialogResult answer = buttons == MessageBoxButtons.YesNo || buttons == MessageBoxButtons.YesNoCancel ? DialogResult.Yes : DialogResult.OK;
					lock (answers)
						if (answers.Count > 0)
							answer = answers.Dequeue();
					f.DialogResult = answer;
					continue;
				}
				Action<Form> fill = null;
				lock (dialogs)
				{
					int i = dialogs.FindIndex(d => d.Key.IsInstanceOfType(f));
					if (i >= 0)
					{
						fill = dialogs[i].Value;
						dialogs.RemoveAt(i);
					}
				}
				if (fill != null)
					fill(f);
			}
		}

		public void Dispose()
		{
			try
			{
				if (ui.IsAlive)
					Form.BeginInvoke((MethodInvoker)(() => Form.Close()));
				ui.Join(20000);
			}
			finally
			{
				Server.Dispose();
			}
		}
	}
}
