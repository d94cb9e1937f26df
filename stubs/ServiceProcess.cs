// Stand-in for the Windows Service Control Manager's System.ServiceProcess (Mono's throws on Linux):
// it knows one service, the Task Scheduler ("Schedule"), which runs while the stand-in scheduler does.
using System;
using System.IO;
using System.Threading;
using TELTATRO.TaskSchedulerKit;

namespace System.ServiceProcess
{
	public enum ServiceControllerStatus { Stopped = 1, Running = 4 }

	public class ServiceController
	{
		public static ServiceController[] GetServices() { return new[] { new ServiceController() }; }

		public string ServiceName { get { return "Schedule"; } }
		public ServiceControllerStatus Status { get { return TaskSchedulerHelper.TaskSchedulerRunning() ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped; } }

		public void Start() { Directory.CreateDirectory(TaskSchedulerHelper.Folder); }

		public void WaitForStatus(ServiceControllerStatus status, TimeSpan timeout)
		{
			DateTime end = DateTime.Now + timeout;
			while (Status != status)
			{
				if (DateTime.Now > end)
					throw new TimeoutException("The service did not reach " + status);
				Thread.Sleep(100);
			}
		}
	}
}
