// Stand-in for TorbeTra Flare's TELTATRO.CatapultProjectKit: a project folder (Name.flprj,
// Project/Targets/*.fltar and *.flbat, Project/Destinations/*.fldes, Output/) read from its files.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.CatapultProjectKit
{
	public class CatapultProject
	{
		public CatapultProject(Url sourceUrl) { SourceUrl = sourceUrl; }

		public Url SourceUrl { get; private set; }
		public Url TargetFolder { get { return new Url(SourceUrl.ToFolder(), Path.Combine("Project", "Targets")); } }

		/// <summary>Raised by the host after a build, and after a publish.</summary>
		public event EventHandler CompileComplete;
		public event EventHandler PublishComplete;

		internal void OnCompileComplete() { CompileComplete?.Invoke(this, EventArgs.Empty); }
		internal void OnPublishComplete() { PublishComplete?.Invoke(this, EventArgs.Empty); }

		public UrlList CollectTargets()
		{
			UrlList targets = new UrlList();
			foreach (string path in Directory.GetFiles(TargetFolder.ToFileSystemPath(), "*.fltar", SearchOption.AllDirectories))
				targets.Add(new Url(path));
			return targets;
		}

		public CatapultTargetFile LoadTarget(Url url, bool reportErrors)
		{
			return url.DoesFileExist() ? new CatapultTargetFile(this, url) : null;
		}

		public CatapultDestinationFile TryLoadDestination(Url url)
		{
			return url.DoesFileExist() ? new CatapultDestinationFile(url) : null;
		}
	}

	/// <summary>A target (.fltar): &lt;CatapultTarget Type="..."&gt;&lt;Destination Path="..." SearchDestination="..."/&gt;...</summary>
	public class CatapultTargetFile
	{
		public static readonly string[] ExtensionList = { "fltar" };

		private static readonly Dictionary<string, string> mTypeNames = new Dictionary<string, string>
		{
			{ "HTML5", "HTML5" }, { "PDF", "PDF" }, { "Word", "Microsoft Word" }, { "EPUB", "EPUB" }, { "WebHelp", "WebHelp" }
		};
		private static readonly string[] mRetiredTypes = { "WebHelp" };

		private readonly XmlDocument mDocument = new XmlDocument();

		public CatapultTargetFile(CatapultProject project, Url url)
		{
			Project = project;
			SourceUrl = url;
			mDocument.Load(url.ToFileSystemPath());
		}

		public CatapultProject Project { get; private set; }
		internal Url SourceUrl { get; private set; }
		public string Type { get { return mDocument.DocumentElement.GetAttribute("Type"); } }
		public bool IsDeprecated { get { return Array.IndexOf(mRetiredTypes, Type) >= 0; } }
		public Url OutputFolder { get { return new Url(Project.SourceUrl.ToFolder(), Path.Combine("Output", SourceUrl.NameWithoutExtension)); } }

		/// <summary>The output folder's time; null if never built.</summary>
		public DateTime? GetLastBuildTime()
		{
			string folder = OutputFolder.ToFileSystemPath();
			return Directory.Exists(folder) ? Directory.GetLastWriteTime(folder) : (DateTime?)null;
		}

		public TargetDestinationList GetDestinations()
		{
			TargetDestinationList destinations = new TargetDestinationList();
			foreach (XmlElement destination in mDocument.GetElementsByTagName("Destination"))
				destinations.Add(new TargetDestination { DestinationPath = ProjectUrl(destination.GetAttribute("Path")) });
			return destinations;
		}

		public Url GetSearchDestinationFile(Url destinationPath)
		{
			foreach (XmlElement destination in mDocument.GetElementsByTagName("Destination"))
			{
				if (ProjectUrl(destination.GetAttribute("Path")).ToString() == destinationPath.ToString() && destination.HasAttribute("SearchDestination"))
					return ProjectUrl(destination.GetAttribute("SearchDestination"));
			}
			return null;
		}

		private Url ProjectUrl(string path) { return new Url(Project.SourceUrl.ToFolder(), path); }

		/// <summary>No art ships with this host: a blank bitmap.</summary>
		public static Image GetSmallImageForType(ExternalImageManager manager, string type, bool small) { return new Bitmap(16, 16); }

		public static string GetOutputTypeName(string type)
		{
			string name;
			return mTypeNames.TryGetValue(type, out name) ? name : type;
		}
	}

	public class TargetDestinationList : List<TargetDestination> { }

	public class TargetDestination
	{
		public Url DestinationPath { get; set; }
	}

	/// <summary>A destination (.fldes): its settings are the attributes of its root element.</summary>
	public class CatapultDestinationFile
	{
		private readonly XmlElement mRoot;
		private readonly Url mUrl;

		public CatapultDestinationFile(Url url)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(url.ToFileSystemPath());
			mRoot = doc.DocumentElement;
			mUrl = url;
		}

		public string PublishType { get { return mRoot.GetAttribute("PublishType"); } }
		public string Host { get { return mRoot.GetAttribute("Host"); } }
		public string Directory { get { return mRoot.GetAttribute("Directory"); } }
		public bool AnonymousLogin { get { return mRoot.GetAttribute("AnonymousLogin") == "true"; } }
		public int Port { get { int port; return int.TryParse(mRoot.GetAttribute("Port"), out port) ? port : 0; } }
		public bool UploadLogFile { get { return mRoot.GetAttribute("UploadLogFile") != "false"; } }
		public string ConnectionMode { get { return mRoot.GetAttribute("ConnectionMode"); } }
		public string Url { get { return mRoot.GetAttribute("Url"); } }

		public Registry GetDestinationRegistry()
		{
			return new Registry(new Registry(Microsoft.Win32.Registry.CurrentUser), @"Software\TorbeTra\Flare\Destinations\" + mUrl.NameWithoutExtension);
		}

		public Dictionary<string, string> GetSettings()
		{
			Dictionary<string, string> settings = new Dictionary<string, string>();
			foreach (XmlAttribute attribute in mRoot.Attributes)
				settings[attribute.Name] = attribute.Value;
			return settings;
		}
	}

	/// <summary>A batch target (.flbat): &lt;CatapultBatchTarget Version="1" Guid="..."&gt;&lt;Targets&gt;&lt;Target Name="..." .../&gt;...</summary>
	public class CatapultBatchTargetFile
	{
		public static readonly string Extension = "flbat";

		public CatapultBatchTargetFile(CatapultProject project) { Project = project; }

		public CatapultProject Project { get; private set; }
		/// <summary>The file's contents; its url comes with it.</summary>
		public XmlDocument Document { get; set; }
		public Url SourceUrl { get { return new Url(new Uri(Document.BaseURI).LocalPath); } }
		public string Name { get { return SourceUrl.NameWithoutExtension; } }
		public string Version { get { return Document.DocumentElement.GetAttribute("Version"); } }
		public XmlNode TargetsRoot { get { return Document.DocumentElement["Targets"]; } }

		public string ID
		{
			get { return Document.DocumentElement.HasAttribute("Guid") ? Document.DocumentElement.GetAttribute("Guid") : null; }
			set { Document.DocumentElement.SetAttribute("Guid", value); }
		}

		public void SetTargets(XmlDocument targets)
		{
			XmlNode imported = Document.ImportNode(targets.DocumentElement, true);
			if (TargetsRoot != null)
				Document.DocumentElement.ReplaceChild(imported, TargetsRoot);
			else
				Document.DocumentElement.AppendChild(imported);
		}

		/// <summary>Renames the Target entries whose file moved; returns how many.</summary>
		public int RenameLinks(UrlList from, UrlList to)
		{
			return TargetsRoot == null ? 0 : RenameLinks((XmlElement)TargetsRoot, from, to);
		}

		public int RenameLinksInBag(PropertyBag bag, UrlList from, UrlList to)
		{
			string path = new DialogPropertyPath("targets").ToString();
			object xml;
			if (!bag.TryGetValue(path, out xml) || string.IsNullOrEmpty(xml as string))
				return 0;
			XmlDocument doc = new XmlDocument();
			doc.LoadXml((string)xml);
			int count = RenameLinks(doc.DocumentElement, from, to);
			bag[path] = doc.OuterXml;
			return count;
		}

		private int RenameLinks(XmlElement targets, UrlList from, UrlList to)
		{
			int count = 0;
			for (int i = 0; i < from.Count; i++)
			{
				string oldName = from[i].ToRelativeFileName(Project.TargetFolder);
				foreach (XmlElement target in targets.GetElementsByTagName("Target"))
				{
					if (target.GetAttribute("Name") == oldName)
					{
						target.SetAttribute("Name", to[i].ToRelativeFileName(Project.TargetFolder));
						count++;
					}
				}
			}
			return count;
		}
	}

	public static class CatapultConditionTagSetFile { public static readonly string[] ExtensionList = { "flcts" }; }
	public static class CatapultGlossaryFile { public static readonly string[] ExtensionList = { "flglo" }; }
	public static class CatapultCssFile { public static readonly string[] ExtensionList = { "css" }; }
	public static class CatapultSearchFilterSetFile { public static readonly string[] ExtensionList = { "flsfs" }; }
	public static class CatapultAliasFile { public static readonly string[] ExtensionList = { "flali" }; }
	public static class CatapultPageLayoutFile { public static readonly string[] ExtensionList = { "flpgl" }; }
	public static class CatapultMasterPageFile { public static readonly string[] ExtensionList = { "flmsp" }; }
	public static class CatapultVariableSetFile { public static readonly string[] ExtensionList = { "flvar" }; }
}
