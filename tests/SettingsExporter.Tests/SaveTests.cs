/*
 * xUnit tests of how registry values become .reg text: through frmMain's save button in one file
 * or one file per list, through Functions directly for a single list, and through dotTaskMgr for a
 * whole key. The static constructor fills a test key under HKEY_CURRENT_USER with one value of
 * each kind, names chosen for the wildcard and default-value cases, and a two-level subkey, and it
 * also sets ControlPanel\Owner for the System list to pick up. Export writes keys_Test.ini and
 * runs PrepareFile and then ReadConfigFile, and Section finds a key header in the normalised
 * output.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using SettingsExporter;
using Xunit;
using static TestSupport;

public class SaveTests
{
	/// <summary>
	/// This path serves both as a header line in the key lists and as the section header expected
	/// in the output.
	/// </summary>
	const string Key = @"HKEY_CURRENT_USER\Software\SettingsExporterTests";

	static SaveTests()
	{
		using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\SettingsExporterTests"))
		{
			key.SetValue("Text", "plain");
			key.SetValue("Path", @"C:\say ""hi""");
			// An empty name sets the key's default value, which must come out as @.
			key.SetValue("", "unnamed");
			// A value really named Default must not be written, even when the list names
			// "Default", because that name selects the unnamed value instead.
			key.SetValue("Default", "named");
			// This value is expected as its eight little-endian bytes, 08 down to 01.
			key.SetValue("Big", 0x0102030405060708L, RegistryValueKind.QWord);
			// Decimal 30 is expected as dword:1E, in uppercase with no zero padding.
			key.SetValue("Number", 30, RegistryValueKind.DWord);
			key.SetValue("Bytes", new byte[] { 1, 2, 0xAB }, RegistryValueKind.Binary);
			key.SetValue("Lines", new[] { "ab", "c\u4E2D" }, RegistryValueKind.MultiString);
			// The stored text keeps %HOME% unexpanded, and the hex(2) bytes must match it exactly.
			key.SetValue("Expand", @"%HOME%\x", RegistryValueKind.ExpandString);
			// preMidEnd matches all three wildcard patterns, while other matches none of them.
			key.SetValue("preMidEnd", "all three");
			key.SetValue("other", "none");
			using (RegistryKey whole = key.CreateSubKey(@"Whole Key\Child"))
				whole.SetValue("Inner", 5, RegistryValueKind.DWord);
			// CreateSubKey gave only the Child handle, so the parent must be reopened writable to
			// set Top.
			using (RegistryKey whole = key.OpenSubKey("Whole Key", true))
				whole.SetValue("Top", "value");
			key.Flush();
		}
		using (RegistryKey owner = Registry.CurrentUser.CreateSubKey(@"ControlPanel\Owner"))
			owner.SetValue("Owner", "Test Owner");
	}

	/// <summary>Saves the given key list into one file through Functions, as frmMain does.</summary>
	static string Export(params string[] list)
	{
		File.WriteAllLines(GlobalVars.appFolder + "/keys_Test.ini", list);
		GlobalVars.FileName = NewFolder(out string unixFolder) + @"\test.reg";
		// err is a static field, so a failure left by an earlier test is cleared first.
		GlobalVars.err = false;
		Functions.PrepareFile("");
		// A successful read must show no message box.
		Assert.Empty(Answer(() => Functions.ReadConfigFile(@"\keys_Test.ini")));
		GlobalVars.file.WriteLine("");
		GlobalVars.file.Close();
		GlobalVars.Txt_previous = null;
		Assert.False(GlobalVars.err);
		return Read(unixFolder + "/test.reg");
	}

	static string SaveThroughMainWindow(int allInOne, out string unixFolder)
	{
		string folder = NewFolder(out unixFolder);
		SetOptions(allInOne, 1, 1);
		using (var main = new frmMain())
		{
			main.Show();
			Find<TextBox>(main, "PathTxtBox").Text = folder + @"\out.reg";
			return Answer(Find<Button>(main, "SaveFileButton").PerformClick).Single();
		}
	}

	static string Read(string file)
	{
		// Windows line endings are turned into \n so the expected strings can use \n alone.
		return File.ReadAllText(file).Replace("\r\n", "\n");
	}

	static int Section(string text, string key)
	{
		// The match ignores case because the output's header may be cased differently from the
		// path in the list.
		return text.IndexOf("[" + key + "]\n", StringComparison.OrdinalIgnoreCase);
	}

	[Fact]
	public void SaveInOneFile_WritesEveryTickedListInOrder()
	{
		Assert.Equal("Job ended!", SaveThroughMainWindow(1, out string folder));
		Assert.Equal(new[] { "out.reg" }, Directory.GetFiles(folder).Select(Path.GetFileName));
		string text = Read(folder + "/out.reg");
		Assert.StartsWith("Windows Registry Editor Version 5.00\n", text);
		int owner = Section(text, @"HKEY_CURRENT_USER\ControlPanel\Owner");
		// The Owner section must exist and come before the program's own settings section, so the
		// System list is written before the Other list.
		Assert.InRange(owner, 0, Section(text, @"HKEY_CURRENT_USER\Software\Prilerel\SettingsExporter") - 1);
		Assert.Contains("\"Owner\"=\"Test Owner\"", text);
	}

	[Fact]
	public void SaveInSeparateFiles_WritesOneFilePerList()
	{
		Assert.Equal("Job ended!", SaveThroughMainWindow(0, out string folder));
		string system = Read(folder + "/out_System.reg");
		string other = Read(folder + "/out_Other.reg");
		Assert.True(File.Exists(folder + "/out_Manila.reg"));
		// A result above 0 means the section exists and comes after the header line.
		Assert.True(Section(system, @"HKEY_CURRENT_USER\ControlPanel\Owner") > 0);
		Assert.Equal(-1, Section(system, @"HKEY_CURRENT_USER\Software\Prilerel\SettingsExporter"));
		Assert.True(Section(other, @"HKEY_CURRENT_USER\Software\Prilerel\SettingsExporter") > 0);
	}

	[Fact]
	public void PrepareFile_CopiesAnOldOutputToOldOnlyWhenBackupIsOn()
	{
		foreach (int backup in new[] { 1, 0 })
		{
			GlobalVars.BackupFile = backup;
			GlobalVars.FileName = NewFolder(out string folder) + @"\out.reg";
			File.WriteAllText(folder + "/out.reg", "old");
			Functions.PrepareFile("");
			GlobalVars.file.Close();
			Assert.StartsWith("Windows Registry", Read(folder + "/out.reg"));
			// A backup copy named out_old.reg must exist, holding the old content, only when
			// BackupFile is 1.
			Assert.Equal(backup == 1, File.Exists(folder + "/out_old.reg"));
			if (backup == 1)
				Assert.Equal("old", Read(folder + "/out_old.reg"));
		}
	}

	[Fact]
	public void EachValueTypeIsWrittenInItsRegForm()
	{
		// Number is listed in quotes to show that quoted and bare value names are both accepted.
		string text = Export("[" + Key + "]", "Text", "\"Number\"", "Bytes", "Lines", "Expand", "Path", "Big", "Default");
		Assert.Contains("[" + Key + "]\n", text, StringComparison.OrdinalIgnoreCase);
		Assert.Contains("\"Text\"=\"plain\"\n", text);
		Assert.Contains("\"Number\"=dword:1E\n", text);
		// Binary and multi-string data must break after "hex:\" and "hex(7):\" onto the next line,
		// while Expand and Big stay on one line.
		Assert.Contains("\"Bytes\"=hex:\\\n01,02,AB\n", text);
		Assert.Contains("\"Lines\"=hex(7):\\\n61,00,62,00,00,00,63,00,2D,4E,00,00,00,00\n", text);
		Assert.Contains("\"Expand\"=hex(2):25,00,48,00,4F,00,4D,00,45,00,25,00,5C,00,78,00,00,00\n", text);
		// Backslashes are doubled and quotes are escaped inside the quoted data.
		Assert.Contains("\"Path\"=\"C:\\\\say \\\"hi\\\"\"\n", text);
		Assert.Contains("\"Big\"=hex(b):08,07,06,05,04,03,02,01\n", text);
		Assert.Contains("@=\"unnamed\"\n", text);
		Assert.DoesNotContain("=\"named\"", text);
	}

	[Theory]
	[InlineData("*Mid*")]
	[InlineData("pre*")]
	[InlineData("*End")]
	public void WildcardsPickValuesByTheirMiddleStartOrEnd(string pattern)
	{
		string text = Export("[" + Key + "]", pattern);
		Assert.Contains("\"preMidEnd\"=\"all three\"", text);
		Assert.DoesNotContain("\"other\"", text);
		Assert.DoesNotContain("\"Text\"", text);
	}

	[Fact]
	public void AKeyThatDoesNotExistWritesNothing()
	{
		// Once a missing key header is read, the names after it, including *, must write nothing
		// and must not fall back to the earlier key.
		string text = Export("[" + Key + "]", "Text", "[" + Key + @"\Missing]", "Number", "*");
		Assert.Equal(-1, Section(text, Key + @"\Missing"));
		Assert.DoesNotContain("Number", text);
		Assert.DoesNotContain("preMidEnd", text);
	}

	[Fact]
	public void AWholeKeyLineExportsTheKeyWithItsSubkeysThroughDotTaskMgr()
	{
		// A header followed by * on the same line hands the whole key to dotTaskMgr, which is why
		// Inner comes out as dword:00000005, padded unlike the 1E above.
		string text = Export("[" + Key + @"\Whole Key]*");
		int top = Section(text, Key + @"\Whole Key");
		int child = Section(text, Key + @"\Whole Key\Child");
		Assert.True(top > 0 && child > top);
		Assert.Contains("\"Top\"=\"value\"", text);
		Assert.Contains("\"Inner\"=dword:00000005", text);
	}

	[Fact]
	public void AssociateRegFiles_WritesTheAssociationWhereDotTaskMgrLiesBesideTheExe()
	{
		// The association is deleted first, and passing false means no error is raised if it is
		// already missing.
		Registry.ClassesRoot.DeleteSubKeyTree(".reg", false);
		string appFolder = GlobalVars.appFolder;
		using (var main = new frmMain())
		{
			main.Menu.MenuItems[0].MenuItems[0].PerformClick();
			var options = Application.OpenForms.OfType<frmOptions>().Single();
			var associate = Find<Button>(options, "AssociateRegs");
			try
			{
				// appFolder is pointed at an empty folder so dotTaskMgr.exe is not found there.
				// The finally block restores it because other tests build paths from it.
				GlobalVars.appFolder = NewFolder(out string empty);
				Assert.Equal(new[] { "Sorry, cannot find \"dotTaskManager.exe\"." }, Answer(associate.PerformClick));
				Assert.Null(Registry.ClassesRoot.OpenSubKey(".reg"));
			}
			finally { GlobalVars.appFolder = appFolder; }

			Assert.Equal(new[] { ".reg files now associated to fdcTaskManager." }, Answer(associate.PerformClick));
			options.Close();
		}
		Assert.Equal("regfile", Registry.ClassesRoot.OpenSubKey(".reg").GetValue(""));
		Assert.Equal("\"" + appFolder + "\\dotTaskMgr.exe\" \"%1\"",
			Registry.ClassesRoot.OpenSubKey(@"regfile\Shell\Open\Command").GetValue(""));
	}
}
