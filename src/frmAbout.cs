/*
 * Shows an About window whose two labels are filled, just after InitializeComponent creates them,
 * with the running assembly's name and "Version" plus its version number; the OK button only
 * closes the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;

namespace SettingsExporter
{
	/// <summary>
	/// About window that shows the program's name and version, read from the assembly.
	/// </summary>
	public class frmAbout: System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.Label labelVersion;
		private System.Windows.Forms.Button Back;

		private System.ComponentModel.IContainer components = null;

		public frmAbout()
		{
			this.InitializeComponent();
			// GetExecutingAssembly is the assembly that holds this form, so the labels show the
			// program's own name and version.
			AssemblyName assembly = Assembly.GetExecutingAssembly().GetName();
			labelName.Text = assembly.Name;
			labelVersion.Text = "Version " + assembly.Version;
		}

		private void Back_Click(object sender, System.EventArgs e)
		{
			this.Close();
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
			this.labelName = new System.Windows.Forms.Label();
			this.labelVersion = new System.Windows.Forms.Label();
			this.Back = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelName
			// 
			this.labelName.ForeColor = System.Drawing.Color.White;
			this.labelName.Location = new System.Drawing.Point(14, 60);
			this.labelName.Name = "labelName";
			this.labelName.Size = new System.Drawing.Size(213, 24);
			this.labelName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelVersion
			// 
			this.labelVersion.ForeColor = System.Drawing.SystemColors.GrayText;
			this.labelVersion.Location = new System.Drawing.Point(14, 100);
			this.labelVersion.Name = "labelVersion";
			this.labelVersion.Size = new System.Drawing.Size(213, 20);
			this.labelVersion.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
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
			// frmAbout
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
			this.ClientSize = new System.Drawing.Size(240, 294);
			this.Controls.Add(this.labelName);
			this.Controls.Add(this.labelVersion);
			this.Controls.Add(this.Back);
			this.Name = "frmAbout";
			this.Text = "About";
			this.ResumeLayout(false);

		}

		#endregion
	}
}
