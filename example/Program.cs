// The host's part: opens a project's batch target (.flbat) in the Batch Target Editor, inside the
// stand-in main window that runs the editor's toolbar commands.
// Usage: "TorbeTra Flare.exe" <project.flprj> <batch.flbat>
using System;
using System.IO;
using System.Windows.Forms;
using TELTATRO.CatapultBatchTargetEditorKit;
using TELTATRO.CatapultMdiEditorApi;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CoreKit;

static class Program
{
	[STAThread]
	static void Main(string[] args)
	{
		CatapultProject project = new CatapultProject(new Url(Path.GetFullPath(args[0])));
		CatapultMdiEditor mainEditor = new CatapultMdiEditor(project);
		CatapultBatchTargetEditor editor = new CatapultBatchTargetEditor(project) { ParentEditor = mainEditor, Dock = DockStyle.Fill };
		mainEditor.Controls.Add(editor);
		editor.Open(new Url(Path.GetFullPath(args[1])));
		mainEditor.Text = editor.TypeLabel + " - " + Path.GetFileName(args[1]);
		Application.Run(mainEditor);
	}
}
