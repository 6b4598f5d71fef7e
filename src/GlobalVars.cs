/*
 * Shares static state among the export routines: the output writer, the registry key being read,
 * an error flag, and option values loaded from the settings key when the type initializes.
 */
namespace SettingsExporter
{
	public static class GlobalVars
	{
		public static string Txt_previous;

		public static System.IO.TextWriter file;
		public static System.IO.StreamReader ConfigFile;

		public static bool err = false;

		public static Microsoft.Win32.RegistryKey SettingsKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Prilerel\SettingsExporter");
		public static Microsoft.Win32.RegistryKey RgKey = null;


		/// <summary>
		/// The stored BackupPath must end with a backslash, because the file name is appended to it
		/// directly.
		/// </summary>
		public static string FileName = SettingsKey.GetValue("BackupPath", @"\Storage Card\Backup\") + "MyBackup.reg";

		/// <summary>
		/// Each option must be stored as a DWORD, because the cast unboxes straight to int.
		/// </summary>
		public static int AllInOne = (int)SettingsKey.GetValue("SaveAllInOne", 1);
		public static int BackupFile = (int)SettingsKey.GetValue("BackupFileIfExists", 1);
		public static int SaveOnExit = (int)SettingsKey.GetValue("SaveOnExit", 1);

		//-----------------------App Directory-----------------------------
		public static string appFolder = System.IO.Path.GetDirectoryName(new System.Uri(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
	}
}
