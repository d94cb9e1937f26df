using System;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CatapultBatchTargetEditorKit;
using TELTATRO.CatapultBatchTargetEditorKit.Extensions;
using TELTATRO.CoreKit;
using TELTATRO.TaskSchedulerKit;
using Xunit;

namespace Tests
{
	public class ScheduleTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance of the class for each test, so every test gets its own host
		/// and project copy.
		/// </summary>
		private readonly SampleHost mHost = new SampleHost(false);

		public void Dispose()
		{
			// The trial test sets nothing itself and depends on InTrial being true, so tests that
			// clear it must not leave it cleared.
			GlobalVariables.InTrial = true;
			mHost.Dispose();
		}

		private static void StopScheduler()
		{
			// Folder is internal to the scheduler kit, so it is read by reflection. Deleting it
			// makes TaskSchedulerRunning false, and the service then reports Stopped.
			string folder = (string)typeof(TaskSchedulerHelper).GetField("Folder", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
			if (Directory.Exists(folder))
				Directory.Delete(folder, true);
		}

		private void ShowSchedulePage()
		{
			// The schedule page is taken to be the tab at index 1.
			mHost.Editor.PropertiesDialog.Controls.OfType<TabControl>().Single().SelectedIndex = 1;
		}

		private void Click(string button)
		{
			// The button may be enabled only after the page has updated, so the click waits for
			// that, for up to 15 seconds.
			SampleHost.Pump(() => mHost.Find<Button>(button).Enabled);
			mHost.Find<Button>(button).PerformClick();
		}

		/// <summary>
		/// The task name is derived from the batch file as saved on disk.
		/// </summary>
		private Task OpenTask(ScheduledTasks tasks) { return tasks.OpenTask(mHost.BatchFile().GetTaskName()); }

		[Fact]
		public void Trial_warns_deletes_the_task_and_disables_the_buttons()
		{
			// The scheduler runs and a task already exists, saved with the batch file, before the
			// editor opens. Trial mode must therefore both warn and remove that task.
			ServiceController.GetServices()[0].Start();
			TELTATRO.CatapultProjectKit.CatapultBatchTargetFile file = mHost.BatchFile();
			file.CreateTask();
			file.Document.Save(mHost.BatchPath);

			mHost.Open();
			ShowSchedulePage();

			// Exactly one message is expected, and only the trial warning.
			Assert.Equal(new[] { "Scheduled tasks for batch targets do not work in trial mode." }, mHost.Messages);
			using (ScheduledTasks tasks = new ScheduledTasks())
				Assert.Null(OpenTask(tasks));
			Assert.All(new[] { "mStartService", "mCreateOrDeleteTask", "mNewTrigger", "mEditTrigger" }, b => Assert.False(mHost.Find<Button>(b).Enabled));
		}

		[Fact]
		public void J9_starts_the_service_creates_the_task_and_deletes_it()
		{
			GlobalVariables.InTrial = false;
			StopScheduler();
			mHost.Open();
			Assert.Equal("Stopped", mHost.Find<Label>("mSchedulerStatus").Text);

			ShowSchedulePage();

			// Showing the page with the scheduler stopped sets the service's Start value to 2,
			// which Windows uses for automatic start, and gets the service running.
			Assert.Equal(2, Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Services\Schedule").GetValue("Start"));
			Assert.Equal("Running", mHost.Find<Label>("mSchedulerStatus").Text);
			TELTATRO.CatapultProjectKit.CatapultBatchTargetFile file = mHost.BatchFile();
			string guid = file.ID;
			string taskName = file.GetTaskName();
			Assert.EndsWith(" Batch Build V1 (" + guid + ").job", taskName);
			Assert.Equal(taskName, mHost.Find<TextBox>("mTaskName").Text);
			// The batch target is passed by its name relative to the targets folder, and the task
			// is tied to the batch file through its Guid.
			Assert.EndsWith("madbuild.exe -project \"" + mHost.Project.SourceUrl + "\" -batch \"Nightly.flbat\" -minimize true -log true -job " + guid, mHost.Find<TextBox>("mTaskAction").Text);

			// The button asks before deleting. The host answers Yes, so the task goes away and the
			// button switches back to Create Task.
			Click("mCreateOrDeleteTask");
			Assert.Contains("Are you sure you want to delete the scheduled task?", mHost.Messages);
			using (ScheduledTasks tasks = new ScheduledTasks())
				Assert.Null(tasks.OpenTask(taskName));
			Assert.Equal("Create Task", mHost.Find<Button>("mCreateOrDeleteTask").Text);
		}

		[Fact]
		public void J10_triggers_are_made_edited_listed_kept_with_the_task_and_deleted()
		{
			GlobalVariables.InTrial = false;
			ServiceController.GetServices()[0].Start();
			mHost.Open();
			ShowSchedulePage();
			DataGridView list = mHost.Find<DataGridView>("mTriggers");
			// This start falls on a Friday, which the weekly text checked at 929 relies on.
			DateTime start = new DateTime(2026, 12, 11, 9, 30, 0);

			// Kind index 2 is Weekly, as the row checked at 928 shows; later, index 3 gives
			// Monthly and index 5 gives At startup.
			SampleHost.WhenOpen<TriggerDialog>(dialog =>
			{
				((ComboBox)dialog.Controls.Find("mKind", true)[0]).SelectedIndex = 2;
				((DateTimePicker)dialog.Controls.Find("mStartDate", true)[0]).Value = start.Date;
				((DateTimePicker)dialog.Controls.Find("mStartTime", true)[0]).Value = start;
				((Button)dialog.AcceptButton).PerformClick();
			});
			Click("mNewTrigger");
			// The columns are the kind, the trigger's own ToString text (here "At <time> every
			// Friday of every week, starting <date>") and whether it is enabled.
			Assert.Equal(new object[] { "Weekly", new WeeklyTrigger { Start = start }.ToString(), "Enabled" }, new[] { 0, 1, 2 }.Select(i => list.Rows[0].Cells[i].Value));
			Assert.Contains("every Friday", (string)list.Rows[0].Cells[1].Value);

			int shownKind = -1;
			SampleHost.WhenOpen<TriggerDialog>(dialog =>
			{
				ComboBox kind = (ComboBox)dialog.Controls.Find("mKind", true)[0];
				shownKind = kind.SelectedIndex;
				// The edit dialog splits the start into a date picker and a time picker; their
				// date and time of day together must rebuild the same start.
				Assert.Equal(start, ((DateTimePicker)dialog.Controls.Find("mStartDate", true)[0]).Value.Date + ((DateTimePicker)dialog.Controls.Find("mStartTime", true)[0]).Value.TimeOfDay);
				kind.SelectedIndex = 3;
				((Button)dialog.AcceptButton).PerformClick();
			});
			Click("mEditTrigger");
			// shownKind is filled in by the dialog job during Click, so it is checked only after
			// Click returns.
			Assert.Equal(2, shownKind);

			SampleHost.WhenOpen<TriggerDialog>(dialog =>
			{
				((ComboBox)dialog.Controls.Find("mKind", true)[0]).SelectedIndex = 5;
				((Button)dialog.AcceptButton).PerformClick();
			});
			Click("mNewTrigger");
			Assert.Equal(new object[] { "Monthly", "At startup" }, list.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value));

			// The task saved in the scheduler keeps the triggers in list order. The edit changed
			// the kind but kept the start, so the Monthly trigger still has the original time.
			using (ScheduledTasks tasks = new ScheduledTasks())
			{
				Task task = OpenTask(tasks);
				Assert.Equal(start, Assert.IsType<MonthlyTrigger>(task.Triggers[0]).Start);
				Assert.IsType<OnSystemStartTrigger>(task.Triggers[1]);
			}

			// Delete acts on the selected row, and the confirmation is answered Yes.
			list.Rows[0].Selected = true;
			Click("mDeleteTrigger");
			Assert.Contains("Are you sure you want to delete this trigger?", mHost.Messages);
			Assert.Equal(new object[] { "At startup" }, list.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value));
			// The scheduler folder is shared by all tests and survives Dispose, so the task is
			// removed here.
			mHost.BatchFile().DeleteTask();
		}

		[Fact]
		public void J11_renaming_the_batch_target_renames_the_tasks_batch_parameter()
		{
			ServiceController.GetServices()[0].Start();
			TELTATRO.CatapultProjectKit.CatapultBatchTargetFile file = mHost.BatchFile();
			file.CreateTask();

			// Only the task is renamed; the batch file keeps its name, so its GetTaskName still
			// finds the task.
			file.RenameTask(new Url(Path.Combine(mHost.TargetsFolder, "Weekly.flbat")));

			using (ScheduledTasks tasks = new ScheduledTasks())
			{
				string parameters = tasks.OpenTask(file.GetTaskName()).Parameters;
				// After the rename, the task's parameters must match those built for the new path
				// exactly.
				Assert.Equal(file.CreateParameters(mHost.Project.SourceUrl, new Url(Path.Combine(mHost.TargetsFolder, "Weekly.flbat"))), parameters);
				Assert.Contains("-batch \"Weekly.flbat\"", parameters);
				// The task is deleted and checked as gone, so the shared scheduler folder is left
				// without it.
				file.DeleteTask();
				Assert.Null(tasks.OpenTask(file.GetTaskName()));
			}
		}
	}
}
