// Stand-in for TorbeTra Flare's TELTATRO.CoreKit (urls, lists, registry, strings): the few members
// that the Batch Target Editor kit calls, working on this machine's files and registry.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace TELTATRO.CoreKit
{
	/// <summary>Localized strings: this host has only the built-in (English) text.</summary>
	public abstract class StringManager
	{
		public static string Get(Type type, int id, string s) { return s; }
		public static string Get(StringList langs, Type type, int id, string s) { return s; }
		public static string GetSL(Type type, int id, string s) { return s; }
	}

	public enum UrlParseOptions { Default }

	public interface IUrl
	{
		string ToFileSystemPath();
		string ToRelativeFileName(IUrl folder);
		bool DoesFileExist();
		bool IsEmpty { get; }
		long GetByteSize();
		DateTime GetLastWriteTime();
	}

	/// <summary>A file or folder path; "resources:/..." urls name built-in art, not files.</summary>
	public class Url : IUrl
	{
		private readonly string mPath;

		public Url(string path) { mPath = path ?? string.Empty; }
		public Url(string path, UrlParseOptions options, UriKind kind) : this(path) { }
		public Url(Url folder, string name) : this(Path.Combine(folder.mPath, name)) { }

		public static Url UserTempPath { get { return new Url(Path.GetTempPath()); } }

		public bool IsEmpty { get { return mPath.Length == 0; } }
		public string NameWithoutExtension { get { return Path.GetFileNameWithoutExtension(mPath); } }
		public string GetFileName() { return Path.GetFileName(mPath); }
		public string ToFileSystemPath() { return mPath; }
		public override string ToString() { return mPath; }
		public Url ToFolder() { return new Url(Path.GetDirectoryName(mPath.TrimEnd(Path.DirectorySeparatorChar))); }
		public UrlList ToUrlList() { return new UrlList { this }; }

		public bool HasExtensionIn(params string[] extensions)
		{
			string extension = Path.GetExtension(mPath).TrimStart('.');
			return extensions.Any(e => string.Equals(e.TrimStart('.'), extension, StringComparison.OrdinalIgnoreCase));
		}

		public string ToRelativeFileName(IUrl folder)
		{
			string prefix = folder.ToFileSystemPath().TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
			return mPath.StartsWith(prefix) ? mPath.Substring(prefix.Length).Replace('\\', '/') : mPath;
		}

		public bool DoesFileExist() { return !mPath.StartsWith("resources:") && File.Exists(mPath); }
		public long GetByteSize() { return new FileInfo(mPath).Length; }
		public DateTime GetLastWriteTime() { return File.GetLastWriteTime(mPath); }
	}

	public class UrlList : List<Url>
	{
		public UrlList() { }
		public UrlList(string path) { Add(new Url(path)); }

		public Url FindFileWithExtensionIn(params string[] extensions)
		{
			return this.FirstOrDefault(u => u.HasExtensionIn(extensions));
		}
	}

	public class StringList : List<string>
	{
		public StringList(string[] items) : base(items) { }
	}

	/// <summary>A registry key, opened or created under its parent.</summary>
	public class Registry : IDisposable
	{
		private readonly bool mOwned;

		public Registry(RegistryKey key) { RootKey = key; }
		public Registry(Registry parent, string subKey)
		{
			RootKey = parent.RootKey.CreateSubKey(subKey);
			mOwned = true;
		}

		public RegistryKey RootKey { get; private set; }
		public void Set(string name, object value, RegistryValueKind kind) { RootKey.SetValue(name, value, kind); }
		public void Dispose() { if (mOwned) RootKey.Close(); }
	}

	public class FileSystem
	{
		public static readonly FileSystem Shared = new FileSystem();
		public void DeleteFile(IUrl url) { File.Delete(url.ToFileSystemPath()); }
	}

	public static class Value
	{
		public static string GetStringValue(object value) { return GetStringValue(value, null); }
		public static string GetStringValue(object value, string defaultValue) { return value == null ? defaultValue : value.ToString(); }
	}

	public enum FileSetAction { MovedFiles }

	/// <summary>The host's notice that files were moved (or otherwise changed) inside the program.</summary>
	public class FileSetEventArgs : EventArgs
	{
		public FileSetEventArgs(FileSetAction action, UrlList sources, UrlList targets)
		{
			Action = action;
			Sources = sources;
			Targets = targets;
		}

		public FileSetAction Action { get; private set; }
		public UrlList Sources { get; private set; }
		public UrlList Targets { get; private set; }
	}
}
