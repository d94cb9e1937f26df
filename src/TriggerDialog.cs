/*
 * Edits one task-scheduler trigger. The user picks a kind from a list and, for kinds that are
 * StartableTrigger, a start date and time. Each list entry and the prototype at the same index in
 * mKinds stand for one kind, so the two must stay in the same order. OnDialogInit fills the
 * controls from EditTrigger or from defaults, OnUpdateUI enables the controls for the chosen kind,
 * and OnAcceptInput turns the choice into Trigger.
 */
using System;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.TaskSchedulerKit;

namespace TELTATRO.CatapultBatchTargetEditorKit
{
	public class TriggerDialog : Dialog
	{
		// one of each kind that the Schedule page lists, in its order
		private readonly Trigger[] mKinds = { new RunOnceTrigger(), new DailyTrigger(), new WeeklyTrigger(), new MonthlyTrigger(), new OnLogonTrigger(), new OnSystemStartTrigger(), new OnIdleTrigger() };

		private GroupBox mSettings;
		private Label mKindLabel;
		private Label mStartLabel;
		private ComboBox mKind;
		private DateTimePicker mStartDate;
		private DateTimePicker mStartTime;
		private Button mOK;
		private Button mCancel;

		/// <summary>The trigger to show; null for a new one.</summary>
		public StartableTrigger EditTrigger { get; set; }

		/// <summary>The trigger made on OK.</summary>
		public Trigger Trigger { get; private set; }

		public TriggerDialog()
		{
			InitializeComponent();
			Text = LocalizedStrings.Get(54, "New Trigger");
		}

		/*
		 * InitLocalizedStrings
		 * 
		 */
		public override void InitLocalizedStrings()
		{
			base.InitLocalizedStrings();
			mSettings.Text = LocalizedStrings.Get(55, "Settings");
			mKindLabel.Text = LocalizedStrings.Get(56, "Begin the task:");
			mStartLabel.Text = LocalizedStrings.Get(57, "Start:");
			mOK.Text = LocalizedStrings.Get(58, "OK");
			mCancel.Text = LocalizedStrings.Get(59, "Cancel");
			// The list is cleared first so that a repeat call does not add the kinds twice.
			mKind.Items.Clear();
			mKind.Items.AddRange(new object[] {
				LocalizedStrings.Get(15, "One time"),
				LocalizedStrings.Get(16, "Daily"),
				LocalizedStrings.Get(17, "Weekly"),
				LocalizedStrings.Get(18, "Monthly"),
				LocalizedStrings.Get(19, "At log on"),
				LocalizedStrings.Get(20, "At startup"),
				LocalizedStrings.Get(21, "On idle") });
		}

		/*
		 * OnDialogInit
		 * 
		 */
		protected override void OnDialogInit(EventArgs e)
		{
			DateTime start = (EditTrigger != null) ? EditTrigger.Start : DateTime.Now;
			// FindIndex matches the exact type and gives -1 when EditTrigger's type is not among
			// mKinds. That leaves no selection, so OK stays disabled. A new trigger starts on
			// index 1, Daily.
			mKind.SelectedIndex = (EditTrigger != null) ? Array.FindIndex(mKinds, k => k.GetType() == EditTrigger.GetType()) : 1;
			mStartDate.Value = start.Date;
			mStartTime.Value = start;

			base.OnDialogInit(e);
		}

		/*
		 * OnUpdateUI
		 * 
		 */
		protected override void OnUpdateUI(Control c)
		{
			// Kinds that are not StartableTrigger have no start, so the pickers are disabled for
			// them. The index check covers an empty selection (-1).
			bool timed = mKind.SelectedIndex >= 0 && mKinds[mKind.SelectedIndex] is StartableTrigger;
			mStartDate.Enabled = timed;
			mStartTime.Enabled = timed;
			mOK.Enabled = mKind.SelectedIndex >= 0;

			base.OnUpdateUI(c);
		}

		/*
		 * OnAcceptInput
		 * 
		 */
		protected override void OnAcceptInput(EventArgs e)
		{
			Trigger = mKinds[mKind.SelectedIndex].Clone();
			StartableTrigger timed = Trigger as StartableTrigger;
			// The start joins the date picker's day with the time picker's time of day. For
			// example, a time of 14:30 gives the chosen day at 14:30.
			if( timed != null )
				timed.Start = mStartDate.Value.Date + mStartTime.Value.TimeOfDay;

			base.OnAcceptInput(e);
		}

		private void InitializeComponent()
		{
			mSettings = new GroupBox();
			mKindLabel = new Label();
			mStartLabel = new Label();
			mKind = new ComboBox();
			mStartDate = new DateTimePicker();
			mStartTime = new DateTimePicker();
			mOK = new Button();
			mCancel = new Button();
			mSettings.SuspendLayout();
			SuspendLayout();
			// 
			// mSettings
			// 
			mSettings.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			mSettings.Controls.Add(mKindLabel);
			mSettings.Controls.Add(mKind);
			mSettings.Controls.Add(mStartLabel);
			mSettings.Controls.Add(mStartDate);
			mSettings.Controls.Add(mStartTime);
			mSettings.Location = new System.Drawing.Point(12, 13);
			mSettings.Name = "mSettings";
			mSettings.Size = new System.Drawing.Size(351, 88);
			mSettings.TabIndex = 0;
			mSettings.TabStop = false;
			mSettings.Text = "Settings";
			// 
			// mKindLabel
			// 
			mKindLabel.AutoSize = true;
			mKindLabel.Location = new System.Drawing.Point(12, 25);
			mKindLabel.Name = "mKindLabel";
			mKindLabel.TabIndex = 0;
			mKindLabel.Text = "Begin the task:";
			// 
			// mKind
			// 
			mKind.DropDownStyle = ComboBoxStyle.DropDownList;
			mKind.Location = new System.Drawing.Point(120, 22);
			mKind.Name = "mKind";
			mKind.Size = new System.Drawing.Size(219, 21);
			mKind.TabIndex = 1;
			// 
			// mStartLabel
			// 
			mStartLabel.AutoSize = true;
			mStartLabel.Location = new System.Drawing.Point(12, 56);
			mStartLabel.Name = "mStartLabel";
			mStartLabel.TabIndex = 2;
			mStartLabel.Text = "Start:";
			// 
			// mStartDate
			// 
			mStartDate.Format = DateTimePickerFormat.Short;
			mStartDate.Location = new System.Drawing.Point(120, 53);
			mStartDate.Name = "mStartDate";
			mStartDate.Size = new System.Drawing.Size(114, 20);
			mStartDate.TabIndex = 3;
			// 
			// mStartTime
			// 
			mStartTime.Format = DateTimePickerFormat.Time;
			mStartTime.ShowUpDown = true;
			mStartTime.Location = new System.Drawing.Point(240, 53);
			mStartTime.Name = "mStartTime";
			mStartTime.Size = new System.Drawing.Size(99, 20);
			mStartTime.TabIndex = 4;
			// 
			// mOK
			// 
			mOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			mOK.DialogResult = DialogResult.OK;
			mOK.Location = new System.Drawing.Point(207, 112);
			mOK.Name = "mOK";
			mOK.Size = new System.Drawing.Size(75, 23);
			mOK.TabIndex = 1;
			mOK.Text = "OK";
			mOK.UseVisualStyleBackColor = true;
			// 
			// mCancel
			// 
			mCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			mCancel.DialogResult = DialogResult.Cancel;
			mCancel.Location = new System.Drawing.Point(288, 112);
			mCancel.Name = "mCancel";
			mCancel.Size = new System.Drawing.Size(75, 23);
			mCancel.TabIndex = 2;
			mCancel.Text = "Cancel";
			mCancel.UseVisualStyleBackColor = true;
			// 
			// TriggerDialog
			// 
			AcceptButton = mOK;
			CancelButton = mCancel;
			ClientSize = new System.Drawing.Size(375, 147);
			Controls.Add(mSettings);
			Controls.Add(mOK);
			Controls.Add(mCancel);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "TriggerDialog";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			mSettings.ResumeLayout(false);
			mSettings.PerformLayout();
			ResumeLayout(false);
		}
	}
}
