// Stand-in for dotTaskMgr.exe, the outside task-manager program that SettingsExporter runs
// and associates .reg files with. It does the one command the program calls:
//   dotTaskMgr.exe /regxpkey FILE [KEY]
// which writes KEY, its subkeys and all their values, read from the registry, into FILE as a
// .reg file.
using System;
using System.IO;
using System.Text;
using Microsoft.Win32;

static class Program
{
	static int Main(string[] args)
	{
		if (args.Length < 3 || args[0] != "/regxpkey")
		{
			Console.Error.WriteLine("usage: dotTaskMgr /regxpkey FILE KEY");
			return 1;
		}
		string name = args[2].Trim('[', ']');
		int slash = name.IndexOf('\\');
		RegistryKey root = Root(slash < 0 ? name : name.Substring(0, slash));
		using (RegistryKey key = slash < 0 ? root : root.OpenSubKey(name.Substring(slash + 1)))
		using (StreamWriter file = new StreamWriter(args[1], false, Encoding.Unicode))
		{
			if (key == null)
			{
				Console.Error.WriteLine("key not found: " + name);
				return 2;
			}
			file.WriteLine("Windows Registry Editor Version 5.00");
			Export(key, file);
		}
		return 0;
	}

	static RegistryKey Root(string name)
	{
		switch (name.ToUpperInvariant())
		{
			case "HKEY_CURRENT_USER": return Registry.CurrentUser;
			case "HKEY_LOCAL_MACHINE": return Registry.LocalMachine;
			case "HKEY_CLASSES_ROOT": return Registry.ClassesRoot;
			case "HKEY_USERS": return Registry.Users;
		}
		throw new ArgumentException("unknown root key: " + name);
	}

	static void Export(RegistryKey key, TextWriter file)
	{
		file.WriteLine();
		file.WriteLine("[" + key.Name + "]");
		foreach (string value in key.GetValueNames())
			file.WriteLine((value == "" ? "@" : Quote(value)) + "=" + Data(key, value));
		foreach (string sub in key.GetSubKeyNames())
			using (RegistryKey child = key.OpenSubKey(sub))
				Export(child, file);
	}

	static string Data(RegistryKey key, string value)
	{
		object data = key.GetValue(value, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
		switch (key.GetValueKind(value))
		{
			case RegistryValueKind.String: return Quote((string)data);
			case RegistryValueKind.DWord: return "dword:" + ((int)data).ToString("x8");
			case RegistryValueKind.QWord: return "hex(b):" + Hex(BitConverter.GetBytes((long)data));
			case RegistryValueKind.ExpandString: return "hex(2):" + Hex(Encoding.Unicode.GetBytes((string)data + "\0"));
			case RegistryValueKind.MultiString:
				return "hex(7):" + Hex(Encoding.Unicode.GetBytes(string.Join("\0", (string[])data) + "\0\0"));
			default: return "hex:" + Hex((byte[])data);
		}
	}

	static string Quote(string text)
	{
		return "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
	}

	static string Hex(byte[] bytes)
	{
		return BitConverter.ToString(bytes).Replace('-', ',').ToLowerInvariant();
	}
}
