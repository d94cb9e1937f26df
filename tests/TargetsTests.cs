/*
 * Exercises the batch target editor end to end through SampleHost, a disposable fixture that each
 * test creates in its own using block. The tests tick grid cells and column headers and check
 * three things: the undoable operation this records, the batch XML written by Save, and the cells
 * the page fills in. Other tests cover last publish times, console output from a double-click, and
 * reloads or renames after target files change on disk.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CatapultBatchTargetEditorKit.Extensions;
using TELTATRO.CoreKit;
using Xunit;

namespace Tests
{
	public class TargetsTests
	{
		/// <summary>
		/// Loads the batch file from disk on every call, so it only sees what Save wrote. It
		/// returns null when no Target element carries that Name.
		/// </summary>
		private static XmlElement SavedEntry(SampleHost host, string name)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(host.BatchPath);
			return (XmlElement)doc.SelectSingleNode("//Target[@Name='" + name + "']");
		}

		[Fact]
		public void J2_lists_the_projects_targets_with_the_batch_targets_ticks()
		{
			using (SampleHost host = new SampleHost())
			{
				// The comparison is ordered, so the grid must list the targets in exactly this
				// sequence.
				Assert.Equal(new[] { "HTML5.fltar", "Manual.fltar", "OldHelp.fltar" }, host.Names);
				DataGridViewRow manual = host.Row("Manual.fltar");
				Assert.Equal("PDF", manual.Cells["Type"].Value);
				Assert.Equal(true, manual.Cells["Build"].Value);
				Assert.Equal(false, manual.Cells["Publish"].Value);
				Assert.Null(manual.Cells["LastBuilt"].Value);
				// OldHelp is drawn gray and Manual black. The Build header starts with ☐, and the
				// next test expects ☑ after a single tick.
				Assert.Equal(Color.DarkGray, host.Row("OldHelp.fltar").DefaultCellStyle.ForeColor);
				Assert.Equal(Color.Black, manual.DefaultCellStyle.ForeColor);
				Assert.Equal("Build ☐", host.Grid.Columns["Build"].HeaderText);
			}
		}

		[Fact]
		public void J3_a_ticked_cell_is_an_undoable_operation_and_is_saved()
		{
			using (SampleHost host = new SampleHost())
			{
				host.Row("OldHelp.fltar").Cells["Build"].Value = true;

				Assert.Equal("Build ☑", host.Grid.Columns["Build"].HeaderText);
				// Single() also asserts that the tick produced exactly one operation holding one
				// change. Its property bags hold the "targets" XML after and before the tick.
				PropertyChange change = (PropertyChange)host.Editor.OperationManager.UndoableOperations.Single().Changes.Single();
				Assert.Contains("Name=\"OldHelp.fltar\" Type=\"WebHelp\" Build=\"True\"", (string)change.PropertyBag[new DialogPropertyPath("targets")]);
				Assert.DoesNotContain("OldHelp.fltar", (string)change.UndoPropertyBag[new DialogPropertyPath("targets")]);

				host.Click("Save");
				XmlElement saved = SavedEntry(host, "OldHelp.fltar");
				Assert.Equal("True", saved.GetAttribute("Build"));
				// The saved entry carries Build but no Icon attribute, and no Removed.fltar entry
				// survives the save.
				Assert.False(saved.HasAttribute("Icon"));
				Assert.Null(SavedEntry(host, "Removed.fltar"));
			}
		}

		[Fact]
		public void J3_a_header_click_ticks_then_clears_the_whole_column()
		{
			using (SampleHost host = new SampleHost())
			{
				int publish = host.Grid.Columns["Publish"].Index;
				// Row index -1 addresses the column header, and the click lands at its centre.
				Rectangle header = host.Grid.GetCellDisplayRectangle(publish, -1, false);
				MouseEventArgs headerClick = new MouseEventArgs(MouseButtons.Left, 1, header.X + header.Width / 2, header.Y + header.Height / 2, 0);

				host.Raise("OnMouseDown", headerClick);
				Assert.Equal("Publish ☑", host.Grid.Columns["Publish"].HeaderText);
				host.Click("Save");
				Assert.All(host.Names, name => Assert.Equal("True", SavedEntry(host, name).GetAttribute("Publish")));

				// The same header click raised a second time clears every Publish cell instead of
				// ticking them.
				host.Raise("OnMouseDown", headerClick);
				Assert.Equal("Publish ☐", host.Grid.Columns["Publish"].HeaderText);
				Assert.All(host.Grid.Rows.Cast<DataGridViewRow>(), row => Assert.Equal(false, row.Cells[publish].Value));
				Assert.True(host.Editor.OperationManager.UndoableOperations.Count > 0);
			}
		}

		[Fact]
		public void J5_double_clicking_a_target_asks_the_host_to_open_it()
		{
			using (SampleHost host = new SampleHost())
			using (StringWriter output = new StringWriter())
			{
				// Console output is swapped back in finally so a failing raise cannot leave
				// Console redirected for later tests.
				TextWriter console = Console.Out;
				Console.SetOut(output);
				try
				{
					host.Grid.ClearSelection();
					host.Row("Manual.fltar").Selected = true;
					host.Raise("OnCellDoubleClick", new DataGridViewCellEventArgs(1, host.Row("Manual.fltar").Index));
				}
				finally
				{
					Console.SetOut(console);
				}
				// The double-click on column 1 must print the full path under TargetsFolder and
				// nothing else.
				Assert.Equal(Path.Combine(host.TargetsFolder, "Manual.fltar"), output.ToString().Trim());
			}
		}

		[Fact]
		public void J4_last_publish_is_the_newest_log_among_reachable_destinations()
		{
			using (SampleHost host = new SampleHost(false))
			{
				string destinations = Path.Combine(host.Folder, "Project", "Destinations");
				// Gone points at a folder that does not exist, and Central uses the central
				// publish type. Missing.fldes is never written.
				File.WriteAllText(Path.Combine(destinations, "Gone.fldes"), "<CatapultDestination PublishType=\"file system\" Directory=\"NoSuchFolder\" />");
				File.WriteAllText(Path.Combine(destinations, "Central.fldes"), "<CatapultDestination PublishType=\"central\" />");
				File.WriteAllText(Path.Combine(host.TargetsFolder, "Two.fltar"), "<CatapultTarget Type=\"HTML5\"><Destination Path=\"Project/Destinations/Folder.fldes\" />" +
					"<Destination Path=\"Project/Destinations/Gone.fldes\" /><Destination Path=\"Project/Destinations/Central.fldes\" /><Destination Path=\"Project/Destinations/Missing.fldes\" /></CatapultTarget>");
				var target = host.Project.LoadTarget(new Url(Path.Combine(host.TargetsFolder, "Two.fltar")), false);

				Directory.CreateDirectory(Path.Combine(host.Folder, "Published"));
				// With an empty Published folder none of the four destinations yields a log, so
				// the time is null.
				Assert.Null(target.GetLastPublishTimeAsync().Result);

				// The expected time is the last write time of Publish-<target name>.mclog.zip.
				// Here that is 2026-03-04 05:06:07, set just below.
				string log = Path.Combine(host.Folder, "Published", "Publish-Two.mclog.zip");
				File.WriteAllText(log, "zipped log");
				DateTime published = new DateTime(2026, 3, 4, 5, 6, 7);
				File.SetLastWriteTime(log, published);
				Assert.Equal(published, target.GetLastPublishTimeAsync().Result);

				var manual = host.Project.LoadTarget(new Url(Path.Combine(host.TargetsFolder, "Manual.fltar")), false);
				// TryGetLastPublishTimeAsync on Manual must also come back null.
				Assert.Null(manual.TryGetLastPublishTimeAsync().Result);
			}
		}

		[Fact]
		public void J8_build_and_publish_reach_the_host_with_the_batch_target_and_the_page_shows_the_times()
		{
			using (SampleHost host = new SampleHost())
			{
				host.Click("Build Batch Target");
				// Only rows with Build ticked (HTML5 and Manual) get a LastBuilt value. Building
				// alone writes no publish log.
				Assert.NotNull(host.Row("HTML5.fltar").Cells["LastBuilt"].Value);
				Assert.NotNull(host.Row("Manual.fltar").Cells["LastBuilt"].Value);
				Assert.Null(host.Row("OldHelp.fltar").Cells["LastBuilt"].Value);
				Assert.False(File.Exists(Path.Combine(host.Folder, "Published", "Publish-HTML5.mclog.zip")));

				host.Click("Publish Batch Target");
				// Publishing completes asynchronously, so Pump spins until HTML5's cell is filled.
				// Manual stays empty because its Publish tick is off.
				SampleHost.Pump(() => host.Row("HTML5.fltar").Cells["LastPublished"].Value != null);
				Assert.Null(host.Row("Manual.fltar").Cells["LastPublished"].Value);
			}
		}

		[Fact]
		public void J6_a_target_file_changed_outside_reloads_the_page_keeping_the_ticks()
		{
			using (SampleHost host = new SampleHost())
			{
				host.Row("OldHelp.fltar").Cells["Publish"].Value = true;
				// The new file triggers a reload that Pump waits for. OldHelp's unsaved Publish
				// tick must survive that reload.
				File.WriteAllText(Path.Combine(host.TargetsFolder, "Added.fltar"), "<CatapultTarget Type=\"EPUB\" />");

				SampleHost.Pump(() => host.Names.Contains("Added.fltar"));
				Assert.Equal(true, host.Row("OldHelp.fltar").Cells["Publish"].Value);
			}
		}

		[Fact]
		public void J7_a_moved_target_keeps_its_ticks_under_its_new_name()
		{
			using (SampleHost host = new SampleHost())
			{
				host.Row("Manual.fltar").Cells["Publish"].Value = true;
				string from = Path.Combine(host.TargetsFolder, "HTML5.fltar");
				string to = Path.Combine(host.TargetsFolder, "Web.fltar");
				File.Move(from, to);

				// The move event is delivered directly rather than waiting for a file watcher.
				host.Editor.OnMainThreadFileSetEvent(new FileSetEventArgs(FileSetAction.MovedFiles, new UrlList(from), new UrlList(to)));

				XmlElement entry = (XmlElement)host.Editor.Document.SelectSingleNode("//Target[@Name='Web.fltar']");
				Assert.Equal("True", entry.GetAttribute("Publish"));
				// After the tick and the move there is still exactly one undoable operation. Its
				// undo snapshot already names Web.fltar, so the rename rewrites stored history
				// instead of adding a step.
				PropertyChange change = (PropertyChange)host.Editor.OperationManager.UndoableOperations.Single().Changes.Single();
				Assert.Contains("<Target Name=\"Web.fltar\" Build=\"True\" Publish=\"True\" />", (string)change.UndoPropertyBag[new DialogPropertyPath("targets")]);
				// Web.fltar now sorts last, and both Publish ticks carry over to the renamed and
				// untouched rows.
				Assert.Equal(new[] { "Manual.fltar", "OldHelp.fltar", "Web.fltar" }, host.Names);
				Assert.Equal(true, host.Row("Web.fltar").Cells["Publish"].Value);
				Assert.Equal(true, host.Row("Manual.fltar").Cells["Publish"].Value);
			}
		}
	}
}
