/*
 * Shows a batch target file as a properties dialog with a Targets page, plus a Schedule page for
 * one brand. OnOpened binds a CatapultBatchTargetFile to the editor's document, and the "targets"
 * property is read and written as XML through that object. SetProperty, TryGetProperty and
 * RenameLinks dereference that object without a check, so they need OnOpened to have run first.
 * When files are renamed or moved, RenameLinks rewrites links in the file, in the undo and redo
 * history and in the dialog's bag, then reloads the dialog. The Run, Build and Publish toolbar
 * buttons get the current file URL from OnCommand.
 */
using System;
using System.IO;
using TELTATRO.AppKit;
using TELTATRO.CatapultMdiEditorApi;
using TELTATRO.CoreKit;
using TELTATRO.CatapultProjectKit;
using System.Windows.Forms;
using System.Xml;

namespace TELTATRO.CatapultBatchTargetEditorKit
{
	/// <summary>
	/// An Editor for Catapult files.
	/// </summary>
	public class CatapultBatchTargetEditor : PropertiesEditor
	{

		/// <summary>
		/// Constructor for Catapult Document Editor
		/// </summary>
		public CatapultBatchTargetEditor(CatapultProject proj)
			: base()
		{
			// Kept so OnOpened can pass it to the batch target file it creates.
			mProject = proj;
			HideExtension = true;
			PreferredItemDisplayStyleForStandardToolstrip = ToolStripItemDisplayStyle.ImageAndText;

			// The tab icon is chosen by the batch target file extension, not by the opened file's
			// name.
			SmallTypeImage = LoadSmallImageForExtension(CatapultBatchTargetFile.Extension);
			HelpSystemCSHID = "Batch_Target_Editor";
		}

		protected override void BuildStandardToolStripItems(ToolStrip strip)
		{
			base.BuildStandardToolStripItems(strip);

			// The Run, Build and Publish buttons exist only when the branding has a topic
			// compiler, and OnCommand supplies their argument.
			if (Branding.HasTopicCompiler)
			{
				Command.AddSeparatorTo(strip);
				new ProjectRunBatchTargetCommand().AddTo(this, strip);
				new ProjectBuildBatchTargetCommand().AddTo(this, strip);
				new ProjectPublishBatchTargetCommand().AddTo(this, strip);
			}
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}


		public CatapultProject Project
		{
			get { return mProject; }
		}

		public CatapultBatchTargetFile BatchTargetFile
		{
			get { return mBatchTargetFile; }
		}


		private CatapultProject mProject;
		private CatapultBatchTargetFile mBatchTargetFile;

		public override string RegistryRoot
		{
			get
			{
				return "CatapultBatchTargetEditor";
			}
		}


		public override void Init()
		{
			base.Init();
		}

		protected override void OnSaved()
		{
			base.OnSaved();
		}

		protected override void LoadPropertyPages()
		{
			// Targets is added first and is the startup page, and because RememberLastTab is false
			// the dialog opens on it every time.
			StartupPage = "Targets";
			PropertiesDialog.AddPage(new TargetsDialogPage(), "Targets");


			if (Branding.Name == Brand.TorbeTra)
			{
				PropertiesDialog.AddPage(new ScheduleDialogPage(), "Schedule");
			}

			PropertiesDialog.RememberLastTab = false;
		}

		public override string TypeLabel
		{
			get { return LocalizedStrings.Get(48, "Batch Target Editor" ); }
		}

		/// <summary>
		/// Called when the file is opened.
		/// </summary>
		protected override void OnOpened()
		{
			// The file object is created here rather than in the constructor, so BatchTargetFile
			// stays null until the document is opened.
			mBatchTargetFile = new CatapultBatchTargetFile(mProject);
			mBatchTargetFile.Document = Document;

			base.OnOpened();
		}

		public override void OnFileRenamedOutside(RenamedEventArgs e)
		{
			base.OnFileRenamedOutside(e);

			// Each path is wrapped in a one-entry list so the same RenameLinks can serve both
			// single renames and moved file sets.
			UrlList oldList = new UrlList(e.OldFullPath);
			UrlList newList = new UrlList(e.FullPath);
			RenameLinks(oldList, newList);

			// If the renamed file was a condition tag set, glossary, stylesheet, search filter
			// set, alias, page layout, master page or variable set, the dialog is reloaded again
			// after the reload RenameLinks already did.
			if (oldList.FindFileWithExtensionIn(CatapultConditionTagSetFile.ExtensionList) != null ||
				oldList.FindFileWithExtensionIn(CatapultGlossaryFile.ExtensionList) != null ||
				oldList.FindFileWithExtensionIn(CatapultCssFile.ExtensionList) != null ||
				oldList.FindFileWithExtensionIn(CatapultSearchFilterSetFile.ExtensionList) != null ||
				oldList.FindFileWithExtensionIn(CatapultAliasFile.ExtensionList) != null ||
				oldList.FindFileWithExtensionIn(CatapultPageLayoutFile.ExtensionList) != null ||
				oldList.FindFileWithExtensionIn(CatapultMasterPageFile.ExtensionList) != null ||
				oldList.FindFileWithExtensionIn(CatapultVariableSetFile.ExtensionList) != null)
			{
				PropertiesDialog.ReloadFromPropertyBag(PropertiesDialog.PropertyBag);
			}
		}


		public override void OnMainThreadFileSetEvent(FileSetEventArgs e)
		{
			// For moves, links are rewritten before the base handles the event. For other actions
			// the base runs first, and the dialog reloads only when a source is a condition tag
			// set or variable set.
			if (e.Action == FileSetAction.MovedFiles)
			{
				RenameLinks(e.Sources, e.Targets);
				base.OnMainThreadFileSetEvent(e);
			}
			else
			{
				base.OnMainThreadFileSetEvent(e);
				if (e.Sources.FindFileWithExtensionIn(CatapultConditionTagSetFile.ExtensionList) != null ||
					e.Sources.FindFileWithExtensionIn(CatapultVariableSetFile.ExtensionList) != null)
				{
					PropertiesDialog.ReloadFromPropertyBag(PropertiesDialog.PropertyBag);
				}
			}
		}


		/// <summary>
		/// Renames links in the file and in undos and redos.  Returns the number of renames.
		/// </summary>
		protected int RenameLinks(UrlList from, UrlList to)
		{
			// The result adds up renames in the file, in both bags of every undoable and redoable
			// PropertyChange, and in the dialog bag. For example, 2 in the file plus 1 in each bag
			// of one undo change gives 4.
			int count = 0;
			EndEditing(); // so the current changes are included and can be undone
			count = mBatchTargetFile.RenameLinks(from, to);

			OperationManager operationManager = OperationManager;
			// Other change kinds in the history are left untouched, so only property bags carry
			// renamed links.
			foreach (Operation itOp in operationManager.UndoableOperations)
			{
				foreach (Change itChange in itOp.Changes)
				{
					if (itChange is PropertyChange)
					{
						PropertyChange change = (itChange as PropertyChange);
						count += mBatchTargetFile.RenameLinksInBag(change.PropertyBag, from, to);
						count += mBatchTargetFile.RenameLinksInBag(change.UndoPropertyBag, from, to);
					}
				}
			}

			foreach (Operation itOp in operationManager.RedoableOperations)
			{
				foreach (Change itChange in itOp.Changes)
				{
					if (itChange is PropertyChange)
					{
						PropertyChange change = (itChange as PropertyChange);
						count += mBatchTargetFile.RenameLinksInBag(change.PropertyBag, from, to);
						count += mBatchTargetFile.RenameLinksInBag(change.UndoPropertyBag, from, to);
					}
				}
			}

			count += mBatchTargetFile.RenameLinksInBag(PropertiesDialog.PropertyBag, from, to);

			OpenTime = CurrentUrl.GetLastWriteTime();

			if (count > 0)
			{
				// When anything was renamed, a fresh LazyPropertyBag bound to this editor replaces
				// the dialog's bag before the reload.
				PropertiesDialog.PropertyBag = new LazyPropertyBag(this, DialogPropertyPath.Delimiter);
			}

			PropertiesDialog.ReloadFromPropertyBag(PropertiesDialog.PropertyBag);
			return count;
		}
		/// <summary>
		/// Sets the value of a property.  
		/// </summary>
		/// <param name="path">The path to the properties</param>
		/// <param name="value">The value</param>
		public override void SetProperty(PropertyPath path, object value)
		{
			// The value is XML text, parsed with XmlResolver null so no external resources are
			// fetched. A null value becomes "", and LoadXml throws on that or on malformed text
			// before the file or control is changed.
			if (path.TryGetAt(0) == "targets")
			{
				string stringValue = Value.GetStringValue(value, "");
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.LoadXml(stringValue);
				BatchTargetFile.SetTargets(doc);
				// The dialog control is updated only after the file accepted the new targets.
				PropertiesDialog.SetControl(path, value);
				return;
			}
			base.SetProperty(path, value);
		}

		/// <summary>
		/// Gets a property.
		/// </summary>
		/// <param name="path">The path to the property</param>
        /// <param name="defValue">The default value to return</param>
		/// <returns>The property value</returns>
		public override object TryGetProperty(PropertyPath path, object defValue)
		{
			if (path.TryGetAt(0) == "targets")
			{
				// Returns null, not defValue, when the file has no targets root.
				XmlNode node = BatchTargetFile.TargetsRoot;
				if (node == null)
				{
					return null;
				}
				return node.OuterXml;
			}
		
			return base.TryGetProperty(path, defValue);
		}


		/// <summary>
		/// Gets default value for a property.
		/// </summary><returns>The property value</returns>
		public override object GetDefaultValue(PropertyPath path, object defValue)
		{
			return base.GetDefaultValue(path, defValue);
		}

		public override bool OnCommand(CommandContext cc)
		{
			// For each of the three batch commands, an update pass with this editor as first
			// responder sets the current URL as the argument. All three branches return false, and
			// only other commands reach the base.
			if (cc.Command is ProjectRunBatchTargetCommand)
			{
				if (cc.InUpdate && cc.Command.Router.FirstResponder == this)
				{
					cc.Argument = CurrentUrl;
					return false;
				}

				return false;
			}
			if (cc.Command is ProjectBuildBatchTargetCommand)
			{
				if (cc.InUpdate && cc.Command.Router.FirstResponder == this)
				{
					cc.Argument = CurrentUrl;
					return false;
				}

				return false;
			}
			if (cc.Command is ProjectPublishBatchTargetCommand)
			{
				if (cc.InUpdate && cc.Command.Router.FirstResponder == this)
				{
					cc.Argument = CurrentUrl;
					return false;
				}

				return false;
			}
			return base.OnCommand(cc);
		}
	}
}
