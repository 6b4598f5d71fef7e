/*
 * Options window that shows three integer flags from GlobalVars as controls: radio1 and radio2 for
 * AllInOne (1 or 0), and checkboxes for SaveOnExit and BackupFile. The constructor loads the flags
 * into the controls. The Closing handler writes them back and then calls
 * Functions.UpdateRegSettings, so changes take effect only when the form closes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace SettingsExporter
{
	public class frmOptions: System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button Back;
		private System.Windows.Forms.CheckBox checkSaveOnExit;
		private System.Windows.Forms.RadioButton radio1;
		private System.Windows.Forms.RadioButton radio2;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.CheckBox checkBackupFile;
		private System.Windows.Forms.Button AssociateRegs;

		private System.ComponentModel.IContainer components = null;

		public frmOptions()
		{
			this.InitializeComponent();
			// An AllInOne value other than 1 or 0 leaves both radio buttons unchecked.
			if (GlobalVars.AllInOne == 1)
				radio1.Checked = true;
			else if (GlobalVars.AllInOne == 0)
				radio2.Checked = true;
				
			if (GlobalVars.SaveOnExit == 1)
				checkSaveOnExit.Checked = true;
			else
				checkSaveOnExit.Checked = false;

            		if (GlobalVars.BackupFile == 1)
				checkBackupFile.Checked = true;
			else
				checkBackupFile.Checked = false;
		}

		private void Back_Click(object sender, System.EventArgs e)
		{
			this.Close();	
		}

		private void AssociateRegsButton_Click(object sender, System.EventArgs e)
		{
  		        Functions.AssociateWithFDC();
		}

		private void frmOptions_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (checkSaveOnExit.Checked) 
				GlobalVars.SaveOnExit = 1;
			else
				GlobalVars.SaveOnExit = 0;	

			// When neither radio button is checked, AllInOne keeps its previous value.
			if (radio1.Checked) 
				GlobalVars.AllInOne = 1;
			else if (radio2.Checked)
				GlobalVars.AllInOne = 0;
			
                        if (checkBackupFile.Checked) 
				GlobalVars.BackupFile = 1;
			else
				GlobalVars.BackupFile = 0;

                        // This runs after all three flags are set, so it sees the new values.
                        Functions.UpdateRegSettings();
		}

		private void AssociateRegs_Click(object sender, System.EventArgs e)
		{
      		        Functions.AssociateWithFDC();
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
			this.Back = new System.Windows.Forms.Button();
			this.checkSaveOnExit = new System.Windows.Forms.CheckBox();
			this.radio1 = new System.Windows.Forms.RadioButton();
			this.radio2 = new System.Windows.Forms.RadioButton();
			this.panel1 = new System.Windows.Forms.Panel();
			this.checkBackupFile = new System.Windows.Forms.CheckBox();
			this.AssociateRegs = new System.Windows.Forms.Button();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// Back
			// 
			this.Back.Location = new System.Drawing.Point(72, 251);
			this.Back.Name = "Back";
			this.Back.Size = new System.Drawing.Size(97, 30);
			this.Back.TabIndex = 0;
			this.Back.Text = "OK";
			this.Back.Click += new System.EventHandler(this.Back_Click);
			// 
			// checkSaveOnExit
			// 
			this.checkSaveOnExit.ForeColor = System.Drawing.SystemColors.GrayText;
			this.checkSaveOnExit.Location = new System.Drawing.Point(14, 216);
			this.checkSaveOnExit.Name = "checkSaveOnExit";
			this.checkSaveOnExit.Size = new System.Drawing.Size(213, 20);
			this.checkSaveOnExit.TabIndex = 1;
			this.checkSaveOnExit.Text = "Save last backup path";
			// 
			// radio1
			// 
			this.radio1.ForeColor = System.Drawing.Color.White;
			this.radio1.Location = new System.Drawing.Point(9, 3);
			this.radio1.Name = "radio1";
			this.radio1.Size = new System.Drawing.Size(180, 24);
			this.radio1.TabIndex = 2;
			this.radio1.Text = "Save all settings in one file";
			// 
			// radio2
			// 
			this.radio2.ForeColor = System.Drawing.Color.White;
			this.radio2.Location = new System.Drawing.Point(9, 33);
			this.radio2.Name = "radio2";
			this.radio2.Size = new System.Drawing.Size(180, 24);
			this.radio2.TabIndex = 3;
			this.radio2.Text = "Save in separate files";
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.Gray;
			this.panel1.Controls.Add(this.radio2);
			this.panel1.Controls.Add(this.radio1);
			this.panel1.Location = new System.Drawing.Point(17, 34);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(206, 62);
			// 
			// checkBackupFile
			// 
			this.checkBackupFile.ForeColor = System.Drawing.SystemColors.GrayText;
			this.checkBackupFile.Location = new System.Drawing.Point(14, 115);
			this.checkBackupFile.Name = "checkBackupFile";
			this.checkBackupFile.Size = new System.Drawing.Size(213, 20);
			this.checkBackupFile.TabIndex = 1;
			this.checkBackupFile.Text = "Backup previous output files";
			// 
			// AssociateRegs
			// 
			this.AssociateRegs.Location = new System.Drawing.Point(16, 167);
			this.AssociateRegs.Name = "AssociateRegs";
			this.AssociateRegs.Size = new System.Drawing.Size(209, 30);
			this.AssociateRegs.TabIndex = 3;
			this.AssociateRegs.Text = "Associate Reg Files to zenrivexTM";
			this.AssociateRegs.Click += new System.EventHandler(this.AssociateRegs_Click);
			// 
			// frmOptions
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
			this.ClientSize = new System.Drawing.Size(240, 294);
			this.Controls.Add(this.AssociateRegs);
			this.Controls.Add(this.checkBackupFile);
			this.Controls.Add(this.checkSaveOnExit);
			this.Controls.Add(this.Back);
			this.Controls.Add(this.panel1);
			this.Name = "frmOptions";
			this.Text = "Options";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmOptions_Closing);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
			
		#endregion
	}
}
