// Stand-in for TELTATRO.TaskSchedulerKit, which drives the Windows Task Scheduler: here each task is
// an XML file in one folder, the scheduler's own place; the scheduler runs while that folder exists.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;

namespace TELTATRO.TaskSchedulerKit
{
	public static class TaskSchedulerHelper
	{
		internal static readonly string Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TELTATRO.TaskScheduler");

		public static bool TaskSchedulerRunning() { return Directory.Exists(Folder); }
	}

	public class ScheduledTasks : IDisposable
	{
		public string[] GetTaskNames() { return Directory.GetFiles(TaskSchedulerHelper.Folder).Select(Path.GetFileName).ToArray(); }
		public Task CreateTask(string name) { return new Task(Path.Combine(TaskSchedulerHelper.Folder, name)); }

		/// <summary>The task of that name; null if none.</summary>
		public Task OpenTask(string name)
		{
			string path = Path.Combine(TaskSchedulerHelper.Folder, name);
			return File.Exists(path) ? new Task(path).Load() : null;
		}

		public void DeleteTask(string name)
		{
			if (name != null)
				File.Delete(Path.Combine(TaskSchedulerHelper.Folder, name));
		}

		public void Dispose() { }
	}

	[Flags]
	public enum TaskFlags { RunOnlyIfLoggedOn = 0x2000 }

	public class Task
	{
		private readonly string mPath;
		private string mAccount;

		internal Task(string path) { mPath = path; }

		public string ApplicationName { get; set; }
		public string Comment { get; set; }
		public string Parameters { get; set; }
		public ProcessPriorityClass Priority { get; set; }
		public TaskFlags Flags { get; set; }
		public List<Trigger> Triggers { get; } = new List<Trigger>();

		public void SetAccountInformation(string account, string password) { mAccount = account; }
		public void Close() { }

		internal Task Load()
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(mPath);
			XmlElement root = doc.DocumentElement;
			ApplicationName = root.GetAttribute("ApplicationName");
			Comment = root.GetAttribute("Comment");
			Parameters = root.GetAttribute("Parameters");
			Priority = (ProcessPriorityClass)Enum.Parse(typeof(ProcessPriorityClass), root.GetAttribute("Priority"));
			Flags = (TaskFlags)Enum.Parse(typeof(TaskFlags), root.GetAttribute("Flags"));
			mAccount = root.GetAttribute("Account");
			foreach (XmlElement element in root.ChildNodes)
			{
				Trigger trigger = (Trigger)Activator.CreateInstance(typeof(Trigger).Assembly.GetType(typeof(Trigger).Namespace + "." + element.Name));
				trigger.Disabled = element.GetAttribute("Disabled") == "True";
				if (trigger is StartableTrigger)
					((StartableTrigger)trigger).Start = XmlConvert.ToDateTime(element.GetAttribute("Start"), XmlDateTimeSerializationMode.Unspecified);
				Triggers.Add(trigger);
			}
			return this;
		}

		public void Save()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement("Task"));
			root.SetAttribute("ApplicationName", ApplicationName);
			root.SetAttribute("Comment", Comment);
			root.SetAttribute("Parameters", Parameters);
			root.SetAttribute("Priority", Priority.ToString());
			root.SetAttribute("Flags", Flags.ToString());
			root.SetAttribute("Account", mAccount);
			foreach (Trigger trigger in Triggers)
			{
				XmlElement element = (XmlElement)root.AppendChild(doc.CreateElement(trigger.GetType().Name));
				element.SetAttribute("Disabled", trigger.Disabled.ToString());
				if (trigger is StartableTrigger)
					element.SetAttribute("Start", XmlConvert.ToString(((StartableTrigger)trigger).Start, XmlDateTimeSerializationMode.Unspecified));
			}
			doc.Save(mPath);
		}
	}

	/// <summary>When a task runs; ToString tells it in words.</summary>
	public abstract class Trigger
	{
		public bool Disabled { get; set; }
		public Trigger Clone() { return (Trigger)MemberwiseClone(); }
	}

	/// <summary>A timed trigger: its start gives the time of day, and the weekday or the day of the month it repeats on.</summary>
	public abstract class StartableTrigger : Trigger
	{
		public DateTime Start { get; set; }
		protected string At { get { return "At " + Start.ToShortTimeString() + " "; } }
		protected string Starting { get { return ", starting " + Start.ToShortDateString(); } }
	}

	public class RunOnceTrigger : StartableTrigger
	{
		public override string ToString() { return At + "on " + Start.ToShortDateString(); }
	}

	public class DailyTrigger : StartableTrigger
	{
		public override string ToString() { return At + "every day" + Starting; }
	}

	public class WeeklyTrigger : StartableTrigger
	{
		public override string ToString() { return At + "every " + Start.DayOfWeek + " of every week" + Starting; }
	}

	public class MonthlyTrigger : StartableTrigger
	{
		public override string ToString() { return At + "on day " + Start.Day + " of every month" + Starting; }
	}

	public class MonthlyDOWTrigger : StartableTrigger
	{
		public override string ToString() { return At + "on " + Start.DayOfWeek + " of week " + ((Start.Day + 6) / 7) + " of every month" + Starting; }
	}

	public class OnLogonTrigger : Trigger
	{
		public override string ToString() { return "When any user logs on"; }
	}

	public class OnSystemStartTrigger : Trigger
	{
		public override string ToString() { return "When the computer starts"; }
	}

	public class OnIdleTrigger : Trigger
	{
		public override string ToString() { return "When the computer is idle"; }
	}
}
