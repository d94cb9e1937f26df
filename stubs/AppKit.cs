// Stand-in for TorbeTra Flare's TELTATRO.AppKit: the dialogs, property editor, commands, grids and
// message boxes that the Batch Target Editor kit builds on, in plain Windows Forms.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.CatapultMdiEditorApi;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
	/// <summary>A form whose controls are loaded from and saved to a property bag.</summary>
	public class Dialog : Form
	{
		private bool mInited;
		private bool mStringsInited;

		public object Caller { get; set; }
		public PropertyBag PropertyBag { get; set; }
		public bool PreviewMode { get; set; }
		public string HelpSystemCSHID { get; set; }

		public Dialog RootDialog
		{
			get { Dialog caller = Caller as Dialog; return caller == null ? this : caller.RootDialog; }
		}

		public DialogResult Run(Control owner)
		{
			Caller = owner;
			return ShowDialog(owner == null ? null : owner.TopLevelControl);
		}

		public virtual void InitLocalizedStrings() { }

		public void AssureLocalizedStrings()
		{
			if (!mStringsInited)
			{
				mStringsInited = true;
				InitLocalizedStrings();
			}
		}

		internal void InitDialog()
		{
			if (mInited)
				return;
			mInited = true;
			AssureLocalizedStrings();
			HookButtons(this);
			OnDialogInit(EventArgs.Empty);
			OnUpdateUI(null);
			Application.Idle += OnIdle;
		}

		private void HookButtons(Control parent)
		{
			foreach (Control c in parent.Controls)
			{
				if (c is Button)
					c.Click += (s, e) => { OnControlClicked((Control)s); OnUpdateUI((Control)s); };
				HookButtons(c);
			}
		}

		private void OnIdle(object sender, EventArgs e) { OnUpdateUI(null); }

		protected override void OnLoad(EventArgs e)
		{
			InitDialog();
			base.OnLoad(e);
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			if (TopLevel)
				OnDialogVisible(e);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (DialogResult == DialogResult.OK)
			{
				CancelEventArgs validate = new CancelEventArgs();
				OnValidateInput(validate);
				e.Cancel = validate.Cancel;
				if (!e.Cancel)
					OnAcceptInput(EventArgs.Empty);
			}
			base.OnFormClosing(e);
		}

		protected override void Dispose(bool disposing)
		{
			Application.Idle -= OnIdle;
			base.Dispose(disposing);
		}

		protected internal virtual void OnDialogInit(EventArgs e) { }
		protected internal virtual void OnDialogVisible(EventArgs e) { }
		protected virtual void OnAcceptInput(EventArgs e) { }
		protected virtual void OnValidateInput(CancelEventArgs e) { }
		protected virtual void OnUpdateUI(Control c) { }
		protected virtual bool OnControlClicked(Control c) { return false; }
		protected internal virtual void OnValueChanged(Control c) { }
		public virtual void OnFileSystemChangedOutside(FileSystemEventArgs e) { }

		public void SetControl(Control c, object value) { ((CustomDataGridView)c).SetXml(value as string); }
		public object GetControl(Control c) { return GetControl1(c); }
		public virtual object GetControl1(Control c) { return ((CustomDataGridView)c).GetXml(); }

		/// <summary>Sets a property through the editor as an undoable operation.</summary>
		public void RunOperation(PropertyPath path, object value, string name)
		{
			PropertiesEditor editor = CommandRouter.FindEditor(this);
			PropertyBag bag = RootDialog.PropertyBag;
			object oldValue = bag[path];
			editor.SetProperty(path, value);
			bag[path] = value;
			editor.OperationManager.Add(new Operation(name, new PropertyChange(path, value, oldValue)));
		}
	}

	/// <summary>The property pages of an editor, as tabs.</summary>
	public class PropertiesDialog : Dialog
	{
		private readonly TabControl mTabs = new TabControl { Dock = DockStyle.Fill };
		internal readonly List<Dialog> Pages = new List<Dialog>();

		public PropertiesDialog()
		{
			TopLevel = false;
			FormBorderStyle = FormBorderStyle.None;
			Dock = DockStyle.Fill;
			Controls.Add(mTabs);
		}

		public bool RememberLastTab { get; set; }

		public void AddPage(Dialog page, string name)
		{
			page.Caller = this;
			page.Name = name;
			page.TopLevel = false;
			page.FormBorderStyle = FormBorderStyle.None;
			page.Dock = DockStyle.Fill;
			TabPage tab = new TabPage();
			tab.Controls.Add(page);
			mTabs.TabPages.Add(tab);
			Pages.Add(page);
		}

		internal void InitPages(string startupPage)
		{
			for (int i = 0; i < Pages.Count; i++)
			{
				Pages[i].InitDialog();
				mTabs.TabPages[i].Text = Pages[i].Text;
				Pages[i].Visible = true;
			}
			mTabs.SelectedIndex = Math.Max(0, Pages.FindIndex(p => p.Name == startupPage));
			Pages[mTabs.SelectedIndex].OnDialogVisible(EventArgs.Empty);
			mTabs.SelectedIndexChanged += (s, e) => Pages[mTabs.SelectedIndex].OnDialogVisible(EventArgs.Empty);
		}

		/// <summary>Takes the bag; the shown page loads again.</summary>
		public void ReloadFromPropertyBag(PropertyBag bag)
		{
			PropertyBag = bag;
			Pages[mTabs.SelectedIndex].OnDialogVisible(EventArgs.Empty);
		}

		/// <summary>No page control here is bound to a path: the value waits in the bag for the page's next load.</summary>
		public void SetControl(PropertyPath path, object value) { PropertyBag[path] = value; }
	}

	/// <summary>The editor control that the host opens a file in: a toolbar over the property pages.</summary>
	public class PropertiesEditor : UserControl
	{
		private readonly ToolStrip mToolStrip = new ToolStrip();

		public PropertiesEditor()
		{
			PropertiesDialog = new PropertiesDialog { Caller = this };
			Controls.Add(PropertiesDialog);
			Controls.Add(mToolStrip);
			PropertiesDialog.Visible = true;
			OperationManager = new OperationManager();
		}

		public Url CurrentUrl { get; private set; }
		public XmlDocument Document { get; private set; }
		public DateTime OpenTime { get; set; }
		public DateTime AskReloadTime { get; set; }
		public int DisableIdleEvents { get; set; }
		public CatapultMdiEditor ParentEditor { get; set; }
		public PropertiesDialog PropertiesDialog { get; private set; }
		public OperationManager OperationManager { get; private set; }
		public string StartupPage { get; set; }
		public bool HideExtension { get; set; }
		public ToolStripItemDisplayStyle PreferredItemDisplayStyleForStandardToolstrip { get; set; }
		public Image SmallTypeImage { get; set; }
		public string HelpSystemCSHID { get; set; }
		public virtual string RegistryRoot { get { return "PropertiesEditor"; } }
		public virtual string TypeLabel { get { return string.Empty; } }

		/// <summary>No art ships with this host: a blank bitmap.</summary>
		public Image LoadSmallImageForExtension(string extension) { return new Bitmap(16, 16); }

		public void Open(Url url)
		{
			CurrentUrl = url;
			Document = new XmlDocument();
			Document.Load(url.ToFileSystemPath());
			OpenTime = url.GetLastWriteTime();
			Init();
			LoadPropertyPages();
			OnOpened();
			PropertiesDialog.PropertyBag = new LazyPropertyBag(this, DialogPropertyPath.Delimiter);
			PropertiesDialog.InitPages(StartupPage);
		}

		public virtual void Init()
		{
			mToolStrip.Items.Clear();
			BuildStandardToolStripItems(mToolStrip);
		}

		protected virtual void BuildStandardToolStripItems(ToolStrip strip)
		{
			strip.Items.Add(new ToolStripButton("Save", new Bitmap(16, 16), (s, e) => RunSaveCommand()) { DisplayStyle = PreferredItemDisplayStyleForStandardToolstrip });
		}

		protected virtual void LoadPropertyPages() { }
		protected virtual void OnOpened() { }
		protected virtual void OnSaved() { }
		public virtual void OnFileRenamedOutside(RenamedEventArgs e) { }
		public virtual void OnMainThreadFileSetEvent(FileSetEventArgs e) { }
		public virtual void SetProperty(PropertyPath path, object value) { }
		public virtual object TryGetProperty(PropertyPath path, object defValue) { return defValue; }
		public virtual object GetDefaultValue(PropertyPath path, object defValue) { return defValue; }
		public virtual bool OnCommand(CommandContext cc) { return false; }

		internal void OnFileSystemChangedOutside(FileSystemEventArgs e)
		{
			foreach (Dialog page in PropertiesDialog.Pages)
				page.OnFileSystemChangedOutside(e);
		}

		/// <summary>Commits the edits in progress on the pages.</summary>
		public void EndEditing() { EndEditing(PropertiesDialog); }

		private static void EndEditing(Control c)
		{
			(c as DataGridView)?.EndEdit();
			foreach (Control child in c.Controls)
				EndEditing(child);
		}

		public bool RunSaveCommand()
		{
			EndEditing();
			Document.Save(CurrentUrl.ToFileSystemPath());
			OpenTime = CurrentUrl.GetLastWriteTime();
			OnSaved();
			return true;
		}

		/// <summary>No source control here: a file can be changed unless it is read-only.</summary>
		public DialogAllResult TryCheckOut(UrlList urls, CheckOutAction action)
		{
			return urls.Any(u => u.DoesFileExist() && new FileInfo(u.ToFileSystemPath()).IsReadOnly) ? DialogAllResult.No : DialogAllResult.Yes;
		}
	}

	public class PropertyPath
	{
		protected string[] mParts;

		public string TryGetAt(int index) { return index < mParts.Length ? mParts[index] : null; }
		public override string ToString() { return string.Join(DialogPropertyPath.Delimiter, mParts); }
	}

	public class DialogPropertyPath : PropertyPath
	{
		public static readonly string Delimiter = "/";

		public DialogPropertyPath(string path) { mParts = path.Split(new[] { Delimiter }, StringSplitOptions.None); }
	}

	/// <summary>Property values by path.</summary>
	public class PropertyBag : Dictionary<string, object>
	{
		public virtual object this[PropertyPath path]
		{
			get { object value; return TryGetValue(path.ToString(), out value) ? value : null; }
			set { base[path.ToString()] = value; }
		}
	}

	/// <summary>A bag whose missing values are read through the editor.</summary>
	public class LazyPropertyBag : PropertyBag
	{
		private readonly PropertiesEditor mEditor;

		public LazyPropertyBag(PropertiesEditor editor, string delimiter) { mEditor = editor; }

		public override object this[PropertyPath path]
		{
			get { object value; return TryGetValue(path.ToString(), out value) ? value : mEditor.TryGetProperty(path, null); }
			set { base[path] = value; }
		}
	}

	public class OperationManager
	{
		public readonly List<Operation> UndoableOperations = new List<Operation>();
		public readonly List<Operation> RedoableOperations = new List<Operation>();

		public void Add(Operation operation)
		{
			UndoableOperations.Add(operation);
			RedoableOperations.Clear();
		}
	}

	public class Operation
	{
		public Operation(string name, params Change[] changes)
		{
			Name = name;
			Changes = new List<Change>(changes);
		}

		public string Name { get; private set; }
		public List<Change> Changes { get; private set; }
	}

	public abstract class Change { }

	/// <summary>A property set: the new values and the values to undo to.</summary>
	public class PropertyChange : Change
	{
		public PropertyChange(PropertyPath path, object value, object oldValue)
		{
			PropertyBag[path] = value;
			UndoPropertyBag[path] = oldValue;
		}

		public PropertyBag PropertyBag { get; } = new PropertyBag();
		public PropertyBag UndoPropertyBag { get; } = new PropertyBag();
	}

	/// <summary>A toolbar command: a click asks the editor, then the host's main editor, first in update, then to run.</summary>
	public class Command
	{
		private readonly string mText;

		public Command(string text) { mText = text; }

		public CommandRouter Router { get; private set; }

		public static void AddSeparatorTo(ToolStrip strip) { strip.Items.Add(new ToolStripSeparator()); }

		public void AddTo(PropertiesEditor editor, ToolStrip strip)
		{
			Router = new CommandRouter { FirstResponder = editor };
			strip.Items.Add(new ToolStripButton(mText, new Bitmap(16, 16), (s, e) => Run(editor)) { DisplayStyle = editor.PreferredItemDisplayStyleForStandardToolstrip });
		}

		private void Run(PropertiesEditor editor)
		{
			CommandContext cc = new CommandContext { Command = this };
			foreach (bool update in new[] { true, false })
			{
				cc.InUpdate = update;
				if (!editor.OnCommand(cc) && editor.ParentEditor != null)
					editor.ParentEditor.OnCommand(cc);
			}
		}
	}

	public class CommandRouter
	{
		public object FirstResponder { get; set; }

		/// <summary>The editor that a control, or a dialog's caller, sits in.</summary>
		public static PropertiesEditor FindEditor(object o)
		{
			while (o != null && !(o is PropertiesEditor))
				o = (o as Dialog)?.Caller ?? (o as Control)?.Parent;
			return o as PropertiesEditor;
		}
	}

	public class CommandContext
	{
		public Command Command { get; set; }
		public bool InUpdate { get; set; }
		public object Argument { get; set; }
	}

	public class DataGridViewEx : DataGridView { }

	/// <summary>A grid that loads and saves its rows as XML: a child element a row, an attribute a named column.</summary>
	public class CustomDataGridView : DataGridViewEx
	{
		public bool AutoCommitCheckBoxes { get; set; }
		public bool AutoPatchHeaderCellsWithNonBreakingSpaces { get; set; }
		public bool AutoSaveSettings { get; set; }
		public bool AutoSelectOnRightClick { get; set; }
		public Color BorderColor { get; set; }
		public bool DisplayRowIndeces { get; set; }
		public bool HandleClipboardCommands { get; set; }
		public int InLoadValue { get; set; }
		public int KeySearchColumnIndex { get; set; }
		public string ListValueColumn { get; set; }
		public bool RemoveRowsOnDelete { get; set; }
		public bool RemoveSelectedRowsOnDelete { get; set; }
		public StringFormat RowIndexFormat { get; set; }
		public int RowIndexFormatRightMargin { get; set; }
		public bool SaveColumnOrder { get; set; }
		public bool SaveUniqueColumnOrder { get; set; }
		public bool ShowColumnHeaderContextMenu { get; set; }
		public bool SupportsFind { get; set; }
		public bool SupportsReplace { get; set; }
		public bool SyncXml { get; set; }
		public string SyncXmlChild { get; set; }
		public bool SyncXmlFromChildValues { get; set; }
		public string SyncXmlRoot { get; set; }
		public bool UpdateSelectedCheckBoxesInBulk { get; set; }
		public bool WithinInit { get; set; }

		public DataGridViewImageColumn AddStandardImageColumn(string name, string header, bool readOnly, int width)
		{
			DataGridViewImageColumn column = new DataGridViewImageColumn { Name = name, HeaderText = header, ReadOnly = readOnly, Width = width };
			column.DefaultCellStyle.NullValue = null;
			Columns.Add(column);
			return column;
		}

		public DataGridViewTextBoxColumn AddStandardTextColumn(string name, string header, bool readOnly)
		{
			DataGridViewTextBoxColumn column = DataGridViewHelper.CreateStandardTextBoxColumn(name, header, readOnly, 125);
			Columns.Add(column);
			return column;
		}

		public DataGridViewCheckBoxColumn AddStandardCheckboxColumn(string name, string header)
		{
			DataGridViewCheckBoxColumn column = new DataGridViewCheckBoxColumn { Name = name, HeaderText = header };
			Columns.Add(column);
			return column;
		}

		public void AddFillerColumn() { Columns.Add(DataGridViewHelper.CreateFillerColumn()); }

		internal void SetXml(string xml)
		{
			InLoadValue++;
			try
			{
				Rows.Clear();
				if (string.IsNullOrEmpty(xml))
					return;
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(xml);
				foreach (XmlElement child in doc.DocumentElement.SelectNodes(SyncXmlChild))
				{
					DataGridViewRow row = Rows[Rows.Add()];
					foreach (DataGridViewColumn column in Columns)
					{
						if (column.Name.Length > 0 && child.HasAttribute(column.Name))
						{
							string value = child.GetAttribute(column.Name);
							row.Cells[column.Index].Value = column is DataGridViewCheckBoxColumn ? (object)bool.Parse(value) : value;
						}
					}
				}
			}
			finally
			{
				InLoadValue--;
			}
		}

		internal string GetXml()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement(SyncXmlRoot));
			foreach (DataGridViewRow row in Rows)
			{
				XmlElement child = (XmlElement)root.AppendChild(doc.CreateElement(SyncXmlChild));
				foreach (DataGridViewColumn column in Columns)
				{
					object value = row.Cells[column.Index].Value;
					if (column.Name.Length > 0)
						child.SetAttribute(column.Name, column is DataGridViewCheckBoxColumn ? Convert.ToBoolean(value).ToString() : Value.GetStringValue(value, string.Empty));
				}
			}
			return doc.OuterXml;
		}

		/// <summary>Raised for a column header too (RowIndex -1), as on Windows; Mono's grid raises it for cells only.</summary>
		public new event DataGridViewCellMouseEventHandler CellMouseDown;

		protected override void OnCellMouseDown(DataGridViewCellMouseEventArgs e)
		{
			base.OnCellMouseDown(e);
			CellMouseDown?.Invoke(this, e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			HitTestInfo hit = HitTest(e.X, e.Y);
			if (hit.Type == DataGridViewHitTestType.ColumnHeader)
				CellMouseDown?.Invoke(this, new DataGridViewCellMouseEventArgs(hit.ColumnIndex, -1, e.X, e.Y, e));
			base.OnMouseDown(e);
		}

		/// <summary>A new row's checkbox cells start as False.</summary>
		protected override void OnRowsAdded(DataGridViewRowsAddedEventArgs e)
		{
			base.OnRowsAdded(e);
			InLoadValue++;
			foreach (DataGridViewCheckBoxColumn column in Columns.OfType<DataGridViewCheckBoxColumn>())
			{
				for (int i = e.RowIndex; i < e.RowIndex + e.RowCount; i++)
					Rows[i].Cells[column.Index].Value = false;
			}
			InLoadValue--;
		}

		protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
		{
			base.OnCellValueChanged(e);
			if (InLoadValue == 0)
				(FindForm() as Dialog)?.OnValueChanged(this);
		}
	}

	public static class DataGridViewHelper
	{
		public static DataGridViewTextBoxColumn CreateStandardTextBoxColumn(string name, string header, bool readOnly, int width)
		{
			return new DataGridViewTextBoxColumn { Name = name, HeaderText = header, ReadOnly = readOnly, Width = DpiScaleHelper.GetScaledIntX(width) };
		}

		public static DataGridViewTextBoxColumn CreateFillerColumn()
		{
			return new DataGridViewTextBoxColumn { ReadOnly = true, AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill };
		}
	}

	/// <summary>The host's message boxes, all shown through Show, which a test may answer instead.</summary>
	public static class UA
	{
		private static string mMessage;

		public static Func<string, string, MessageBoxButtons, DialogResult> Show = (text, caption, buttons) => MessageBox.Show(text, caption, buttons);

		public static void Format(string message) { mMessage = message; }
		public static void ReportException() { ReportException(mMessage); }
		public static void ReportException(string message) { ReportException(message, Application.ProductName); }
		public static void ReportException(string message, string caption) { Show(message, caption, MessageBoxButtons.OK); }
		public static void ReportWarning(string message) { Show(message, Application.ProductName, MessageBoxButtons.OK); }
		public static bool ConfirmYesNo(string message, string caption) { return Show(message, caption, MessageBoxButtons.YesNo) == DialogResult.Yes; }
	}

	/// <summary>Runs a job on a thread while it shows; OK when the job ends.</summary>
	public class ThreadProgressDialog : Dialog
	{
		private Thread mThread;

		public ThreadProgressDialog()
		{
			ClientSize = new Size(300, 60);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			Controls.Add(new ProgressBar { Style = ProgressBarStyle.Marquee, Bounds = new Rectangle(12, 12, 276, 20) });
			CancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(213, 35, 75, 23) };
			Controls.Add((Button)CancelButton);
		}

		public bool AbortBackgroundThreadOnCancel { get; set; }
		public event EventHandler BackgroundJob;

		protected internal override void OnDialogVisible(EventArgs e)
		{
			mThread = new Thread(() =>
			{
				BackgroundJob?.Invoke(this, EventArgs.Empty);
				BeginInvoke(new Action(() => { DialogResult = DialogResult.OK; }));
			});
			mThread.Start();
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (DialogResult == DialogResult.Cancel && AbortBackgroundThreadOnCancel && mThread.IsAlive)
				mThread.Abort();
			base.OnFormClosing(e);
		}
	}

	public static class DpiScaleHelper
	{
		/// <summary>This host draws at 96 dots an inch: nothing to scale.</summary>
		public static int GetScaledIntX(int x) { return x; }
	}

	public class ExternalImageManager
	{
		public static readonly ExternalImageManager Shared = new ExternalImageManager();

		/// <summary>No art ships with this host: a blank bitmap.</summary>
		public Image GetImage(Url url, bool a, bool b) { return new Bitmap(16, 16); }
	}

	public static class SharedStrings
	{
		public static readonly string Enabled = "Enabled";
		public static readonly string Disabled = "Disabled";
	}

	public enum Brand { TorbeTra }

	/// <summary>This host is TorbeTra Flare, with its topic compiler.</summary>
	public static class Branding
	{
		public static Brand Name { get { return Brand.TorbeTra; } }
		public static bool HasTopicCompiler { get { return true; } }
	}

	public enum CheckOutAction { FailIfNotAlreadyCheckedOut }

	public enum DialogAllResult { Yes, No }

	/// <summary>The licence state: in trial. Only a test's own call sets it otherwise.</summary>
	public static class GlobalVariables
	{
		public static bool InTrial { get; set; } = true;
	}
}
