/*
 * Shows the project's targets in a grid with an icon, name, output type, build and publish check
 * boxes, last-built time and last-published time. When the page becomes visible, the saved grid
 * XML is loaded from the "targets" property first, with Icon attributes stripped. The project's
 * current targets are then merged in by relative name, new ones are added, and untagged rows are
 * dropped. Each row's publish time is fetched on its own background thread, one query at a time
 * under a shared lock, and written back through Invoke. The mWithinLoadTargets counter keeps these
 * programmatic changes from being saved back, while user edits are stored through RunOperation.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using TELTATRO.AppKit;
using TELTATRO.CatapultBatchTargetEditorKit.Extensions;
using TELTATRO.CommonInterfacesKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;

namespace TELTATRO.CatapultBatchTargetEditorKit
{
    public partial class TargetsDialogPage : Dialog
    {
        /// <summary>
        /// True makes the column header show the checked glyph. It is recomputed from the rows on
        /// every header click or cell change.
        /// </summary>
        private bool mBuildState;
        private bool mPublishState;
        /// <summary>
        /// Nesting counter: while it is above zero, OnValueChanged does not write the grid back to
        /// the "targets" property.
        /// </summary>
        private int mWithinLoadTargets;
        /// <summary>
        /// Glyphs appended to the column header text to mirror the all-checked state of the Build
        /// and Publish columns.
        /// </summary>
        private static char mUniCheck = '☑';
        private static char mUniUncheck = '☐';

        /// <summary>
        /// The four header labels are built once at construction; SetBuildState and SetPublishState
        /// only swap between them.
        /// </summary>
        private string mBuildCheck = LocalizedStrings.Get(50, @"Build ") + mUniCheck;
        private string mBuildUncheck = LocalizedStrings.Get(51, @"Build ") + mUniUncheck;
        private string mPublishCheck = LocalizedStrings.Get(52, @"Publish ") + mUniCheck;
        private string mPublishUncheck = LocalizedStrings.Get(53, @"Publish ") + mUniUncheck;

        /// <summary>
        /// Index of the Last Published column, which the background publish-time updates use to
        /// write into each row.
        /// </summary>
        int mLastPublishedColumn = -1;

        /// <summary>
        /// Shared lock so only one background thread queries a publish time at any moment.
        /// </summary>
        object mPublisherSync = new object();

        /// <summary>
        /// Null when no batch target editor is found for the caller. Callers check for null before
        /// subscribing to project events.
        /// </summary>
        public new TELTATRO.CatapultProjectKit.CatapultProject Project
        {
            get
            {
                return Editor == null ? null : Editor.Project;
            }
        }

        /// <summary>
        /// Looked up from the caller on every access rather than stored.
        /// </summary>
        public new CatapultBatchTargetEditor Editor
        {
            get { return CommandRouter.FindEditor(base.Caller) as CatapultBatchTargetEditor; }
        }

        #region cont

        public TargetsDialogPage()
        {
            InitializeComponent();

            // Clears the designer's columns and rebuilds them. The column names given here
            // ("Icon", "Name", "Build", and so on) are the keys used to find cells and columns
            // throughout the page.
            mTargets
                .Columns.Clear();

            var columnIcon = mTargets
                .AddStandardImageColumn("Icon", string.Empty, true, 25);

            // The icon column cannot be made narrower than its initial width and cannot be resized
            // by the user.
            columnIcon.MinimumWidth =
                columnIcon.Width;
            columnIcon.Resizable =
                DataGridViewTriState.False;
            columnIcon.AutoSizeMode =
                DataGridViewAutoSizeColumnMode.DisplayedCells;

            // Name
            var columnName = mTargets
                .AddStandardTextColumn("Name", LocalizedStrings.Get(40, "Target"), true);

            columnName.MinimumWidth = DpiScaleHelper.GetScaledIntX(60);

            // Output type
            var columnOutputType = mTargets
                .AddStandardTextColumn("Type", LocalizedStrings.Get(41, "Output Type"), true);

            columnOutputType.MinimumWidth = DpiScaleHelper.GetScaledIntX(60);

            // Build state
            var columnBuild = mTargets
                .AddStandardCheckboxColumn("Build", mBuildUncheck);

            columnBuild.MinimumWidth = DpiScaleHelper.GetScaledIntX(60);
            // Header-sized so the column width follows the header text as the checked or unchecked
            // glyph is swapped in.
            columnBuild.AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;

            // Publish state
            var columnPublish = mTargets
                .AddStandardCheckboxColumn("Publish", mPublishUncheck);

            columnPublish.MinimumWidth = DpiScaleHelper.GetScaledIntX(60);
            columnPublish.AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;

            // Last Built
            var columnLastBuilt = mTargets
                .AddStandardTextColumn("LastBuilt", LocalizedStrings.Get(44, "Last Built"), true);

            columnLastBuilt.MinimumWidth = DpiScaleHelper.GetScaledIntX(60);

            // Last Published
            var columnLastPublish = mTargets
                .AddStandardTextColumn("LastPublished", LocalizedStrings.Get(45, "Last Published"), true);

            columnLastPublish.MinimumWidth = DpiScaleHelper.GetScaledIntX(60);

            // Recorded before the filler column is added, so it points at Last Published rather
            // than the filler.
            mLastPublishedColumn = mTargets.Columns.Count - 1;

            mTargets.AddFillerColumn();

            Controls.Add(mTargets);
        }

        /// <summary>
        /// Every row added to the grid first gets an exclamation header. LoadTargets then replaces
        /// it with a wait cursor, and finally with a plain header once the publish time arrives.
        /// </summary>
        private void mTargets_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            mTargets.Rows[e.RowIndex].HeaderCell = new StatusRowHeaderCell { Icon = SystemIcons.Exclamation };
        }

        /// <summary>
        /// Sets the window title to the localized "Targets" text.
        /// </summary>
        public override void InitLocalizedStrings()
        {
            base.InitLocalizedStrings();
            this.Text = LocalizedStrings.Get(47, "Targets");
        }

        #endregion

        /// <summary>
        /// Fills the grid from the stored "targets" value. A non-string or empty value is passed to
        /// SetControl unchanged.
        /// </summary>
        protected void LoadBatchTargets()
        {
            var targetSet = new DialogPropertyPath( "targets" );
            var xml = RootDialog.PropertyBag[ targetSet ];
            var innerXML = xml as string;
            
            // Icon attributes are stripped, so no stored icon data reaches the grid; LoadTargets
            // sets the icons afresh.
            if( !string.IsNullOrEmpty( innerXML ) )
            {
                xml = ClearBitmapXmlColumn( innerXML );
            }

            SetControl( mTargets, xml );
        }

        /// <summary>
        /// Merges the project's targets into the grid. Every row matched or added gets its Tag set
        /// to the target URL, and the final loop removes any row still lacking one.
        /// </summary>
        protected void LoadTargets()
        {
            mWithinLoadTargets++;

            foreach (var targetUrl in Project.CollectTargets())
            {
                var target = Project.LoadTarget(targetUrl, false);

                if (target != null)
                {
                    bool found = false;
                    // The row key is the target file name relative to the project's target folder,
                    // compared against the Name cell.
                    string name = targetUrl.ToRelativeFileName(Project.TargetFolder);
                    // Makes formatting on this thread, such as the dates shown in the grid, follow
                    // the UI culture.
                    System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CurrentUICulture;

                    foreach (DataGridViewRow dataRow in mTargets.Rows)
                    {
                        if (dataRow.Cells["Name"].Value.ToString() == name)
                        {
                            dataRow.Tag = targetUrl.ToString();
                            // Falls back to the generic target image when there is no
                            // type-specific image.
                            var image = TELTATRO.CatapultProjectKit.CatapultTargetFile.GetSmallImageForType(ExternalImageManager.Shared, target.Type, true) ?? ExternalImageManager.Shared.GetImage(new Url("resources:/Images/CatapultFiles/Target.bmp", 0, UriKind.RelativeOrAbsolute), true, true);

                            // Bitmap.MakeTransparent without arguments treats the colour of the
                            // lower-left pixel as transparent.
                            if (image is Bitmap)
                            {
                                ((Bitmap)image).MakeTransparent();
                            }

                            dataRow.Cells["Icon"].Value = image;
                            dataRow.Cells["Icon"].ToolTipText = CatapultProjectKit.CatapultTargetFile.GetOutputTypeName(target.Type);

                            dataRow.Cells["Type"].Value = CatapultProjectKit.CatapultTargetFile.GetOutputTypeName(target.Type);
                            dataRow.Cells["LastBuilt"].Value = target.GetLastBuildTime();

                            // Deprecated targets are shown in grey, all others in black.
                            dataRow.DefaultCellStyle.ForeColor = target.IsDeprecated ? Color.DarkGray : Color.Black;

                            // The wait cursor stays in the header until the background
                            // publish-time query finishes.
                            dataRow.HeaderCell = new StatusRowHeaderCell { Cursor = Cursors.WaitCursor };

                            // Blocking on .Result ties up only this worker thread, not the UI
                            // thread. The lock queues concurrent queries one after another.
                            new Thread(() => 
                            {
                                DateTime? lastTime = null;

                                lock (mPublisherSync)
                                {
                                    lastTime = target.TryGetLastPublishTimeAsync().Result;
                                }

                                // If Invoke throws, for example once the page's handle is gone,
                                // the exception is dropped and the row keeps its wait cursor.
                                try
                                {
                                    Invoke(new Action(() =>
                                            {
                                                // This delegate usually runs after LoadTargets has
                                                // already decremented the counter, so it raises the
                                                // counter itself to keep the cell change from being
                                                // saved.
                                                Interlocked.Increment(ref mWithinLoadTargets);

                                                dataRow.Cells[mLastPublishedColumn].Value = lastTime;
                                                dataRow.HeaderCell = new DataGridViewRowHeaderCell();

                                                Interlocked.Decrement(ref mWithinLoadTargets);
                                            }));
                                }
                                catch
                                {
                                }
                            }).Start();

                            found = true;
                            // Only the first row with a matching name is updated.
                            break;
                        }
                    }

                    // No existing row matched, so a new one is added. RowsAdded gives it an
                    // exclamation header, which is replaced by the wait cursor below.
                    if (!found)
                    {
                        var rowIndex = mTargets.Rows.Add();
                        var dataRow = mTargets.Rows[rowIndex];
                        dataRow.Tag = targetUrl.ToString();
                        // No fallback image is used in this branch, so the icon cell may be null.
                        var image = TELTATRO.CatapultProjectKit.CatapultTargetFile.GetSmallImageForType(ExternalImageManager.Shared, target.Type, true);

                        if (image is Bitmap)
                        {
                            ((Bitmap)image).MakeTransparent();
                        }

                        dataRow.Cells["Icon"].Value = image;
                        dataRow.Cells["Icon"].ToolTipText = CatapultProjectKit.CatapultTargetFile.GetOutputTypeName(target.Type);
                        dataRow.Cells["Name"].Value = name;

                        dataRow.Cells["Type"].Value = CatapultProjectKit.CatapultTargetFile.GetOutputTypeName(target.Type);
                        dataRow.Cells["LastBuilt"].Value = target.GetLastBuildTime();
                        dataRow.DefaultCellStyle.ForeColor = target.IsDeprecated ? Color.DarkGray : Color.Black;

                        dataRow.HeaderCell = new StatusRowHeaderCell { Cursor = Cursors.WaitCursor };

                        new Thread(() =>
                        {
                            DateTime? lastTime = null;

                            lock (mPublisherSync)
                            {
                                lastTime = target.TryGetLastPublishTimeAsync().Result;
                            }

                            try
                            {
                                Invoke(new Action(() =>
                                        {
                                            Interlocked.Increment(ref mWithinLoadTargets);

                                            dataRow.Cells[mLastPublishedColumn].Value = lastTime;
                                            dataRow.HeaderCell = new DataGridViewRowHeaderCell();

                                            Interlocked.Decrement(ref mWithinLoadTargets);
                                        }));
                            }
                            catch
                            {
                            }
                        }).Start();
                    }
                }
            }


            // Walks backwards so RemoveAt does not shift the indices of rows not yet visited. Rows
            // whose name matched no current target have a null Tag and are removed.
            for (var i = mTargets.Rows.Count - 1; i > -1; i--)
            {
                if (mTargets.Rows[i].Tag == null)
                {
                    mTargets.Rows.RemoveAt(i);
                }
            }

            // Rows are kept sorted by name after every load.
            mTargets.Sort(mTargets.Columns["Name"], ListSortDirection.Ascending);
            mWithinLoadTargets--;
        }

        /// <summary>
        /// Opens each selected row's target file in the parent editor. Rows without a Tag, and
        /// files that no longer exist, are skipped.
        /// </summary>
        protected void OpenFiles()
        {
            foreach (DataGridViewRow dr in mTargets.SelectedRows)
            {
                // if we actually have a target file...
                if (dr.Tag != null)
                {
                    // get the url for it...
                    var url = new Url(dr.Tag.ToString());

                    // as long as it's not null
                    if (url != null)
                    {
                        // and it exists
                        if (url.DoesFileExist())
                        {
                            // open that f--ker
                            Editor.ParentEditor.Open(url);
                        }
                    }
                }
            }
        }

        protected override void OnAcceptInput(EventArgs e)
        {
            base.OnAcceptInput(e);
        }

        protected override bool OnControlClicked(Control c)
        {
            return base.OnControlClicked(c);
        }

        /// <summary>
        /// Subscribes so the grid reloads after each compile or publish. OnClosed removes the same
        /// handlers.
        /// </summary>
        protected override void OnDialogInit(EventArgs e)
        {
            if (Project != null)
            {
                Project.CompileComplete += CompileComplete;
                Project.PublishComplete += PublishComplete;
            }

            base.OnDialogInit(e);
        }


        /// <summary>
        /// Unsubscribes so the project stops calling into this page once it has closed.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            if (Project != null)
            {
                Project.CompileComplete -= CompileComplete;
                Project.PublishComplete -= PublishComplete;
            }

            base.OnClosed(e);
        }


        private void CompileComplete(object sender, EventArgs e)
        {
            LoadTargets();
        }

        private void PublishComplete(object sender, EventArgs e)
        {
            LoadTargets();
        }

        /// <summary>
        /// Header clicks report an index of -1 and are ignored.
        /// </summary>
        protected void mTargets_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
                OpenFiles();
        }

        protected void mTargets_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Only clicks on the column header row are handled here.
            if (e.RowIndex >= 0) return;

            // A header click checks every row unless all rows are already checked, in which case
            // it clears them all. For example, with 3 rows and 2 checked, 2 <= 2 gives true and
            // all become checked; with 3 checked, 3 <= 2 gives false and all are cleared.
            if (e.ColumnIndex == mTargets.Columns["Build"].Index)
            {
                mBuildState = CheckState(e.ColumnIndex);
                SetCheckValue(e.ColumnIndex, mBuildState);
                SetBuildState();
            }
            else if (e.ColumnIndex == mTargets.Columns["Publish"].Index)
            {
                mPublishState = CheckState(e.ColumnIndex);
                SetCheckValue(e.ColumnIndex, mPublishState);
                SetPublishState();
            }
        }

        /// <summary>
        /// After any change in a check box column, the header shows the checked glyph only when
        /// every row is checked. CheckState returns true while some row is unchecked, so its result
        /// is negated.
        /// </summary>
        private void mTargets_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == mTargets.Columns["Build"].Index)
            {
                mBuildState = !CheckState(e.ColumnIndex);
                SetBuildState();
            }
            else if (e.ColumnIndex == mTargets.Columns["Publish"].Index)
            {
                mPublishState = !CheckState(e.ColumnIndex);
                SetPublishState();
            }
        }

        /// <summary>
        /// Returns true when the grid is empty or at least one row in the column is unchecked.
        /// Cells that are not check boxes count as unchecked.
        /// </summary>
        private bool CheckState(int index)
        {
            if (mTargets.RowCount == 0)
                return true;

            var checkedCells = 0;

            foreach(DataGridViewRow dataRow in mTargets.Rows)
            {
                var cell = dataRow.Cells[index] as DataGridViewCheckBoxCell;

                if (cell != null && Convert.ToBoolean(cell.Value))
                {
                    checkedCells++;
                }
            }

            return checkedCells <= mTargets.Rows.Count - 1;
        }

        /// <summary>
        /// Swaps the Build column header between its checked and unchecked labels.
        /// </summary>
        private void SetBuildState()
        {
            if (mBuildState)
            {
                mTargets.Columns["Build"].HeaderText = mBuildCheck;
            }
            else
            {
                mTargets.Columns["Build"].HeaderText = mBuildUncheck;
            }
        }

        private void SetPublishState()
        {
            if (mPublishState)
            {
                mTargets.Columns["Publish"].HeaderText = mPublishCheck;
            }
            else
            {
                mTargets.Columns["Publish"].HeaderText = mPublishUncheck;
            }
        }

        /// <summary>
        /// Sets the same value in every row of the column. Each assignment raises CellValueChanged,
        /// so the header state is recomputed after every row.
        /// </summary>
        private void SetCheckValue(int index, bool checkValue)
        {
            // Ends any open edit first, so a cell being edited does not keep its pending value
            // over the bulk change.
            if (mTargets.IsCurrentCellInEditMode)
            {
                mTargets.EndEdit();
            }

            mTargets.SuspendLayout();

            foreach(DataGridViewRow dataRow in mTargets.Rows)
            {
                dataRow.Cells[index].Value = checkValue;
            }

            mTargets.ResumeLayout();
        }

        
        /// <summary>
        /// In preview mode the grid stays empty. Otherwise the saved XML is loaded before merging,
        /// so the Build and Publish values from the saved rows survive, because LoadTargets never
        /// writes those cells.
        /// </summary>
        protected override void OnDialogVisible(EventArgs e)
        {
            if (PreviewMode == false)
            {
                LoadBatchTargets();
                LoadTargets();
            }

            base.OnDialogVisible(e);
        }

        protected override void OnUpdateUI(Control c)
        {
            base.OnUpdateUI(c);
        }

        protected override void OnValidateInput(CancelEventArgs e)
        {
            base.OnValidateInput(e);
        }

        /// <summary>
        /// Reloads when a target file changes outside the editor, or when an .mclog file whose name
        /// starts with the batch target file's name does.
        /// </summary>
        public override void OnFileSystemChangedOutside(System.IO.FileSystemEventArgs e)
        {
            base.OnFileSystemChangedOutside(e);

            var url = new TELTATRO.CoreKit.Url(e.FullPath);

            if (url.HasExtensionIn(TELTATRO.CatapultProjectKit.CatapultTargetFile.ExtensionList)
                || (url.HasExtensionIn("mclog") && url.GetFileName().StartsWith(Editor.BatchTargetFile.Name)))
            {
                LoadBatchTargets();
                LoadTargets();
            }
        }


        /// <summary>
        /// User edits to the grid are stored as the "targets" property, with Icon attributes
        /// stripped, and the base handler is skipped. During loading the change falls through to
        /// the base handler.
        /// </summary>
        protected override void OnValueChanged(Control c)
        {
            if (c == mTargets && mWithinLoadTargets == 0)
            {
                var xml = GetControl(mTargets);
                string innerXML = xml as string;
                
                if (!string.IsNullOrEmpty(innerXML)) 
                {
                    xml = ClearBitmapXmlColumn(innerXML);
                }

                var targetSet = new DialogPropertyPath("targets");

                RunOperation(targetSet, TELTATRO.CoreKit.Value.GetStringValue(xml), LocalizedStrings.Get(46, "Set Target Set"));
                return;
            }

            base.OnValueChanged(c);
        }


        /// <summary>
        /// Whoever reads the grid's value gets its XML without Icon attributes. A non-string or
        /// empty value is returned unchanged.
        /// </summary>
        public override object GetControl1(Control c)
        {
            if (c == mTargets)
            {
                var xml = base.GetControl1(c);
                string innerXml = xml as string;

                if (!String.IsNullOrEmpty(innerXml))
                {
                    return ClearBitmapXmlColumn(innerXml);
                }

                return xml;                
            }

            return base.GetControl1(c);
        }


        /// <summary>
        /// Parses the XML and removes the Icon attribute from each direct child of the root
        /// element, that is, each Target row. A malformed string makes the InnerXml assignment
        /// throw.
        /// </summary>
        private string ClearBitmapXmlColumn(string innerXML)
        {
            var targetsDoc = new XmlDocument() { InnerXml = innerXML };

            foreach (XmlNode node in targetsDoc.DocumentElement.ChildNodes)
            {
                XmlNodeWrapper.RemoveAttribute(node, "Icon", true, null);
            }

            return targetsDoc.OuterXml;
        }
    }
}
