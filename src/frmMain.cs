/*
 * Main window that exports the keys listed in keys_*.ini files in GlobalVars.appFolder to a .reg
 * output path. The constructor offers only the lists that exist. The save button checks the path,
 * then passes each ticked list to Functions.ReadConfigFile, into one file or one file per list
 * depending on GlobalVars.AllInOne. The steps share state through GlobalVars: FileName, the writer
 * file, the err flag and Txt_previous.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;

namespace SettingsExporter
{
	public class frmMain: System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox PathTxtBox;
		private System.Windows.Forms.SaveFileDialog SFD;
		private System.Windows.Forms.Button ChangeSavedFileButton;
		private System.Windows.Forms.CheckBox checkSystem;
		private System.Windows.Forms.CheckBox checkManila;
		private System.Windows.Forms.Button SaveFileButton;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox checkOther;
		private System.Windows.Forms.MenuItem menuExit;
		private System.Windows.Forms.MenuItem menuOptions;
		private System.Windows.Forms.MenuItem menuAbout;
		private System.Windows.Forms.MenuItem menuMain;
		
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// A checkbox is enabled and ticked only when its key list exists in GlobalVars.appFolder;
		/// otherwise it keeps its designer state.
		/// </summary>
		public frmMain()
		{
			this.InitializeComponent();
			PathTxtBox.Text = GlobalVars.FileName; 
			if(File.Exists(GlobalVars.appFolder + @"\keys_System.ini"))
			{
				checkSystem.Enabled = true;
				checkSystem.Checked = true;
			}
			if(File.Exists(GlobalVars.appFolder + @"\keys_Manila.ini"))
			{
				checkManila.Enabled = true;
				checkManila.Checked = true;
			}
			if(File.Exists(GlobalVars.appFolder + @"\keys_Other.ini"))
			{
				checkOther.Enabled = true;
				checkOther.Checked = true;
			}
		}

		private void ChangeSavedFileButton_Click(object sender, System.EventArgs e)
		{
			// This local dialog hides the SFD field. Forward slashes become backslashes so the
			// name can pass the path check on save.
			SaveFileDialog SFD = new SaveFileDialog();

			SFD.Filter = "Reg files (*.reg)|*.reg|All files (*.*)|*.*" ;
			SFD.FilterIndex = 1;

			if(SFD.ShowDialog() == DialogResult.OK)
			{
				GlobalVars.FileName = SFD.FileName.Replace('/', '\\');
				PathTxtBox.Text = GlobalVars.FileName;
			}
		}

		private void SaveFileButton_Click(object sender, System.EventArgs e)
		{
			if (!checkSystem.Checked && !checkManila.Checked && !checkOther.Checked)
				MessageBox.Show("No options checked - file not saved");
			else 
			{
				GlobalVars.FileName = PathTxtBox.Text;

				// The check rejects any character other than word characters, backslash, dot,
				// space, underscore, '!' or '-'. For example, "\Storage\backup.reg" passes, but a
				// name containing ':' or '/' does not.
				if (Regex.IsMatch(GlobalVars.FileName, @"[^\w\\. _!-]"))
					MessageBox.Show("Bad file name or path! Remember the path field should not consist any special characters.");
				else
				{
					// The prompt defaults to No, and No returns before anything is written.
					if (Path.GetExtension(GlobalVars.FileName) == "")
						if (MessageBox.Show("Are you sure you want to save a file without extension? If may not be recognizable. I suggest you should put the .reg extension.", "Wrong extension", MessageBoxButtons.YesNo, MessageBoxIcon.Question,MessageBoxDefaultButton.Button2) == DialogResult.No)
							return;
					
					// This runs before AllInOne is read, so the branch below sees whatever state
					// this call leaves.
					Functions.ReadRegSettings();
					// Every ReadConfigFile call in this run shares err, and it is tested only
					// after all of them. One failing list therefore fails the whole run.
					GlobalVars.err = false;
					Cursor.Current = Cursors.WaitCursor;

					if(GlobalVars.AllInOne==1) 
					{
						Functions.PrepareFile("");

						if(checkSystem.Checked) 
							Functions.ReadConfigFile(@"\keys_System.ini");
						if(checkManila.Checked) 
							Functions.ReadConfigFile(@"\keys_Manila.ini");
						if(checkOther.Checked) 
							Functions.ReadConfigFile(@"\keys_Other.ini");
						
						// GlobalVars.file is closed here, before the File.Delete below.
						GlobalVars.file.WriteLine ("");
						GlobalVars.file.Close();
						Cursor.Current = Cursors.Default;	
						if (GlobalVars.err==true)
						{
							MessageBox.Show("Job failed, sorry");
							File.Delete(GlobalVars.FileName);
						}
						else
							MessageBox.Show("Job ended!");
						GlobalVars.Txt_previous = null;	
					}
					else
					{

						// Each ticked list gets its own suffixed file, close and Txt_previous
						// reset, and no file is deleted on failure. With any AllInOne value other
						// than 0 or 1, neither branch runs, so nothing is written and no message
						// appears.
						if(GlobalVars.AllInOne==0) 
						{
							if(checkSystem.Checked) 
							{
								Functions.PrepareFile("_System");
								Functions.ReadConfigFile(@"\keys_System.ini");
								GlobalVars.file.WriteLine ("");
								GlobalVars.file.Close();
								GlobalVars.Txt_previous = null;
							}
							if(checkManila.Checked) 
							{
								Functions.PrepareFile("_Manila");
								Functions.ReadConfigFile(@"\keys_Manila.ini");
								GlobalVars.file.WriteLine ("");
								GlobalVars.file.Close();
								GlobalVars.Txt_previous = null;
							}
							if(checkOther.Checked) 
							{
								Functions.PrepareFile("_Other");
								Functions.ReadConfigFile(@"\keys_Other.ini");
								GlobalVars.file.WriteLine ("");
								GlobalVars.file.Close();
								GlobalVars.Txt_previous = null;
							}
							Cursor.Current = Cursors.Default;	
							if (GlobalVars.err==true)
							{
								MessageBox.Show("Job failed, sorry");
							}
							else
								MessageBox.Show("Job ended!");
						}
					}
				}	
			}
		}

		private void menuOptions_Click(object sender, System.EventArgs e)
		{
			// Show is non-modal, so new options reach GlobalVars only when that form closes.
			frmOptions Options = new frmOptions();
			Options.Show();		
		}

		private void menuAbout_Click(object sender, System.EventArgs e)
		{
			frmAbout About = new frmAbout();
			About.Show();	
		}

		private void menuExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// This runs on every close, so the typed path is passed on even if nothing was saved.
		/// </summary>
		private void frmMain_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			Functions.UpdateBackupPath (PathTxtBox.Text);	
		}

		#region Code generé par le Concepteur Windows Form

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.Windows.Forms.MainMenu mainMenu1;
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
			this.menuMain = new System.Windows.Forms.MenuItem();
			this.menuOptions = new System.Windows.Forms.MenuItem();
			this.menuAbout = new System.Windows.Forms.MenuItem();
			this.menuExit = new System.Windows.Forms.MenuItem();
			this.PathTxtBox = new System.Windows.Forms.TextBox();
			this.SFD = new System.Windows.Forms.SaveFileDialog();
			this.ChangeSavedFileButton = new System.Windows.Forms.Button();
			this.checkSystem = new System.Windows.Forms.CheckBox();
			this.checkManila = new System.Windows.Forms.CheckBox();
			this.SaveFileButton = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.checkOther = new System.Windows.Forms.CheckBox();
			mainMenu1 = new System.Windows.Forms.MainMenu();
			this.SuspendLayout();
			mainMenu1.MenuItems.Add(this.menuMain);
			mainMenu1.MenuItems.Add(this.menuExit);
			this.menuMain.MenuItems.Add(this.menuOptions);
			this.menuMain.MenuItems.Add(this.menuAbout);
			resources.ApplyResources(this.menuMain, "menuMain");
			resources.ApplyResources(this.menuOptions, "menuOptions");
			this.menuOptions.Click += new System.EventHandler(this.menuOptions_Click);
			resources.ApplyResources(this.menuAbout, "menuAbout");
			this.menuAbout.Click += new System.EventHandler(this.menuAbout_Click);
			resources.ApplyResources(this.menuExit, "menuExit");
			this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
			resources.ApplyResources(this.PathTxtBox, "PathTxtBox");
			this.PathTxtBox.Name = "PathTxtBox";
			resources.ApplyResources(this.SFD, "SFD");
			resources.ApplyResources(this.ChangeSavedFileButton, "ChangeSavedFileButton");
			this.ChangeSavedFileButton.Name = "ChangeSavedFileButton";
			this.ChangeSavedFileButton.Click += new System.EventHandler(this.ChangeSavedFileButton_Click);
			resources.ApplyResources(this.checkSystem, "checkSystem");
			this.checkSystem.ForeColor = System.Drawing.SystemColors.GrayText;
			this.checkSystem.Name = "checkSystem";
			resources.ApplyResources(this.checkManila, "checkManila");
			this.checkManila.ForeColor = System.Drawing.SystemColors.GrayText;
			this.checkManila.Name = "checkManila";
			resources.ApplyResources(this.SaveFileButton, "SaveFileButton");
			this.SaveFileButton.Name = "SaveFileButton";
			this.SaveFileButton.Click += new System.EventHandler(this.SaveFileButton_Click);
			this.label1.ForeColor = System.Drawing.SystemColors.GrayText;
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			resources.ApplyResources(this.checkOther, "checkOther");
			this.checkOther.ForeColor = System.Drawing.SystemColors.GrayText;
			this.checkOther.Name = "checkOther";
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
			this.Controls.Add(this.checkOther);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.SaveFileButton);
			this.Controls.Add(this.checkManila);
			this.Controls.Add(this.checkSystem);
			this.Controls.Add(this.ChangeSavedFileButton);
			this.Controls.Add(this.PathTxtBox);
			this.Menu = mainMenu1;
			this.Name = "frmMain";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmMain_Closing);
			this.ResumeLayout(false);

		}

		#endregion
	}
}
