/*
 * Links a batch target file to a Windows scheduled task. The task name comes from the product
 * name, the file version and the file ID, and CreateTask generates a GUID ID when the file has
 * none. The task's command line names the project, the batch file relative to the project's target
 * folder, and the job ID. CreateTask, DeleteTask and RenameTask return at once when the task
 * scheduler is not running.
 */
using TELTATRO.CatapultProjectKit;
using TELTATRO.CoreKit;
using TELTATRO.TaskSchedulerKit;

namespace TELTATRO.CatapultBatchTargetEditorKit.Extensions
{
    public static class CatapultBatchTargetFileExtensions
    {
        public static string GetTaskPrefix(this CatapultBatchTargetFile file)
        {
            // Example: product "App" and version 3 give "App Batch Build V3".
            return string.Format("{0} Batch Build V{1}", System.Windows.Forms.Application.ProductName, file.Version.ToString());
        }
        public static string GetTaskName(this CatapultBatchTargetFile file)
        {
            // Gives null while the file has no ID, and CreateTask assigns one before calling this.
            if (file.ID == null) return null;
            return string.Format("{0} ({1}).job", file.GetTaskPrefix(), file.ID);
        }

        public static string GetParameters(this CatapultBatchTargetFile file)
        {
            return file.CreateParameters(file.Project.SourceUrl, file.SourceUrl);
        }

        public static string CreateParameters(this CatapultBatchTargetFile file, IUrl project, IUrl batchFile)
        {
            // Example: -project "C:\p\proj" -batch "batch" -minimize true -log true -job followed
            // by the ID, where the batch path is relative to the project's target folder.
            return "-project \"" + project.ToFileSystemPath() + "\" -batch \"" + batchFile.ToRelativeFileName(file.Project.TargetFolder) +
                "\" -minimize true -log true -job " + file.ID;
        }

        public static void CreateTask(this CatapultBatchTargetFile file)
        {
            if (!TaskSchedulerHelper.TaskSchedulerRunning())
            {
                return;
            }

            using (ScheduledTasks tasks = new ScheduledTasks())
            {
                StringList items = new StringList(tasks.GetTaskNames());
                Task task;
                if (file.ID == null)
                {
                    // The new ID is stored only on the file object, and GetTaskName depends on it
                    // from here on.
                    file.ID = System.Guid.NewGuid().ToString("D");
                }
                // An existing task with the same name is left as it is, so repeated calls don't
                // create duplicates.
                if (items.Contains(file.GetTaskName()))
                {
                    return; // do nothing
                }

                task = tasks.CreateTask(file.GetTaskName());

                file.UpdateTask(task);
                task.Close();
            }
        }

        public static void UpdateTask(this CatapultBatchTargetFile file, Task t)
        {
            // Runs the build executable in the application's startup folder, under the current
            // Windows user with a null password, and only while that user is logged on. Save
            // persists the settings.
            t.ApplicationName = System.Windows.Forms.Application.StartupPath + "\\madbuild.exe";
            t.Comment = LocalizedStrings.Get(121, "Scheduled build of TorbeTra Flare project.");
            t.Parameters = file.GetParameters();
            t.Priority = System.Diagnostics.ProcessPriorityClass.Normal;
            t.Flags |= TaskFlags.RunOnlyIfLoggedOn;
            System.Security.Principal.WindowsIdentity id = System.Security.Principal.WindowsIdentity.GetCurrent();
            t.SetAccountInformation(id.Name, null);
            t.Save();
        }

        public static void DeleteTask(this CatapultBatchTargetFile file)
        {
            if (!TaskSchedulerHelper.TaskSchedulerRunning())
            {
                return;
            }

            using (ScheduledTasks tasks = new ScheduledTasks())
            {
                tasks.DeleteTask(file.GetTaskName());
            }
        }

        public static void RenameTask(this CatapultBatchTargetFile file, IUrl newName)
        {
            if (!TaskSchedulerHelper.TaskSchedulerRunning())
            {
                return;
            }

            using (ScheduledTasks tasks = new ScheduledTasks())
            {
                // Only the parameters change to the new batch path. The task name stays the same
                // because the ID does, and a missing task is ignored.
                Task task = tasks.OpenTask(file.GetTaskName());
                if (task != null)
                {
                    task.Parameters = file.CreateParameters(file.Project.SourceUrl, newName);
                    task.Save();
                    task.Close();
                }
            }
        }
    }
}
