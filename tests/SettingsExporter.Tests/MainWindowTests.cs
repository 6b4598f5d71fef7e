/*
 * xUnit tests that drive frmMain through its named controls and menu, checking the layout, the
 * save path, the error messages, the Options and About dialogs, and what Exit stores. Find looks
 * controls up by name. Answer runs each click while a timer answers the message boxes and the save
 * dialog, and returns the texts that were shown. SetOptions writes the three options into
 * GlobalVars and calls Functions.UpdateRegSettings before a window is built. Without moves a
 * key-list file away for one check. GlobalVars and the registry are shared static state, so each
 * test sets what it needs first.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SettingsExporter;
using Xunit;
using static TestSupport;

public class MainWindowTests
{
	/// <summary>
	/// A group's list file is this prefix plus the group name and ".ini", for example
	/// keys_Manila.ini or keys_Other.ini.
	/// </summary>
	static readonly string Lists = GlobalVars.appFolder + "/keys_";

	[Fact]
	public void Start_LaysOutTheWindowAndTicksEachGroupWhoseListLiesBesideTheExe()
	{
		// While keys_Manila.ini is moved away, the Manila box must be disabled and unticked, and
		// System, whose list stays in place, must be enabled and ticked.
		Without(Lists + "Manila.ini", () =>
		{
			using (var main = new frmMain())
			{
				Assert.Equal(new Size(240, 294), main.ClientSize);
				// The later tests rely on this menu shape: Options is MenuItems[0].MenuItems[0],
				// About is [0][1] and Exit is [1].
				Assert.Equal(new[] { "Menu", "Exit" }, main.Menu.MenuItems.Cast<MenuItem>().Select(item => item.Text));
				Assert.Equal(new Point(72, 251), Find<Button>(main, "SaveFileButton").Location);
				Assert.Equal(GlobalVars.FileName, Find<TextBox>(main, "PathTxtBox").Text);
				var system = Find<CheckBox>(main, "checkSystem");
				var manila = Find<CheckBox>(main, "checkManila");
				Assert.True(system.Enabled && system.Checked);
				Assert.False(manila.Enabled || manila.Checked);
			}
		});
	}

	[Fact]
	public void Browse_PutsTheChosenFileInThePathBoxAndSaveWritesThere()
	{
		string folder = NewFolder(out string unixFolder);
		SetOptions(1, 1, 1);
		using (var main = new frmMain())
		{
			main.Show();
			// The dialog is given the machine's own form of the path, and the path box is expected
			// to show the backslash form that NewFolder returns.
			Answer(() => Find<Button>(main, "ChangeSavedFileButton").PerformClick(), browseTo: unixFolder + "/picked.reg");
			Assert.Equal(folder + @"\picked.reg", Find<TextBox>(main, "PathTxtBox").Text);
			Assert.Equal(new[] { "Job ended!" }, Answer(() => Find<Button>(main, "SaveFileButton").PerformClick()));
			Assert.True(File.Exists(unixFolder + "/picked.reg"));
		}
	}

	[Fact]
	public void Save_RefusesNothingTickedABadPathAndADeclinedMissingExtension()
	{
		string folder = NewFolder(out string unixFolder);
		using (var main = new frmMain())
		{
			main.Show();
			var path = Find<TextBox>(main, "PathTxtBox");
			var save = Find<Button>(main, "SaveFileButton");
			// The colon makes the name invalid. Only the start of the message is checked, so any
			// text after it may change.
			path.Text = folder + @"\bad:name.reg";
			Assert.StartsWith("Bad file name or path!", Answer(save.PerformClick).Single());
			path.Text = folder + @"\noextension";
			// Answering No to the question about the missing extension must stop the save, and the
			// final check confirms that none of the three attempts wrote a file.
			Assert.StartsWith("Are you sure", Answer(save.PerformClick, DialogResult.No).Single());
			foreach (string box in new[] { "checkSystem", "checkManila", "checkOther" })
				Find<CheckBox>(main, box).Checked = false;
			Assert.Equal(new[] { "No options checked - file not saved" }, Answer(save.PerformClick));
			Assert.Empty(Directory.GetFiles(unixFolder));
		}
	}

	[Fact]
	public void Save_FailedJobSaysSoInBothModesAndDeletesTheOneFile()
	{
		string folder = NewFolder(out string unixFolder);
		SetOptions(1, 1, 1);
		using (var main = new frmMain())
		{
			main.Show();
			Find<TextBox>(main, "PathTxtBox").Text = folder + @"\failed.reg";
			// With keys_Other.ini missing, the all-in-one job must end with the failure message,
			// checked with Last because other messages may come first, and the single output file
			// must be removed.
			Without(Lists + "Other.ini", () =>
				Assert.Equal("Job failed, sorry", Answer(Find<Button>(main, "SaveFileButton").PerformClick).Last()));
			Assert.False(File.Exists(unixFolder + "/failed.reg"));

			// In separate files, a first file that cannot be written fails the job, and the others are still written.
			SetOptions(0, 1, 1);
			// A folder that has the name of the first separate output file makes that file
			// impossible to write.
			Directory.CreateDirectory(unixFolder + "/failed_System.reg");
			Assert.Equal("Job failed, sorry", Answer(Find<Button>(main, "SaveFileButton").PerformClick).Last());
			Assert.True(File.Exists(unixFolder + "/failed_Other.reg"));
		}
	}

	[Fact]
	public void Options_ShowsTheStoredOptionsAndStoresThemWhenItCloses()
	{
		SetOptions(1, 1, 1);
		using (var main = new frmMain())
		{
			MenuItem options = main.Menu.MenuItems[0].MenuItems[0];
			options.PerformClick();
			var dialog = Application.OpenForms.OfType<frmOptions>().Single();
			// After Back closes the dialog, radio2 must be stored as SaveAllInOne 0 and the
			// cleared box as BackupFileIfExists 0, while SaveOnExit keeps its 1.
			Find<RadioButton>(dialog, "radio2").Checked = true;
			Find<CheckBox>(dialog, "checkBackupFile").Checked = false;
			Find<Button>(dialog, "Back").PerformClick();
			Assert.Equal(0, GlobalVars.SettingsKey.GetValue("SaveAllInOne"));
			Assert.Equal(0, GlobalVars.SettingsKey.GetValue("BackupFileIfExists"));
			Assert.Equal(1, GlobalVars.SettingsKey.GetValue("SaveOnExit"));

			// Reopening the dialog proves that it reads the stored values back instead of keeping
			// defaults.
			options.PerformClick();
			dialog = Application.OpenForms.OfType<frmOptions>().Single();
			Assert.True(Find<RadioButton>(dialog, "radio2").Checked);
			Assert.False(Find<CheckBox>(dialog, "checkBackupFile").Checked);
			Assert.True(Find<CheckBox>(dialog, "checkSaveOnExit").Checked);
			dialog.Close();
		}
	}

	[Fact]
	public void About_ShowsTheProgramsNameAndVersionUntilOk()
	{
		using (var main = new frmMain())
		{
			main.Menu.MenuItems[0].MenuItems[1].PerformClick();
			var about = Application.OpenForms.OfType<frmAbout>().Single();
			Assert.Equal("SettingsExporter", Find<Label>(about, "labelName").Text);
			Assert.Equal("Version " + typeof(frmMain).Assembly.GetName().Version, Find<Label>(about, "labelVersion").Text);
			Find<Button>(about, "Back").PerformClick();
			Assert.Empty(Application.OpenForms.OfType<frmAbout>());
		}
	}

	[Fact]
	public void Exit_StoresTheFolderOfThePathBoxOnlyWhenSaveLastPathIsOn()
	{
		// The first pass, with SaveOnExit 1, stores \tmp\exit1\. The second pass, with 0, must
		// leave that value alone, so the folder of the first path, with its trailing backslash, is
		// what remains.
		foreach (int saveOnExit in new[] { 1, 0 })
		{
			SetOptions(1, 1, saveOnExit);
			// There is no using block here because Exit is expected to dispose the window itself.
			var main = new frmMain();
			main.Show();
			Find<TextBox>(main, "PathTxtBox").Text = @"\tmp\exit" + saveOnExit + @"\out.reg";
			main.Menu.MenuItems[1].PerformClick();
			Assert.True(main.IsDisposed);
		}
		Assert.Equal(@"\tmp\exit1\", GlobalVars.SettingsKey.GetValue("BackupPath"));
	}
}
