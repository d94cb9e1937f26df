using TELTATRO.AppKit;
using TELTATRO.CommonInterfacesKit;

namespace TELTATRO.CatapultBatchTargetEditorKit
{
    partial class TargetsDialogPage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Drawing.StringFormat stringFormat1 = new System.Drawing.StringFormat();
            this.mTargets = new TELTATRO.AppKit.CustomDataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.mTargets)).BeginInit();
            this.SuspendLayout();
            // 
            // mTargets
            // 
            this.mTargets.AllowUserToAddRows = false;
            this.mTargets.AllowUserToDeleteRows = false;
            this.mTargets.AllowUserToResizeColumns = false;
            this.mTargets.AllowUserToResizeRows = false;
            this.mTargets.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mTargets.AutoCommitCheckBoxes = false;
            this.mTargets.AutoPatchHeaderCellsWithNonBreakingSpaces = true;
            this.mTargets.AutoSaveSettings = true;
            this.mTargets.AutoSelectOnRightClick = true;
            this.mTargets.BackgroundColor = System.Drawing.Color.White;
            this.mTargets.BorderColor = System.Drawing.Color.DarkGray;
            this.mTargets.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.mTargets.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.mTargets.DisplayRowIndeces = false;
            this.mTargets.HandleClipboardCommands = true;
            this.mTargets.InLoadValue = 0;
            this.mTargets.KeySearchColumnIndex = 0;
            this.mTargets.ListValueColumn = null;
            this.mTargets.Location = new System.Drawing.Point(12, 12);
            this.mTargets.Name = "mTargets";
            this.mTargets.RemoveRowsOnDelete = false;
            this.mTargets.RemoveSelectedRowsOnDelete = false;
            this.mTargets.RowHeadersVisible = false;
            stringFormat1.Alignment = System.Drawing.StringAlignment.Far;
            stringFormat1.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
            stringFormat1.LineAlignment = System.Drawing.StringAlignment.Center;
            stringFormat1.Trimming = System.Drawing.StringTrimming.Character;
            this.mTargets.RowIndexFormat = stringFormat1;
            this.mTargets.RowIndexFormatRightMargin = 5;
            this.mTargets.SaveColumnOrder = true;
            this.mTargets.SaveUniqueColumnOrder = true;
            this.mTargets.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.mTargets.ShowColumnHeaderContextMenu = false;
            this.mTargets.Size = new System.Drawing.Size(430, 497);
            this.mTargets.SupportsFind = false;
            this.mTargets.SupportsReplace = false;
            this.mTargets.SyncXml = true;
            this.mTargets.SyncXmlChild = "Target";
            this.mTargets.SyncXmlFromChildValues = false;
            this.mTargets.SyncXmlRoot = "Targets";
            this.mTargets.TabIndex = 0;
            this.mTargets.UpdateSelectedCheckBoxesInBulk = false;
            this.mTargets.WithinInit = false;
            this.mTargets.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.mTargets_CellDoubleClick);
            this.mTargets.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.mTargets_CellMouseDown);
            this.mTargets.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.mTargets_CellValueChanged);
            this.mTargets.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.mTargets_RowsAdded);
            // 
            // TargetsDialogPage
            // 
            this.ClientSize = new System.Drawing.Size(454, 521);
            this.Controls.Add(this.mTargets);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(470, 559);
            this.Name = "TargetsDialogPage";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Tag = "";
            this.Text = "Targets";
            ((System.ComponentModel.ISupportInitialize)(this.mTargets)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private CustomDataGridView mTargets;
 

    }
}
