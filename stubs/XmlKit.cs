// Stand-in for TorbeTra Flare's TELTATRO.XmlKit: plain System.Xml calls.
using System.Xml;
using TELTATRO.CoreKit;

namespace TELTATRO.XmlKit
{
	public static class XmlNodeWrapper
	{
		public static void RemoveAttribute(XmlNode node, string name, bool markChanged, object undo) { ((XmlElement)node).RemoveAttribute(name); }
		public static void SetAttributeString(XmlElement element, string name, string value, bool markChanged, object undo) { element.SetAttribute(name, value); }
	}

	public static class XmlDocumentWrapper
	{
		public static void Load(XmlDocument doc, IUrl url) { doc.Load(url.ToFileSystemPath()); }
		public static void Save(XmlDocument doc, IUrl url) { doc.Save(url.ToFileSystemPath()); }
	}
}
