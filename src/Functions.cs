namespace SettingsExporter
{
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using Microsoft.Win32;
using System.Windows.Forms;
	/// <summary>
	/// Exports registry values and keys listed in a config file into a .reg text file written
	/// through GlobalVars.file.
	/// </summary>
	public static class Functions
	{
		/// <summary>
		/// Running count of hex bytes emitted for the current string value; a line break goes in
		/// after every 24 bytes. It is shared across StringToHexadecimal calls, so callers reset it
		/// first.
		/// </summary>
		private static int byteCount = 0;
		
		private static string Txt;
		private static string Tmp;

		//-----------------------------------Update BackupPath -----------------------
		// Parameters: TmpText
		// Return: None
		// This method updates BackupPath only if the user checked the
		// "AutoSaveOnExit" in the Options window. Else, it returns without doing anything.
		//---------------------------------------------------------------------------

		public static void UpdateBackupPath(string TmpText)
		{
			if (GlobalVars.SaveOnExit == 1)
			{
				if (TmpText.Contains("\\"))
				{
					// Keeps everything up to and including the last backslash, e.g. "\Storage
					// Card\Backup\MyBackup.reg" becomes "\Storage Card\Backup\".
					TmpText = TmpText.Remove(TmpText.LastIndexOf("\\") + 1, TmpText.Length-TmpText.LastIndexOf("\\") - 1);
					GlobalVars.SettingsKey.SetValue("BackupPath", TmpText);				
				}
				else
					GlobalVars.SettingsKey.SetValue("BackupPath","\\");
			}
		}
		 
		//---------------------- Update Reg Settings-------------------------------
		// Parameters: None
		// Return: None
		// This method writes the option settings to the registry
		//---------------------------------------------------------------------------

		public static void UpdateRegSettings()
		{
			// Any value other than 1 is stored as 0, so the registry only ever holds 0 or 1.
			if (GlobalVars.SaveOnExit == 1)
				GlobalVars.SettingsKey.SetValue("SaveOnExit", 1, RegistryValueKind.DWord);
			else
				GlobalVars.SettingsKey.SetValue("SaveOnExit", 0, RegistryValueKind.DWord);

			if (GlobalVars.AllInOne == 1)
				GlobalVars.SettingsKey.SetValue("SaveAllInOne", 1, RegistryValueKind.DWord);
			else
				GlobalVars.SettingsKey.SetValue("SaveAllInOne", 0, RegistryValueKind.DWord);

			if (GlobalVars.BackupFile == 1)
				GlobalVars.SettingsKey.SetValue("BackupFileIfExists", 1, RegistryValueKind.DWord);
			else
				GlobalVars.SettingsKey.SetValue("BackupFileIfExists", 0, RegistryValueKind.DWord);
		}

		//---------------------- Read Reg Settings -------------------------------
		// Parameters: None
		// Return: None
		// This method reads settings from Windows registry
		//---------------------------------------------------------------------------
		public static void ReadRegSettings()
		{
			// Values must be DWORDs, as UpdateRegSettings writes them; any other kind makes the
			// int cast throw. A missing value defaults to 1.
			GlobalVars.AllInOne = (int)GlobalVars.SettingsKey.GetValue("SaveAllInOne", 1);
			GlobalVars.BackupFile = (int)GlobalVars.SettingsKey.GetValue("BackupFileIfExists", 1);
			GlobalVars.SaveOnExit = (int)GlobalVars.SettingsKey.GetValue("SaveOnExit", 1);
		}

		//--------------------------------- Prepare File -------------------------------
		// Parameters: keysuffix
		// Return: None
		// This method prepares Regfile to save the registry keys
		//-------------------------------------------------------------------------------
		public static void PrepareFile(string keysuffix)
		{
            string directory = Path.GetDirectoryName(GlobalVars.FileName);
            if (directory.Contains("\\") || directory.Contains("/"))
               directory = Path.GetDirectoryName(GlobalVars.FileName) + "\\";
            else
               directory = "\\";
            // Inserts the suffix before the extension, e.g. "\Backup\MyBackup.reg" with "_sys"
            // gives "\Backup\MyBackup_sys.reg".
            string FilePath = directory + Path.GetFileNameWithoutExtension(GlobalVars.FileName) +
                              keysuffix + Path.GetExtension(GlobalVars.FileName); 

			if (File.Exists(FilePath))
			{
                FileInfo file = new FileInfo(FilePath);
				// Clears read-only and similar attributes so the copy and delete below do not fail
				// on a protected file.
				file.Attributes = FileAttributes.Normal;
				if (GlobalVars.BackupFile == 1)
				{
					if (Path.HasExtension(FilePath))
					{
						// The backup copy overwrites any earlier one, e.g. "MyBackup_sys_old.reg".
						string s = directory + Path.GetFileNameWithoutExtension(FilePath) + "_old" + Path.GetExtension(FilePath);
						File.Copy(FilePath, s, true);
					}
					else
						File.Copy(FilePath, FilePath + "_old", true);
				}
				File.Delete(FilePath);
			}

            if (!Directory.Exists(directory))
               Directory.CreateDirectory(directory);

			try
			{
				// UTF-16 output with a byte order mark, matching the version 5.00 header written
				// next.
				GlobalVars.file = new StreamWriter(FilePath, false, Encoding.Unicode);
				GlobalVars.file.WriteLine("Windows Registry Editor Version 5.00");
			}
			catch (System.Exception excpt)
			{
				GlobalVars.err = true;
				// Later writes go to a discarding writer instead of failing on a closed or null
				// one.
				GlobalVars.file = TextWriter.Null;
				MessageBox.Show(excpt.Message);
			}
		}

		//------------------------------Read Config File------------------------------------
		// Parameters: Keys
		// Return: None
		// This method reads config file to make
		// export of the given key (Exported in "Keys" parameter).
		//----------------------------------------------------------------------------------
		public static void ReadConfigFile(string keys)
		{
			try
			{
				// appFolder has no trailing separator, so keys must begin with one.
				using (GlobalVars.ConfigFile = new StreamReader(GlobalVars.appFolder + keys))
				{
					string line;
					while ((line = GlobalVars.ConfigFile.ReadLine()) != null)
					{
						if (line == "")
							continue;
						else
						{
							// Lines with brackets name a key; value lines must start with a
							// letter, digit, quote or star. The earlier empty-line check keeps
							// line[0] in range.
							if (line.Contains("[") && line.Contains("]"))
								AnalyzeKey(line);
							else if (char.IsLetterOrDigit(line[0]) ||
                                      line.StartsWith("\"") || (line.StartsWith("*") && !line.Contains("[")))
                            {
                              // Value lines are ignored while no key is open, including after a
                              // key that failed to open.
                              if (GlobalVars.RgKey != null && line != "\"\"")
                                  AnalyzeValue(line);
                              else continue;
                            }
                            else continue;
                        }
					}
					GlobalVars.ConfigFile.Close();
				}
			}
			catch (System.Exception excpt)
			{
				GlobalVars.err = true;
				MessageBox.Show("Error: \n" + excpt.Message);
			}
		}

		//----------------------------------------------------------------------
		// Parameters: Line
		// Return: None
		// This method takes the given line (Parameter "Line") and
		// passes it to the needed method.
		//----------------------------------------------------------------------

		private static void AnalyzeKey(string line)
		{
			// "[key]" selects a key for single values; "[key]*" with the star right after the
			// bracket exports the whole tree. Other bracket lines are ignored.
			if (line.StartsWith("[") && line.EndsWith("]") && !line.Contains("*"))
			{
				SetKeyName(line);
			}
			else if (line.StartsWith("[") && line.LastIndexOf("]") == line.Length - 2 && line.EndsWith("*"))
			{
				ExportWholeKey(line);
			}
		}

		//-------------------------------Set Key Name-------------------------------------
		// Parameters: Line
		// Return: None
		// This method gets the registry key name from the given line (Parameter "Line")
		// and then sets the registry root key type and name (CURRENT_USER, USERS, ..).
		//--------------------------------------------------------------------------------

		private static void SetKeyName(string line)
		{
			// Closing and clearing first means a failed open leaves RgKey null, so the value lines
			// that follow are skipped.
			if (GlobalVars.RgKey != null)
				GlobalVars.RgKey.Close();
			GlobalVars.RgKey = null;

			string firstPart, secondPart;
			if (line.Contains("\\"))
			{
				// "[HKEY_CURRENT_USER\Software\X]" splits into "HKEY_CURRENT_USER" and
				// "Software\X". An unrecognised root leaves RgKey null.
				firstPart = line.Substring(1, line.IndexOf("\\") - 1);
				secondPart = line.Substring(line.IndexOf("\\") + 1, line.IndexOf("]") - line.IndexOf("\\") - 1);
			}
			else
			{
				firstPart = line.Substring(1, line.Length - 2);
				secondPart = "";
			}
			switch (firstPart)
			{
				case "HKEY_CURRENT_USER":
					GlobalVars.RgKey = Registry.CurrentUser.OpenSubKey(secondPart);
					break;
				case "HKEY_LOCAL_MACHINE":
					GlobalVars.RgKey = Registry.LocalMachine.OpenSubKey(secondPart);
					break;
				case "HKEY_CLASSES_ROOT":
					GlobalVars.RgKey = Registry.ClassesRoot.OpenSubKey(secondPart);
					break;
				case "HKEY_USERS":
					GlobalVars.RgKey = Registry.Users.OpenSubKey(secondPart);
					break;
			}
			if (GlobalVars.RgKey != null)
			{
				// A blank line separates each key section, as in regedit output.
				GlobalVars.file.WriteLine();
				Txt = GlobalVars.RgKey.Name.Replace(@"\\", @"\");
				Txt = "[" + Txt + "]";
				GlobalVars.file.WriteLine(Txt);
			}
		}

		//-------------------------------Export Whole Key ---------------------------------
		// Parameters: Line
		// Return: None
		// This method gets the registry key from the given line (Parameter "Line")
		// and then exports the key with all sub keys using dotTaskManager.exe
		//--------------------------------------------------------------------------------
		public static void ExportWholeKey(string line)
		{
			// AnalyzeKey guarantees "[" at index 0, so this keeps the bracketed key and drops the
			// star.
			string s = line.Substring(line.IndexOf("["), line.IndexOf("]") + 1);
			s = s.Replace(@"\\", @"\");
			if (!File.Exists(GlobalVars.appFolder + "\\dotTaskMgr.exe"))
			{
				GlobalVars.err = true;
				MessageBox.Show("Sorry, cannot find \"dotTaskManager.exe\".");
			}
			else
			{
				string file = GlobalVars.appFolder + "\\dotTaskMgr.exe";
				string arguments = "/regxpkey \"" + GlobalVars.appFolder + "\\Regfile.reg\" \"" + s + "\"";
				Process process = Process.Start(file, arguments);
				// Merges only if the exporter finished within 60 seconds; otherwise it is killed
				// and nothing is merged.
				process.WaitForExit(60000);
				if (process.HasExited)
					Merge_File(GlobalVars.appFolder + "\\Regfile.reg");
				else
					process.Kill();
				process.Close();
			}
		}

		//-------------------------------- Analyze Value -------------------------------------
		// Parameters: Line
		// Return: None
		// This method gets the value name from the given line (Parameter "Line")
		// and then sends the value to be parsed and saved in Regfile.
		//--------------------------------------------------------------------------------
		private static void AnalyzeValue(string line)
		{
			if (line.Contains("\""))
				line = line.Replace("\"", "");
			if (line.Contains("*"))
			{
				string[] valueNames = GlobalVars.RgKey.GetValueNames();
				string TxtToSearch = line.Replace("*", "");
				
				// -----------------Search in the middle------------
				if (line.StartsWith("*") && line.EndsWith("*"))
				{

					foreach (string s in valueNames)
					{
						if (s.Contains(TxtToSearch))
							ParseValue(s, GlobalVars.RgKey);
					}
				}
				// ----------------Search from start---------------
				else if (line.EndsWith("*"))
				{
					foreach (string s in valueNames)
					{
						if (s.StartsWith(TxtToSearch))
							ParseValue(s, GlobalVars.RgKey);
					}
				}
				// -----------------Search from end-----------------
				else if (line.StartsWith("*"))

				{
					foreach (string s in valueNames)
					{
						if (s.EndsWith(TxtToSearch))
							ParseValue(s, GlobalVars.RgKey);
					}
				}
			}
			else
			{
				if (line == "")
					return;
				// "Default" selects the key's unnamed default value.
				ParseValue(line == "Default" ? "" : line, GlobalVars.RgKey);
			}
		}

		//--------------------------------- Parse Value --------------------------------------
		// Parameters: RgName, RgKey
		// Return: None
		// This method gets the value from the given RgName (Parameter "RgName")
		// and then saves it in the given RgKey (Parameter "RgKey") in proper format.
		//---------------------------------------------------------------------------------
		private static void ParseValue(string RgName, RegistryKey RgKey)
		{
			string quote;
			// The unnamed default value is written as @, as .reg files expect.
			if (RgName == "")
				quote = "@";
			else
				quote = "\"" + RgName + "\"";
			// A missing value writes nothing.
			if (RgKey.GetValue(RgName) == null)
				Txt = null;
			else
			{
				RegistryValueKind type = RgKey.GetValueKind(RgName);
				Txt = null;
				switch (type)
				{

					case RegistryValueKind.MultiString:
						{
							byteCount = 0;
							string[] Str = (string[])RgKey.GetValue(RgName);
							GlobalVars.file.Write("{0}={1}", quote, "hex(7):");
							for (int i = 0; i < Str.Length; i++)
							{
								// Breaks before each string once 24 bytes are on the line; the
								// first string always starts on a new line.
								if (byteCount % 24 == 0)
									Txt += @"\" + "\r\n";
								Txt += StringToHexadecimal(Str[i]);
								if (i < Str.Length - 1)
								{
									// Two zero bytes end each string. After the last one,
									// 00,00,00,00 also ends the list.
									Txt += "00,";
									byteCount = byteCount + 1;
									if (byteCount % 24 == 0)
										Txt += @"\" + "\r\n";
									Txt += "00,";
									byteCount = byteCount + 1;
									if (byteCount % 24 == 0)
										Txt += @"\" + "\r\n";
								}
								else
									Txt += "00,00,00,00";
							}
						}
						break;

					case RegistryValueKind.ExpandString:
						byteCount = 0;
						// Keeps %VAR% references unexpanded; the trailing 00,00 is the null
						// terminator.
						Txt = quote + "=" + "hex(2):" + StringToHexadecimal((string)RgKey.GetValue(RgName, null,
							RegistryValueOptions.DoNotExpandEnvironmentNames)) + "00,00";
						break;

					case RegistryValueKind.DWord:
						// No zero padding, e.g. 255 gives "dword:FF" and -1 gives
						// "dword:FFFFFFFF".
						Txt = quote + "=" + "dword:" + string.Format("{0:X}", (int)RgKey.GetValue(RgName));
						break;

					case RegistryValueKind.String:
						// Backslashes must be doubled before quotes are escaped, or the escaping
						// backslash would be doubled too.
						Txt = quote + "=" + '\"' + ((string)RgKey.GetValue(RgName)).Replace("\\", "\\\\").Replace("\"", "\\\"") + '\"';
						break;

					case RegistryValueKind.Binary:
						{
							Tmp = null;
							byte[] bytes = (byte[])RgKey.GetValue(RgName);
							for (int i = 0; i < bytes.Length; i++)
							{
								// e.g. bytes {1,2,255} give "hex:\" + newline + "01,02,FF".
								if (i % 24 == 0)
									Tmp += @"\" + "\r\n";
								Tmp += string.Format("{0:X2}", bytes[i]);
								if (i < bytes.Length - 1)
									Tmp += ",";
							}
							Txt = quote + "=" + "hex:" + Tmp;
						}
						break;

					case RegistryValueKind.QWord:
						// BitConverter gives bytes in machine order; on little-endian hardware 1
						// becomes 01,00,00,00,00,00,00,00.
						Txt = quote + "=" + "hex(b):" + BitConverter.ToString(BitConverter.GetBytes((long)RgKey.GetValue(RgName))).Replace('-', ',');
						break;

					case RegistryValueKind.Unknown:
						Txt = quote + "=" + "hex(0):" + BitConverter.ToString((byte[])RgKey.GetValue(RgName)).Replace('-', ',');
						break;

					default:
						string Value = Convert.ToString(RgKey.GetValue(RgName));
						// Other kinds are written with the enum name as the type tag.
						Txt = quote + "=" + type + ":" + Value;
						break;
				}
				GlobalVars.file.WriteLine(Txt);
			}
		}

		//-------------------------- String To Hexadecimal ----------------------
		// Parameters: Data
		// Return: string
		// This method converts the given string to hexadecimal form 
		// and returns it.
		//-----------------------------------------------------------------------
		private static string StringToHexadecimal(string Data)
		{
			// Emits each char as two UTF-16 bytes, low byte first, e.g. 'A' gives "41,00," and
			// U+20AC gives "AC,20,".
			string str, hex = "", highByte;
			char[] Char = Data.ToCharArray();
			for (int i = 0; i < Char.Length; i++)
			{
				char C = Char[i];
				str = string.Format("{0:X2}", Convert.ToUInt32(C)) + ",";
				byteCount = byteCount + 1;
				if (str.Length == 3)
				{
					if (byteCount % 24 == 0)
						str += @"\" + "\r\n";
					str += "00,";
				}
				else
				{
					if (byteCount % 24 == 0)
						str += @"\" + "\r\n";
					// Takes the digits ahead of the last two as the high byte, e.g. "3A9," gives
					// high "3", padded to "03".
					highByte = str.Substring(0, str.IndexOf(",") - 2);
					str = str.Remove(0, highByte.Length);
					str = str + highByte.PadLeft(2, '0') + ",";
				}
				hex += str;
				byteCount = byteCount + 1;
				if (byteCount % 24 == 0)
					hex += @"\" + "\r\n";
			}
			return hex;
		}

		//------------------------------- Merge File ----------------------------
		// Parameters: Reg
		// Return: None
		// This method opens Regfile.
		// and then sends each line of Regfile to be saved to the new file
		//-----------------------------------------------------------------------
		public static void Merge_File(string Reg)
		{
			try
			{
				using (StreamReader reader = new StreamReader(Reg))
				{
					string line;
					while ((line = reader.ReadLine()) != null)
					{
						// Keeps key headers, named and default values, blank lines and hex
						// continuation lines. The exporter's own header line is dropped, so it
						// does not repeat what PrepareFile wrote.
						if (line.IndexOf("[") == 0 || line.IndexOf(@"""") == 0 ||
							line.Length == 0 || line.IndexOf("@") == 0)
							SaveToFile(line);
						else
						{
							if (line.Contains(",") || line.Trim().Length == 2)
								SaveToFile(line);
						}
					}
					reader.Close();
				}
			}
			catch (System.Exception excptn)
			{
				GlobalVars.err = true;
				MessageBox.Show("The file could not be read: " + excptn.Message);
			}
		}

		//----------------------------------Save To File --------------------------
		// Parameters: Txt
		// Return: None
		// This method saves the given parameter (Txt) to Regfile.
		//------------------------------------------------------------------------
		private static void SaveToFile(string Txt)
		{
			// Collapses consecutive identical lines, e.g. repeated blank lines. Continuation lines
			// ending in a backslash may legitimately repeat and are always kept. Txt_previous
			// carries over between merges.
			if (!(Txt == GlobalVars.Txt_previous) || Txt.EndsWith(@"\"))
				GlobalVars.file.WriteLine(Txt);
			GlobalVars.Txt_previous = Txt;
		}

		//------------------------------Associate With FDC--------------------------
		// Parameters: None
		// Return: None
		// This methods associates Regfiles with dotTaskMgr.exe.
		//---------------------------------------------------------------------------
		public static void AssociateWithFDC()
		{
			// CreateSubKey opens existing keys or creates them; writing under HKEY_CLASSES_ROOT
			// needs matching access rights.
			if (File.Exists(GlobalVars.appFolder + "\\dotTaskMgr.exe"))
			{
				RegistryKey RExt = Registry.ClassesRoot.CreateSubKey(".reg");
				RExt.SetValue("", "regfile");
				RExt.Close();

				RegistryKey RKey = Registry.ClassesRoot.CreateSubKey("regfile");
				RKey.SetValue("", "Registry Entries");
				RKey.Close();

				RegistryKey RIcon = Registry.ClassesRoot.CreateSubKey(@"regfile\DefaultIcon");
				RIcon.SetValue("", GlobalVars.appFolder + "\\dotTaskMgr.exe,-228");
				RIcon.Close();

				RegistryKey RShell = Registry.ClassesRoot.CreateSubKey(@"regfile\Shell\Open\Command");
				// The shell substitutes the opened file's path for %1.
				RShell.SetValue("", "\"" + GlobalVars.appFolder + "\\dotTaskMgr.exe\" \"%1\"");
				RShell.Close();

				MessageBox.Show(".reg files now associated to fdcTaskManager.");
			}
			else
				MessageBox.Show("Sorry, cannot find \"dotTaskManager.exe\".");
		}

	}
}
