namespace SettingsExporter
{
using System;
using System.Windows.Forms;
static class Program
{
/// <summary>
/// The main entry point for the application.
/// </summary>
[MTAThread]
private static void Main()
{
// Blocks until the main form closes, which ends the program.
Application.Run(new frmMain());
}
}
}
