/*
 * Gives each test its own copy of the sample project in the temp folder and hosts the batch target
 * editor inside the main editor window. The constructor records every message text passed through
 * UA.Show and, unless given false, calls Open. Open loads Nightly.flbat and waits for the grid to
 * settle; Editor, Grid, Row, Names and Click work only after it has run. Pump and WhenOpen let a
 * test wait on, and answer, what happens in the message loop. Dispose disposes the window and
 * deletes the copy.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CatapultBatchTargetEditorKit;
using TELTATRO.CatapultMdiEditorApi;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CoreKit;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>A copy of stubs/Sample, its batch target opened in the editor inside the stand-in main window, as the example does.</summary>
	public sealed class SampleHost : IDisposable
	{
		/// <summary>
		/// A new GUID per host, so each test works in a folder of its own and can delete it whole.
		/// </summary>
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "flare-" + Guid.NewGuid().ToString("N"));
		public readonly CatapultProject Project;
		public readonly CatapultMdiEditor Main;
		public CatapultBatchTargetEditor Editor;

		/// <summary>The message boxes shown, each answered Yes (or OK).</summary>
		public readonly System.Collections.Generic.List<string> Messages = new System.Collections.Generic.List<string>();

		public SampleHost(bool open = true)
		{
			// The lambda keeps the text in Messages and answers Yes when the buttons are Yes/No,
			// OK for any other set, so every confirmation a test triggers goes ahead.
			UA.Show = (text, caption, buttons) => { Messages.Add(text); return buttons == MessageBoxButtons.YesNo ? DialogResult.Yes : DialogResult.OK; };
			// Four levels up from the test assembly's folder is where stubs/Sample is looked for.
			string sample = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/Sample"));
			// Any path containing "Output" or "Published" is skipped, so the copy starts with no
			// build output and nothing published.
			foreach (string file in Directory.GetFiles(sample, "*", SearchOption.AllDirectories).Where(f => !f.Contains("Output") && !f.Contains("Published")))
			{
				// The relative part keeps its leading separator. For example, sample
				// "/x/stubs/Sample" and file "/x/stubs/Sample/Project/Targets/Nightly.flbat" give
				// Folder + "/Project/Targets/Nightly.flbat".
				string copy = Folder + file.Substring(sample.Length);
				Directory.CreateDirectory(Path.GetDirectoryName(copy));
				File.Copy(file, copy);
			}
			Project = new CatapultProject(new Url(Path.Combine(Folder, "Sample.flprj")));
			Main = new CatapultMdiEditor(Project);
			if (open)
				Open();
		}

		public void Open()
		{
			Editor = new CatapultBatchTargetEditor(Project) { ParentEditor = Main, Dock = DockStyle.Fill };
			Main.Controls.Add(Editor);
			Main.Show();
			Editor.Open(new Url(BatchPath));
			// Waits until the grid has rows and no row's header cell is still a
			// StatusRowHeaderCell, so a test starts only once the rows have left that state.
			Pump(() => Grid.Rows.Count > 0 && Grid.Rows.Cast<DataGridViewRow>().All(r => !(r.HeaderCell is StatusRowHeaderCell)));
		}

		/// <summary>
		/// Reads the file from disk on every call, so it shows what the editor has saved rather
		/// than what it holds in memory. Loading from the path also sets Document.BaseURI, from
		/// which the file's SourceUrl is derived.
		/// </summary>
		public CatapultBatchTargetFile BatchFile()
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(BatchPath);
			return new CatapultBatchTargetFile(Project) { Document = doc };
		}

		public string TargetsFolder { get { return Path.Combine(Folder, "Project", "Targets"); } }
		public string BatchPath { get { return Path.Combine(TargetsFolder, "Nightly.flbat"); } }
		/// <summary>
		/// Single throws when the name is missing, or is found more than once anywhere under Main.
		/// </summary>
		public T Find<T>(string name) where T : Control { return (T)Main.Controls.Find(name, true).Single(); }
		public DataGridView Grid { get { return Find<DataGridView>("mTargets"); } }
		public DataGridViewRow Row(string name) { return Grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["Name"].Value == name); }
		public string[] Names { get { return Grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["Name"].Value).ToArray(); } }

		public void Click(string toolbarButton)
		{
			// The editor must hold exactly one ToolStrip, and the button is matched by its shown
			// text.
			Editor.Controls.OfType<ToolStrip>().Single().Items.Cast<ToolStripItem>().Single(i => i.Text == toolbarButton).PerformClick();
		}

		/// <summary>Raises one of the grid's mouse events as a user's click would.</summary>
		public void Raise(string handler, EventArgs e)
		{
			// The handler is the name of a non-public DataGridView instance method that takes a
			// single argument; it is invoked on Grid with e.
			typeof(DataGridView).GetMethod(handler, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(Grid, new object[] { e });
		}

		public static void Pump(Func<bool> done)
		{
			// Polls every 20 ms and runs Application.DoEvents so that queued window messages and
			// timers get handled. After 15 seconds it stops, and the final Assert.True fails the
			// test if the condition still does not hold.
			DateTime end = DateTime.Now.AddSeconds(15);
			while (!done() && DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			Assert.True(done());
		}

		/// <summary>Does the job to the next form of that type that opens (a modal dialog), from the message loop.</summary>
		public static void WhenOpen<T>(Action<T> job) where T : Form
		{
			// A Windows Forms timer ticks on the UI thread even inside a modal dialog's loop,
			// which is what lets the job reach the form. It must be started before the action that
			// shows the dialog, because that action blocks until the dialog closes.
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
			timer.Tick += (s, e) =>
			{
				T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
				if (form == null)
					return;
				// The timer is disposed before the job runs, so the job acts on only one form.
				timer.Dispose();
				job(form);
			};
			timer.Start();
		}

		public void Dispose()
		{
			// Main is disposed first, then the whole temp copy is deleted recursively.
			Main.Dispose();
			Directory.Delete(Folder, true);
		}
	}
}
