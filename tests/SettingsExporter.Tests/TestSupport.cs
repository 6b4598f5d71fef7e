using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SettingsExporter;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

static class TestSupport
{
	/// <summary>
	/// Runs a job on this thread and answers, from a timer in its modal loops, each message box
	/// with answer and the save dialog with browseTo. Returns the message boxes' texts.
	/// </summary>
	public static List<string> Answer(Action job, DialogResult answer = DialogResult.OK, string browseTo = null)
	{
		var said = new List<string>();
		var timer = new Timer { Interval = 100 };
		timer.Tick += (sender, e) =>
		{
			foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
			{
				if (form.GetType().Name == "MessageBoxForm")
				{
					said.Add((string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
					form.DialogResult = answer;
				}
				else if (form.Text == "Save As" && browseTo != null)
				{
					All(form).OfType<ComboBox>().First(box => box.Text == "").Text = browseTo;
					All(form).OfType<Button>().First(button => button.Text == "Save").PerformClick();
					browseTo = null;
				}
			}
		};
		timer.Start();
		try { job(); }
		finally { timer.Dispose(); }
		return said;
	}

	static IEnumerable<Control> All(Control parent)
	{
		foreach (Control child in parent.Controls)
			foreach (Control control in new[] { child }.Concat(All(child)))
				yield return control;
	}

	public static T Find<T>(Form form, string name) where T : Control
	{
		return (T)form.Controls.Find(name, true).Single();
	}

	/// <summary>A new empty folder, in the program's own backslash form and as this machine names it.</summary>
	public static string NewFolder(out string unixFolder)
	{
		unixFolder = Directory.CreateDirectory("/tmp/SettingsExporterTests/" + Guid.NewGuid().ToString("N")).FullName;
		return unixFolder.Replace('/', '\\');
	}

	public static void SetOptions(int allInOne, int backupFile, int saveOnExit)
	{
		GlobalVars.AllInOne = allInOne;
		GlobalVars.BackupFile = backupFile;
		GlobalVars.SaveOnExit = saveOnExit;
		Functions.UpdateRegSettings();
	}

	/// <summary>Moves a file away while the action runs.</summary>
	public static void Without(string file, Action action)
	{
		File.Move(file, file + ".away");
		try { action(); }
		finally { File.Move(file + ".away", file); }
	}
}
