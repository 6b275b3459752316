/*
 * Shows a fixed-size screen with one picture on a tinted panel and a Done menu item that closes
 * it. Key presses also give a hidden exit that saves preferences and quits the whole application.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MelvoVio.EnglishEdge.UI
{
	/// <summary>
	/// Summary description for About.
	/// </summary>
	public class About : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panelBody;
		private System.Windows.Forms.PictureBox pictureBoxAbout;
		private System.Windows.Forms.MenuItem menuItemDone;
		private System.Windows.Forms.MainMenu mainMenu;

		private bool controlKey = false;

		public About()
		{
			InitializeComponent();
			
			this.Text = "EnglishEdge";
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(About));
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.menuItemDone = new System.Windows.Forms.MenuItem();
			this.panelBody = new System.Windows.Forms.Panel();
			this.pictureBoxAbout = new System.Windows.Forms.PictureBox();
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.Add(this.menuItemDone);
			// 
			// menuItemDone
			// 
			this.menuItemDone.Text = "Done";
			this.menuItemDone.Click += new System.EventHandler(this.menuItemDone_Click);
			// 
			// panelBody
			// 
			this.panelBody.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(193)), ((System.Byte)(219)), ((System.Byte)(238)));
			this.panelBody.Controls.Add(this.pictureBoxAbout);
			this.panelBody.Size = new System.Drawing.Size(240, 270);
			// 
			// pictureBoxAbout
			// 
			this.pictureBoxAbout.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxAbout.Image")));
			this.pictureBoxAbout.Location = new System.Drawing.Point(32, 60);
			this.pictureBoxAbout.Size = new System.Drawing.Size(176, 128);
			// 
			// About
			// 
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(193)), ((System.Byte)(219)), ((System.Byte)(238)));
			this.ClientSize = new System.Drawing.Size(240, 289);
			this.ControlBox = false;
			this.Controls.Add(this.panelBody);
			this.Menu = this.mainMenu;
			this.Text = "EnglishEdge";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.About_KeyDown);
		}
		#endregion

		private void menuItemDone_Click(object sender, System.EventArgs e)
		{
			try
			{
				this.Close();
			}
			catch{}
		}

		private void About_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// The flag still holds the previous key press's state, because it is updated only
			// after this check. So Q exits only when the press just before it had Ctrl and Shift
			// held.
			if ((e.KeyCode == Keys.Q) && (this.controlKey == true))
			{
				Initializer.SavePreferencesToFile();
				System.Windows.Forms.Application.Exit();
			}

			if ((e.Control == true) && (e.Shift == true))
			{
				this.controlKey = true;
			}
			else
			{
				this.controlKey = false;
			}
		}

	}
}
