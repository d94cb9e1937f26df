// Stand-in for TELTATRO.CatapultMdiEditorApi, the host's main window: it holds the editors, runs the
// batch target commands on a project's files, watches the project folder, and "opens" a document by
// writing its path on standard output. It does not compile topics: a build touches the output folders.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CoreKit;
using TELTATRO.PublishingKit;

namespace TELTATRO.CatapultMdiEditorApi
{
	public class ProjectRunBatchTargetCommand : Command { public ProjectRunBatchTargetCommand() : base("Run Batch Target") { } }
	public class ProjectBuildBatchTargetCommand : Command { public ProjectBuildBatchTargetCommand() : base("Build Batch Target") { } }
	public class ProjectPublishBatchTargetCommand : Command { public ProjectPublishBatchTargetCommand() : base("Publish Batch Target") { } }

	public class CatapultMdiEditor : Form
	{
		private readonly CatapultProject mProject;
		private readonly FileSystemWatcher mWatcher;

		public CatapultMdiEditor(CatapultProject project)
		{
			mProject = project;
			Text = Application.ProductName;
			ClientSize = new System.Drawing.Size(760, 520);
			mWatcher = new FileSystemWatcher(project.SourceUrl.ToFolder().ToFileSystemPath()) { IncludeSubdirectories = true, SynchronizingObject = this };
			mWatcher.Renamed += (s, e) => { foreach (PropertiesEditor editor in Controls.OfType<PropertiesEditor>()) editor.OnFileRenamedOutside(e); };
			FileSystemEventHandler changed = (s, e) => { foreach (PropertiesEditor editor in Controls.OfType<PropertiesEditor>()) editor.OnFileSystemChangedOutside(e); };
			mWatcher.Changed += changed;
			mWatcher.Created += changed;
			mWatcher.Deleted += changed;
			mWatcher.EnableRaisingEvents = true;
			Disposed += (s, e) => mWatcher.Dispose();
		}

		public void Open(Url url) { Console.WriteLine(url.ToFileSystemPath()); }

		/// <summary>Builds and/or publishes the targets that the saved batch target (the argument) marks.</summary>
		public bool OnCommand(CommandContext cc)
		{
			Url url = cc.Argument as Url;
			if (cc.InUpdate || url == null)
				return false;

			XmlDocument doc = new XmlDocument();
			doc.Load(url.ToFileSystemPath());
			bool build = !(cc.Command is ProjectPublishBatchTargetCommand);
			bool publish = !(cc.Command is ProjectBuildBatchTargetCommand);
			foreach (XmlElement entry in doc.GetElementsByTagName("Target"))
			{
				CatapultTargetFile target = mProject.LoadTarget(new Url(mProject.TargetFolder, entry.GetAttribute("Name")), false);
				if (target == null)
					continue;
				if (build && entry.GetAttribute("Build") == "True")
				{
					Directory.CreateDirectory(target.OutputFolder.ToFileSystemPath());
					Directory.SetLastWriteTime(target.OutputFolder.ToFileSystemPath(), DateTime.Now);
				}
				if (publish && entry.GetAttribute("Publish") == "True")
				{
					foreach (TargetDestination destination in target.GetDestinations())
					{
						CatapultDestinationFile destinationFile = mProject.TryLoadDestination(destination.DestinationPath);
						if (destinationFile == null)
							continue;
						Publisher publisher = Publisher.Create(destinationFile.PublishType);
						publisher.Target = target;
						publisher.Directory = destinationFile.Directory;
						publisher.ProjectFolder = mProject.SourceUrl.ToFolder();
						publisher.InitializeFileTransporter(destinationFile.PublishType, false);
						publisher.Publish();
					}
				}
			}
			if (build)
				mProject.OnCompileComplete();
			if (publish)
				mProject.OnPublishComplete();
			return true;
		}
	}
}
