// Stand-in for TorbeTra Flare's TELTATRO.PublishingKit: it publishes to, and reads the publish log
// from, "file system" destinations (a folder; a relative one is taken from the project folder).
// Other kinds are servers that this machine does not have: their transporter can't reach them.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CommonInterfacesKit;
using TELTATRO.CoreKit;

namespace TELTATRO.PublishingKit
{
	public class Publisher
	{
		public static readonly string SafeRegistryFolder = "PasswordSafe";

		private string mType;

		public static Publisher Create(string type) { return new Publisher { mType = type }; }

		public CatapultTargetFile Target { get; set; }
		public string Host { get; set; }
		public string Directory { get; set; }
		public bool AnonymousLogin { get; set; }
		public int Port { get; set; }
		public Url SourceFolder { get; set; }
		public Url ProjectFolder { get; set; }
		public bool UploadLogFile { get; set; }
		public string ConnectionMode { get; set; }
		public string Url { get; set; }
		public string SearchDestinationFileName { get; set; }
		public string SearchDestinationUrl { get; set; }
		public string User { get; set; }
		public string Password { get; set; }
		public string CredentialsRegistryPath { get; set; }
		public Url LogFile { get; set; }
		public Url ZipFile { get; set; }
		public IFileTransporter FileTransporter { get; private set; }
		public bool UsesStoredCredentials { get { return mType != "file system"; } }
		public string CredentialDirectory { get { return Directory; } }
		public string LogFileName { get { return "Publish-" + Target.SourceUrl.NameWithoutExtension + ".mclog"; } }

		public void InitializeFileTransporter(string type, bool atomic)
		{
			FileTransporter = new FolderTransporter(type == "file system" ? Path.Combine(ProjectFolder.ToFileSystemPath(), Directory) : null, LogFileName);
		}

		/// <summary>Puts the zipped publish log into the destination (what the host's publish leaves behind).</summary>
		internal void Publish() { ((FolderTransporter)FileTransporter).UploadLog(); }
	}

	internal class FolderTransporter : IFileTransporter
	{
		private readonly string mFolder;
		private readonly string mZipName;

		public FolderTransporter(string folder, string logName)
		{
			mFolder = folder;
			mZipName = logName + ".zip";
		}

		/// <summary>A folder has no settings.</summary>
		public void ApplySettings(Dictionary<string, string> settings) { }

		public Task InitializeAsync(string user, string password)
		{
			if (mFolder == null || !Directory.Exists(mFolder))
				throw new IOException("The destination can't be reached: " + (mFolder ?? "no server here"));
			return Task.FromResult(0);
		}

		public Task DownloadLogFileAsync(IUrl file)
		{
			string zip = Path.Combine(mFolder, mZipName);
			if (File.Exists(zip))
			{
				File.Copy(zip, file.ToFileSystemPath(), true);
				File.SetLastWriteTime(file.ToFileSystemPath(), File.GetLastWriteTime(zip));
			}
			return Task.FromResult(0);
		}

		internal void UploadLog()
		{
			if (mFolder == null)
				return;
			Directory.CreateDirectory(mFolder);
			using (ZipArchive archive = new ZipArchive(File.Create(Path.Combine(mFolder, mZipName)), ZipArchiveMode.Create))
			using (StreamWriter log = new StreamWriter(archive.CreateEntry(Path.GetFileNameWithoutExtension(mZipName)).Open()))
				log.WriteLine("Published to " + mFolder + " at " + DateTime.Now);
		}
	}

	/// <summary>Stored credentials: a value "host|directory" under the safe's key holds "user|password".</summary>
	public class PasswordSafe
	{
		private readonly string mFolder;
		private readonly Registry mRoot;
		private Microsoft.Win32.RegistryKey mKey;

		public PasswordSafe(string folder, Registry root)
		{
			mFolder = folder;
			mRoot = root;
		}

		public void Load() { mKey = mRoot.RootKey.OpenSubKey(mFolder); }

		public void LookupCredential(string host, string directory, ref string user, ref string password)
		{
			string[] credential = ((mKey == null ? null : mKey.GetValue(host + "|" + directory)) as string ?? string.Empty).Split('|');
			if (credential.Length == 2)
			{
				user = credential[0];
				password = credential[1];
			}
		}
	}
}
