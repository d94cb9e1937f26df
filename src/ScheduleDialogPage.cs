/*
 * Shows and edits the Windows Task Scheduler task linked to the editor's batch target file: the
 * scheduler service state, the task's name and action, and its triggers. UpdateStatus is the one
 * refresh path. It finds the "Schedule" service, opens the task named by the batch target file,
 * and refills the fields, the trigger grid and the button states. Every change to the service, the
 * task or a trigger goes through the ScheduledTasks API or the batch target file and then calls
 * UpdateStatus again. The grid therefore always shows what was last read back, not local edits.
 * Button clicks are routed through OnControlClicked, and OnDialogVisible offers to start the
 * service and create the task when either is missing.
 */
using System;
using System.Windows.Forms;
using System.ServiceProcess;
using Microsoft.Win32;
using TELTATRO.AppKit;
using TELTATRO.CatapultBatchTargetEditorKit.Extensions;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CoreKit;
using TELTATRO.TaskSchedulerKit;
using TELTATRO.XmlKit;

namespace TELTATRO.CatapultBatchTargetEditorKit
{
	public class ScheduleDialogPage : Dialog
	{
		/// <summary>
		/// Set only by UpdateStatus; when true, the create/delete button deletes the task and
		/// OnDialogVisible does not offer to create one.
		/// </summary>
		private bool mTaskFound;

		/// <summary>
		/// The "Schedule" service found by UpdateStatus, or null if none has been found;
		/// StartTaskScheduler and StartSchedulerService both act on it.
		/// </summary>
		private ServiceController mSchedulerService;
		/// <summary>
		/// The service status as read during the last UpdateStatus; until then it holds the enum's
		/// default, which is not Running.
		/// </summary>
		private ServiceControllerStatus mServiceStatus;

		private System.ComponentModel.IContainer components;
		private GroupBox mTriggerGroup;
		private Button mDeleteTrigger;
		private Button mEditTrigger;
		private Button mNewTrigger;
		private DataGridView mTriggers;
		private GroupBox mStatus;
		private Label mSchedulerLabel;
		private TextBox mTaskAction;
		private Label mTaskActionLabel;
		private Label mTaskNameLabel;
		private Label mSchedulerStatus;
		private Button mStartService;
		private Button mCreateOrDeleteTask;
		private TextBox mTaskName;

		public CatapultProject Project
		{
			// Null whenever no batch target editor is found.
			get { return (Editor != null) ? Editor.Project : null; }
		}

		public CatapultBatchTargetEditor Editor
		{
			// The "as" cast yields null if the editor found is not a CatapultBatchTargetEditor.
			get { return CommandRouter.FindEditor(this) as CatapultBatchTargetEditor; }
		}

		public ScheduleDialogPage()
		{
			InitializeComponent();

			mTriggers.AllowUserToDeleteRows = false;
			mTriggers.AllowUserToResizeColumns = false;
			mTriggers.AllowUserToAddRows = false;
			mTriggers.AllowUserToResizeRows = false;
			mTriggers.BackgroundColor = System.Drawing.Color.White;
			mTriggers.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			mTriggers.CellDoubleClick += new DataGridViewCellEventHandler(mTriggers_CellDoubleClick);
			// Designer columns are replaced; UpdateTriggers writes cells by the names "Trigger",
			// "Details" and "Status", so these names must stay in step with it.
			mTriggers.Columns.Clear();
			DataGridViewTextBoxColumn triggerColumn = DataGridViewHelper.CreateStandardTextBoxColumn("Trigger", LocalizedStrings.Get(1, "Trigger"), true, 85);
			// The type and status columns cannot shrink below their starting width, while the
			// details column may shrink to a scaled 80.
			triggerColumn.MinimumWidth = triggerColumn.Width;
			mTriggers.Columns.Add(triggerColumn);
			DataGridViewTextBoxColumn detailsColumn = DataGridViewHelper.CreateStandardTextBoxColumn("Details", LocalizedStrings.Get(2, "Details"), true, 300);
			detailsColumn.MinimumWidth = DpiScaleHelper.GetScaledIntX(80);
			mTriggers.Columns.Add(detailsColumn);
			DataGridViewTextBoxColumn stateColumn = DataGridViewHelper.CreateStandardTextBoxColumn("Status", LocalizedStrings.Get(3, "Status"), true, 80);
			stateColumn.MinimumWidth = stateColumn.Width;
			mTriggers.Columns.Add(stateColumn);
			// The filler column takes the grid's remaining width after the three data columns.
			mTriggers.Columns.Add(DataGridViewHelper.CreateFillerColumn());
		}

		/*
		 * InitLocalizedStrings
		 * 
		 */
		public override void InitLocalizedStrings()
		{
			base.InitLocalizedStrings();
			// The first text for mTaskName comes from string 35, while UpdateStatus uses string 10
			// for its "(Not found)" reset.
			mTaskName.Text = LocalizedStrings.Get(35, "(Not Found)");
			mCreateOrDeleteTask.Text = LocalizedStrings.Get(14, "Create Task");
			mTaskActionLabel.Text = LocalizedStrings.Get(34, "Task Action:");
			mTaskNameLabel.Text = LocalizedStrings.Get(36, "Task Name:");
			mSchedulerLabel.Text = LocalizedStrings.Get(38, "Task Scheduler:");
			mTriggerGroup.Text = LocalizedStrings.Get(27, "Triggers");
			mDeleteTrigger.Text = LocalizedStrings.Get(28, "Delete...");
			mEditTrigger.Text = LocalizedStrings.Get(29, "Edit...");
			mNewTrigger.Text = LocalizedStrings.Get(30, "New...");
			mStatus.Text = LocalizedStrings.Get(3, "Status");
			mStartService.Text = LocalizedStrings.Get(32, "Start");
			mSchedulerStatus.Text = LocalizedStrings.Get(37, "Stopped");
			Text = LocalizedStrings.Get(39, "Schedule");
		}

		/*
		 * NewTrigger
		 * 
		 */
		protected void NewTrigger()
		{
			try
			{
				// create new trigger and add to task
				EditTrigger(-1);
			}
			catch( Exception e )
			{
				UA.Format(e.Message);
				UA.ReportException();
			}
		}

		/*
		 * EditTrigger
		 * 
		 */
		protected void EditTrigger(int index)
		{
			// Runs TriggerDialog for a new trigger (index below 0) or for an existing one, then
			// writes the result to the stored task and refreshes. The trigger to edit comes from
			// the selected row's Tag, a clone made in UpdateTriggers. Rows whose Tag is not a
			// StartableTrigger end the method before the dialog opens.
			using( TriggerDialog triggerDialog = new TriggerDialog() )
			{
				if( index >= 0 )
				{
					triggerDialog.Text = LocalizedStrings.Get(4, "Edit Trigger");
					triggerDialog.HelpSystemCSHID = "Edit_Trigger_Dialog";

					StartableTrigger oldTrigger = mTriggers.SelectedRows[0].Tag as StartableTrigger;
					if( oldTrigger == null )
						return;

					triggerDialog.EditTrigger = oldTrigger;
				}
				if( triggerDialog.Run(this) == DialogResult.OK )
				{
					using( ScheduledTasks tasks = new ScheduledTasks() )
					{
						// The task is reopened by the name UpdateStatus put in mTaskName.
						Task task = tasks.OpenTask(mTaskName.Text);
						if( index >= 0 )
						{
							try
							{
								task.Triggers[index] = triggerDialog.Trigger;
							}
							catch( ArgumentException )
							{
								// The ArgumentException is reported, but the task is still saved
								// and the view refreshed below.
								UA.ReportException(LocalizedStrings.Get(11, "Check to make sure duration and iteration values are not equal."));
							}
						}
						else
						{
							task.Triggers.Add(triggerDialog.Trigger);
						}
						task.Save();
						task.Close();
					}

					// UpdateStatus rebuilds the rows from the saved task, so a new trigger is the
					// last row; with three rows after an add, newIndex is 2.
					UpdateStatus();
					mTriggers.ClearSelection();

					int newIndex = (index == -1) ? mTriggers.Rows.Count - 1 : index;
					mTriggers.Rows[newIndex].Selected = true;
					mTriggers.CurrentCell = mTriggers.Rows[newIndex].Cells[0];
				}
			}
		}

		/*
		 * DeleteTrigger
		 * 
		 */
		protected void DeleteTrigger(int index)
		{
			// The grid row index is used directly as the position in task.Triggers.
			if( UA.ConfirmYesNo(LocalizedStrings.Get(5, "Are you sure you want to delete this trigger?"), LocalizedStrings.Get(6, "Delete Trigger")) )
			{
				using( ScheduledTasks tasks = new ScheduledTasks() )
				{
					Task task = tasks.OpenTask(mTaskName.Text);
					task.Triggers.RemoveAt(index);
					task.Save();
					task.Close();
				}

				UpdateStatus();
			}
		}

		/*
		 * StartTaskScheduler
		 * 
		 */
		protected void StartTaskScheduler()
		{
			// Does nothing if no scheduler service was found or it is already running.
			if( mSchedulerService != null && mSchedulerService.Status != ServiceControllerStatus.Running )
			{
				using( ThreadProgressDialog dlg = new ThreadProgressDialog() )
				{
					dlg.Text = LocalizedStrings.Get(7, "Starting Task Scheduler Service...");
					dlg.AssureLocalizedStrings();
					dlg.AbortBackgroundThreadOnCancel = true;
					// The start runs as the dialog's background job; the handler is detached after
					// Run so later calls do not stack handlers.
					dlg.BackgroundJob += new EventHandler(StartSchedulerService);
					DialogResult result = dlg.Run(this);
					dlg.BackgroundJob -= new EventHandler(StartSchedulerService);

					// The view is refreshed unless the progress dialog was cancelled.
					if( result != DialogResult.Cancel )
					{
						UpdateStatus();
					}
				}
			}
		}

		/*
		 * CreateTask
		 * 
		 */
		protected void CreateTask()
		{
			CatapultBatchTargetFile batchTargetFile = Editor.BatchTargetFile;
			// The task is created before the checkout below, so a refused checkout leaves the task
			// in place.
			batchTargetFile.CreateTask();
			try
			{
				// The counter is paired with the decrement in the finally block, which also runs
				// on the early return below; that return skips UpdateStatus.
				Editor.DisableIdleEvents++;

				if( Editor != null &&
					Editor.TryCheckOut(batchTargetFile.SourceUrl.ToUrlList(),
					CheckOutAction.FailIfNotAlreadyCheckedOut) == DialogAllResult.No )
				{
					return;
				}

				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				XmlDocumentWrapper.Load(doc, batchTargetFile.SourceUrl);

				// The file's ID is written as the root's "Guid" attribute, and the source file is
				// saved straight away.
				XmlNodeWrapper.SetAttributeString(doc.DocumentElement, "Guid", batchTargetFile.ID, true, null);

				XmlDocumentWrapper.Save(doc, batchTargetFile.SourceUrl);

				Editor.AskReloadTime = DateTime.Now;
			}
			finally
			{
				Editor.DisableIdleEvents--;
			}

			UpdateStatus();
		}

		/*
		 * DeleteTask
		 * 
		 */
		protected void DeleteTask()
		{
			CatapultBatchTargetFile batchTargetFile = Editor.BatchTargetFile;
			// Cancelling the confirmation or a refused checkout leaves the task and the view
			// untouched.
			if( UA.ConfirmYesNo(LocalizedStrings.Get(8, "Are you sure you want to delete the scheduled task?"), LocalizedStrings.Get(9, "Delete Task")) )
			{
				if( Editor != null &&
					Editor.TryCheckOut(batchTargetFile.SourceUrl.ToUrlList(),
					CheckOutAction.FailIfNotAlreadyCheckedOut) == DialogAllResult.No )
				{
					return;
				}

				Editor.BatchTargetFile.DeleteTask();

				UpdateStatus();
			}
		}

		/*
		 * UpdateStatus
		 * 
		 */
		private void UpdateStatus()
		{
			// Resets to the not-found state first, so the defaults stay when the service is
			// missing, stopped, or has no task.
			mTaskFound = false;
			mTaskName.Text = LocalizedStrings.Get(10, "(Not found)");
			mTaskAction.Text = string.Empty;

			CatapultBatchTargetFile batchTargetFile = Editor.BatchTargetFile;
			mTriggers.Rows.Clear();

			ServiceController[] services = ServiceController.GetServices();
			foreach( ServiceController service in services )
			{
				// The loop keeps going after a match, so the last service named "Schedule" wins.
				if( service.ServiceName == "Schedule" )
				{
					mSchedulerService = service;
					mServiceStatus = service.Status;
					if( mServiceStatus == ServiceControllerStatus.Running )
					{
						string taskName = batchTargetFile.GetTaskName();
						if( taskName != null )
						{
							using( ScheduledTasks tasks = new ScheduledTasks() )
							{
								Task task = tasks.OpenTask(taskName);
								if( task != null )
								{
									batchTargetFile.UpdateTask(task);

									// Shown as the application and its parameters joined by one
									// space.
									mTaskAction.Text = task.ApplicationName + " " + task.Parameters;
									mTaskName.Text = taskName;
									mTaskFound = true;
									UpdateTriggers(task);
									task.Close();
								}
							}
						}
					}
				}
			}

			mTriggerGroup.Enabled = mSchedulerService != null && mServiceStatus == ServiceControllerStatus.Running;
			// A found service shows its enum name, e.g. "Stopped".
			mSchedulerStatus.Text = (mSchedulerService != null) ? mServiceStatus.ToString() : LocalizedStrings.Get(10, "(Not found)");
			mTaskName.Text = (mSchedulerService != null && mServiceStatus == ServiceControllerStatus.Running) ? mTaskName.Text : LocalizedStrings.Get(12, "(Task Scheduler not running)");
			mStartService.Enabled = mSchedulerService != null && mServiceStatus != ServiceControllerStatus.Running;
			mCreateOrDeleteTask.Enabled = mSchedulerService != null && mServiceStatus == ServiceControllerStatus.Running;
			mCreateOrDeleteTask.Text = (mTaskFound) ? LocalizedStrings.Get(9, "Delete Task") : LocalizedStrings.Get(14, "Create Task");
			// This overrides the earlier assignment, so the trigger group is enabled only when a
			// task was found, which in turn needs a running service.
			mTriggerGroup.Enabled = mTaskFound;
		}

		/*
		 * UpdateTriggers
		 * 
		 */
		private void UpdateTriggers(Task task)
		{
			// Each trigger type gets a display name, and both monthly kinds show as "Monthly". A
			// trigger of any other type gets no row, and the row's Tag keeps a clone of the
			// trigger, not the task's own object.
			foreach( Trigger trigger in task.Triggers )
			{
				string type = null;
				if( trigger is RunOnceTrigger )
					type = LocalizedStrings.Get(15, "One time");
				else if( trigger is DailyTrigger )
					type = LocalizedStrings.Get(16, "Daily");
				else if( trigger is WeeklyTrigger )
					type = LocalizedStrings.Get(17, "Weekly");
				else if( trigger is MonthlyTrigger || trigger is MonthlyDOWTrigger )
					type = LocalizedStrings.Get(18, "Monthly");
				else if( trigger is OnLogonTrigger )
					type = LocalizedStrings.Get(19, "At log on");
				else if( trigger is OnSystemStartTrigger )
					type = LocalizedStrings.Get(20, "At startup");
				else if( trigger is OnIdleTrigger )
					type = LocalizedStrings.Get(21, "On idle");

				if( type != null )
				{
					int index = mTriggers.Rows.Add();
					DataGridViewRow row = mTriggers.Rows[index];
					row.Cells["Trigger"].Value = type;
					row.Cells["Details"].Value = trigger.ToString();
					row.Cells["Status"].Value = trigger.Disabled ? SharedStrings.Disabled : SharedStrings.Enabled;
					row.Tag = trigger.Clone();
				}
			}
		}

		/*
		 * OnAcceptInput
		 * 
		 */
		protected override void OnAcceptInput(EventArgs e)
		{
			base.OnAcceptInput(e);
		}

		/*
		 * OnControlClicked
		 * 
		 */
		protected override bool OnControlClicked(Control c)
		{
			// In preview mode no scheduler action is taken.
			if( PreviewMode )
				return base.OnControlClicked(c);

			if( c == mStartService )
				StartTaskScheduler();

			if( c == mCreateOrDeleteTask )
			{
				if( !mTaskFound )
				{
					CreateTask();
				}
				else
				{
					DeleteTask();
				}
			}

			if( c == mNewTrigger )
				NewTrigger();

			if( c == mEditTrigger )
				EditTrigger(mTriggers.SelectedRows[0].Index);

			if( c == mDeleteTrigger )
				DeleteTrigger(mTriggers.SelectedRows[0].Index);

			return base.OnControlClicked(c);
		}

		/*
		 * OnDialogInit
		 * 
		 */
		protected override void OnDialogInit(EventArgs e)
		{
			// In trial mode any existing task is removed before the status is read.
			if (GlobalVariables.InTrial)
			{
				UA.ReportWarning(LocalizedStrings.Get(49, "Scheduled tasks for batch targets do not work in trial mode."));
				Editor.BatchTargetFile.DeleteTask();
			}

			// In preview mode the status is never read, so the page keeps its starting texts.
			if (!PreviewMode)
				UpdateStatus();

			base.OnDialogInit(e);
		}

		/*
		 * OnDialogVisible
		 * 
		 */
		protected override void OnDialogVisible(EventArgs e)
		{
			base.OnDialogVisible(e);
			if (GlobalVariables.InTrial)
				return;

			// A declined prompt ends the method, so the task prompt below is offered only when the
			// service is running or a start was tried.
			if ( mServiceStatus != ServiceControllerStatus.Running )
			{
				if ( UA.ConfirmYesNo(
								LocalizedStrings.Get(24, "To run a batch build on a schedule you must have the Windows Task Scheduler service running.  Would you like to enable it now?"),
								Text) )
				{
					StartTaskScheduler();
				}
				else
				{
					return;
				}
			}

			if ( !mTaskFound )
			{
				if ( UA.ConfirmYesNo(
								LocalizedStrings.Get(25, "To run a batch build on a schedule you must create a scheduled task.  Would you like to do this now?"),
								Text) )
				{
					// An unsaved file must be saved first; if that save fails, no task is created.
					if ( Editor.BatchTargetFile.SourceUrl.DoesFileExist() || Editor.RunSaveCommand() )
					{
						CreateTask();
					}
				}
				else
				{
					return;
				}
			}
		}

		/*
		 * OnUpdateUI
		 * 
		 */
		protected override void OnUpdateUI(Control c)
		{
			// Edit needs a selected row whose Tag is a StartableTrigger, while Delete needs only a
			// selection; the other buttons are disabled in trial mode.
			mEditTrigger.Enabled = !GlobalVariables.InTrial &&
								   mTriggers.SelectedRows.Count > 0 &&
								   mTriggers.SelectedRows[0].Tag is StartableTrigger;
			mDeleteTrigger.Enabled = mTriggers.SelectedRows.Count > 0;
			mCreateOrDeleteTask.Enabled = !GlobalVariables.InTrial;
			mStartService.Enabled = !GlobalVariables.InTrial;
			mNewTrigger.Enabled = !GlobalVariables.InTrial;

			base.OnUpdateUI(c);
		}

		/*
		 * OnValidateInput
		 * 
		 */
		protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e)
		{
			base.OnValidateInput(e);
		}

		/*
		 * OnValueChanged
		 * 
		 */
		protected override void OnValueChanged(Control c)
		{
			base.OnValueChanged(c);
		}

		/*
		 * mTriggers_CellDoubleClick
		 * 
		 */
		protected void mTriggers_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			// A header double-click gives RowIndex -1, which EditTrigger would treat as adding a
			// new trigger.
			if( e.RowIndex < 0 )
				return;

			EditTrigger(e.RowIndex);
		}

		/*
		 * StartSchedulerService
		 * 
		 */
		protected void StartSchedulerService(object sender, EventArgs e)
		{
			try
			{
				using (var localMachine = new TELTATRO.CoreKit.Registry(Microsoft.Win32.Registry.LocalMachine))
				{
					using (var scheduleSvc = new TELTATRO.CoreKit.Registry(localMachine, @"System\CurrentControlSet\Services\Schedule"))
					{
						// The service's registry Start value is set to DWORD 2 before the start is
						// requested.
						scheduleSvc.Set("Start", 2, RegistryValueKind.DWord);
					}
				}

				mSchedulerService.Start();
				// If the service is not running within one minute, WaitForStatus throws a timeout,
				// which the catch below reports.
				mSchedulerService.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(1));

			}
			catch( Exception ex )
			{
				string message = ex.Message;
				// The inner message, when there is one, goes on a new line after the outer one.
				if( ex.InnerException != null )
					message += "\n" + ex.InnerException.Message;
				UA.ReportException(message, LocalizedStrings.Get(26, "Unable to start Task Scheduler Service"));
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Only the designer component container is disposed here; the controls belong to the
			// form.
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the designer layout of two group boxes: the status box on top, the triggers box
		/// below. The grid's columns are replaced in the constructor, and the texts set here are
		/// replaced by InitLocalizedStrings.
		/// </summary>
		private void InitializeComponent()
		{
			DataGridViewCellStyle headerStyle = new DataGridViewCellStyle();
			DataGridViewCellStyle cellStyle = new DataGridViewCellStyle();
			mTriggerGroup = new GroupBox();
			mDeleteTrigger = new Button();
			mEditTrigger = new Button();
			mNewTrigger = new Button();
			mTriggers = new DataGridViewEx();
			mStatus = new GroupBox();
			mTaskName = new TextBox();
			mStartService = new Button();
			mCreateOrDeleteTask = new Button();
			mTaskAction = new TextBox();
			mTaskActionLabel = new Label();
			mTaskNameLabel = new Label();
			mSchedulerStatus = new Label();
			mSchedulerLabel = new Label();
			mTriggerGroup.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)mTriggers).BeginInit();
			mStatus.SuspendLayout();
			SuspendLayout();
			// 
			// mTriggerGroup
			// 
			mTriggerGroup.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			mTriggerGroup.Controls.Add(mDeleteTrigger);
			mTriggerGroup.Controls.Add(mEditTrigger);
			mTriggerGroup.Controls.Add(mNewTrigger);
			mTriggerGroup.Controls.Add(mTriggers);
			mTriggerGroup.Location = new System.Drawing.Point(12, 136);
			mTriggerGroup.Name = "mTriggerGroup";
			mTriggerGroup.Size = new System.Drawing.Size(501, 276);
			mTriggerGroup.TabIndex = 1;
			mTriggerGroup.TabStop = false;
			mTriggerGroup.Text = "Triggers";
			// 
			// mDeleteTrigger
			// 
			mDeleteTrigger.Location = new System.Drawing.Point(168, 241);
			mDeleteTrigger.Name = "mDeleteTrigger";
			mDeleteTrigger.Size = new System.Drawing.Size(75, 23);
			mDeleteTrigger.TabIndex = 3;
			mDeleteTrigger.Text = "Delete...";
			mDeleteTrigger.UseVisualStyleBackColor = true;
			// 
			// mEditTrigger
			// 
			mEditTrigger.Location = new System.Drawing.Point(87, 241);
			mEditTrigger.Name = "mEditTrigger";
			mEditTrigger.Size = new System.Drawing.Size(75, 23);
			mEditTrigger.TabIndex = 2;
			mEditTrigger.Text = "Edit...";
			mEditTrigger.UseVisualStyleBackColor = true;
			// 
			// mNewTrigger
			// 
			mNewTrigger.Location = new System.Drawing.Point(6, 241);
			mNewTrigger.Name = "mNewTrigger";
			mNewTrigger.Size = new System.Drawing.Size(75, 23);
			mNewTrigger.TabIndex = 1;
			mNewTrigger.Text = "New...";
			mNewTrigger.UseVisualStyleBackColor = true;
			// 
			// mTriggers
			// 
			mTriggers.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			headerStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
			headerStyle.BackColor = System.Drawing.SystemColors.Control;
			headerStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
			headerStyle.ForeColor = System.Drawing.SystemColors.WindowText;
			headerStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			headerStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			headerStyle.WrapMode = DataGridViewTriState.True;
			mTriggers.ColumnHeadersDefaultCellStyle = headerStyle;
			mTriggers.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			cellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
			cellStyle.BackColor = System.Drawing.SystemColors.Window;
			cellStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
			cellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
			cellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			cellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			cellStyle.WrapMode = DataGridViewTriState.False;
			mTriggers.DefaultCellStyle = cellStyle;
			mTriggers.Location = new System.Drawing.Point(6, 22);
			mTriggers.MultiSelect = false;
			mTriggers.Name = "mTriggers";
			mTriggers.Size = new System.Drawing.Size(489, 213);
			mTriggers.TabIndex = 0;
			// 
			// mStatus
			// 
			mStatus.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			mStatus.Controls.Add(mTaskName);
			mStatus.Controls.Add(mStartService);
			mStatus.Controls.Add(mCreateOrDeleteTask);
			mStatus.Controls.Add(mTaskAction);
			mStatus.Controls.Add(mTaskActionLabel);
			mStatus.Controls.Add(mTaskNameLabel);
			mStatus.Controls.Add(mSchedulerStatus);
			mStatus.Controls.Add(mSchedulerLabel);
			mStatus.Location = new System.Drawing.Point(12, 13);
			mStatus.Name = "mStatus";
			mStatus.Size = new System.Drawing.Size(501, 117);
			mStatus.TabIndex = 0;
			mStatus.TabStop = false;
			mStatus.Text = "Status";
			// 
			// mTaskName
			// 
			mTaskName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			mTaskName.Location = new System.Drawing.Point(148, 51);
			mTaskName.Name = "mTaskName";
			mTaskName.ReadOnly = true;
			mTaskName.Size = new System.Drawing.Size(203, 20);
			mTaskName.TabIndex = 3;
			mTaskName.Text = "(Not Found)";
			// 
			// mStartService
			// 
			mStartService.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			mStartService.Location = new System.Drawing.Point(381, 20);
			mStartService.Name = "mStartService";
			mStartService.Size = new System.Drawing.Size(109, 23);
			mStartService.TabIndex = 6;
			mStartService.Text = "Start";
			mStartService.UseVisualStyleBackColor = true;
			// 
			// mCreateOrDeleteTask
			// 
			mCreateOrDeleteTask.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			mCreateOrDeleteTask.Location = new System.Drawing.Point(381, 49);
			mCreateOrDeleteTask.Name = "mCreateOrDeleteTask";
			mCreateOrDeleteTask.Size = new System.Drawing.Size(109, 23);
			mCreateOrDeleteTask.TabIndex = 7;
			mCreateOrDeleteTask.Text = "Create Task";
			mCreateOrDeleteTask.UseVisualStyleBackColor = true;
			// 
			// mTaskAction
			// 
			mTaskAction.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			mTaskAction.Location = new System.Drawing.Point(148, 80);
			mTaskAction.Name = "mTaskAction";
			mTaskAction.ReadOnly = true;
			mTaskAction.Size = new System.Drawing.Size(203, 20);
			mTaskAction.TabIndex = 5;
			// 
			// mTaskActionLabel
			// 
			mTaskActionLabel.AutoSize = true;
			mTaskActionLabel.Location = new System.Drawing.Point(12, 83);
			mTaskActionLabel.Name = "mTaskActionLabel";
			mTaskActionLabel.Size = new System.Drawing.Size(67, 13);
			mTaskActionLabel.TabIndex = 4;
			mTaskActionLabel.Text = "Task Action:";
			// 
			// mTaskNameLabel
			// 
			mTaskNameLabel.AutoSize = true;
			mTaskNameLabel.Location = new System.Drawing.Point(12, 54);
			mTaskNameLabel.Name = "mTaskNameLabel";
			mTaskNameLabel.Size = new System.Drawing.Size(65, 13);
			mTaskNameLabel.TabIndex = 2;
			mTaskNameLabel.Text = "Task Name:";
			// 
			// mSchedulerStatus
			// 
			mSchedulerStatus.AutoSize = true;
			mSchedulerStatus.Location = new System.Drawing.Point(145, 25);
			mSchedulerStatus.Name = "mSchedulerStatus";
			mSchedulerStatus.Size = new System.Drawing.Size(47, 13);
			mSchedulerStatus.TabIndex = 1;
			mSchedulerStatus.Text = "Stopped";
			// 
			// mSchedulerLabel
			// 
			mSchedulerLabel.AutoSize = true;
			mSchedulerLabel.Location = new System.Drawing.Point(12, 25);
			mSchedulerLabel.Name = "mSchedulerLabel";
			mSchedulerLabel.Size = new System.Drawing.Size(85, 13);
			mSchedulerLabel.TabIndex = 0;
			mSchedulerLabel.Text = "Task Scheduler:";
			// 
			// ScheduleDialogPage
			// 
			ClientSize = new System.Drawing.Size(525, 428);
			Controls.Add(mStatus);
			Controls.Add(mTriggerGroup);
			MinimizeBox = false;
			MinimumSize = new System.Drawing.Size(541, 466);
			Name = "ScheduleDialogPage";
			SizeGripStyle = SizeGripStyle.Show;
			Text = "Schedule";
			mTriggerGroup.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)mTriggers).EndInit();
			mStatus.ResumeLayout(false);
			mStatus.PerformLayout();
			ResumeLayout(false);
		}
	}
}
