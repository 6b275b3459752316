/*
 * Shows a summary of a test's results as HTML and leads on to the per-question DetailReport or
 * back to the home window. On load it tallies correct answers and responses onto the test's own
 * counters, then passes the test to HTMLFormatter.FormatSummary. When the form closes it ends the
 * test. Messages reach it through PreFilterMessage, which closes the form on WM_CLOSE or on
 * hibernation while another window is current, and swallows the hardware back key.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using MelvoVio.EnglishEdge.API;
using MelvoVio.EnglishEdge.OM;
using OpenNETCF.Windows.Forms;
using Message = Microsoft.WindowsCE.Forms.Message;

namespace MelvoVio.EnglishEdge.UI
{
	public class SummaryReport : System.Windows.Forms.Form, IMessageFilter
	{
		#region Fields
		private System.Windows.Forms.Panel panelMain;
		private System.Windows.Forms.Panel panelHeader;
		private System.Windows.Forms.Label labelHeader;
		private OpenNETCF.Windows.Forms.HTMLViewer htmlViewer;
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem menuItemHome;
		private System.Windows.Forms.MenuItem menuItemExit;
		private System.Windows.Forms.MenuItem menuItemSeparatorOne;
		private System.Windows.Forms.MenuItem menuItemLeft;
		private System.Windows.Forms.MenuItem menuItemRight;
		private System.Windows.Forms.Panel panelBorder;
		private IntPtr windowHandle = IntPtr.Zero;
		private MelvoVio.EnglishEdge.OM.Test test = null;
		private bool controlKey = false;
		#endregion

		#region Constructor
		public SummaryReport(MelvoVio.EnglishEdge.OM.Test test)
		{
			//
			// Required for Windows.Form Designer support
			//
			InitializeComponent();

			htmlViewer = new OpenNETCF.Windows.Forms.HTMLViewer();
			this.panelMain.Controls.Add(this.htmlViewer);
			this.htmlViewer.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.htmlViewer.Location = new System.Drawing.Point(0, 23);
			this.htmlViewer.Size = new System.Drawing.Size(240, 225);
			this.htmlViewer.Source = string.Empty;
			this.htmlViewer.Text = "htmlViewer1";
			this.htmlViewer.Url = "";

			this.test = test;
			this.htmlViewer.EnableClearType = true;
			// Compared with each hotkey message's HWnd, so only back-key presses aimed at this
			// form are swallowed.
			this.windowHandle = Smartphone.GetControlHandle(this);
			
			ApplicationEx.AddMessageHandler(this);
			this.Text = "EnglishEdge";
		}		
		#endregion

		#region Properties
		#endregion

		#region Methods
		#region Public methods
		public bool PreFilterMessage(ref Message m)
		{
			switch ((WindowMessage)m.Msg)
			{
				case WindowMessage.WM_CLOSE:
					WindowManager.Windows.CloseWindow(CurrentWindow.SummaryReport.ToString());
					break;
				case WindowMessage.WM_HIBERNATE:
					if (!(WindowManager.Windows.CurrentWindow.Equals(CurrentWindow.SummaryReport)))
					{
						WindowManager.Windows.CloseWindow(CurrentWindow.SummaryReport.ToString());
					}
					break;
				case WindowMessage.WM_HOTKEY:
					int code = ((int) m.WParam);

					// Returning true discards the back key for this form, so pressing it here does
					// nothing.
					if (code == (int) HardwareKeys.ButtonLeft && this.windowHandle.Equals(m.HWnd))
					{
						return true;
					}
					break;
				default:
					break;
			}

			return false;
		}
		#endregion

		#region Protected methods
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		#endregion

		#region Private methods
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panelMain = new System.Windows.Forms.Panel();
			this.panelBorder = new System.Windows.Forms.Panel();
			this.panelHeader = new System.Windows.Forms.Panel();
			this.labelHeader = new System.Windows.Forms.Label();
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.menuItemLeft = new System.Windows.Forms.MenuItem();
			this.menuItemRight = new System.Windows.Forms.MenuItem();
			this.menuItemHome = new System.Windows.Forms.MenuItem();
			this.menuItemSeparatorOne = new System.Windows.Forms.MenuItem();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			// 
			// panelMain
			// 
			this.panelMain.Controls.Add(this.panelBorder);
			this.panelMain.Controls.Add(this.panelHeader);
			this.panelMain.Size = new System.Drawing.Size(240, 252);
			// 
			// panelBorder
			// 
			this.panelBorder.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(64)), ((System.Byte)(64)));
			this.panelBorder.Location = new System.Drawing.Point(0, 22);
			this.panelBorder.Size = new System.Drawing.Size(240, 1);
			// 
			// panelHeader
			// 
			this.panelHeader.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(140)), ((System.Byte)(190)), ((System.Byte)(140)));
			this.panelHeader.Controls.Add(this.labelHeader);
			this.panelHeader.Size = new System.Drawing.Size(240, 22);
			// 
			// labelHeader
			// 
			this.labelHeader.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Bold);
			this.labelHeader.Location = new System.Drawing.Point(4, 4);
			this.labelHeader.Size = new System.Drawing.Size(234, 16);
			this.labelHeader.Text = "Summary (Synonym Test)";
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.Add(this.menuItemLeft);
			this.mainMenu.MenuItems.Add(this.menuItemRight);
			// 
			// menuItemLeft
			// 
			this.menuItemLeft.Text = "View Details";
			this.menuItemLeft.Click += new System.EventHandler(this.MenuItemLeft_Click);
			// 
			// menuItemRight
			// 
			this.menuItemRight.MenuItems.Add(this.menuItemHome);
			this.menuItemRight.MenuItems.Add(this.menuItemSeparatorOne);
			this.menuItemRight.MenuItems.Add(this.menuItemExit);
			this.menuItemRight.Text = "Menu";
			// 
			// menuItemHome
			// 
			this.menuItemHome.Text = "Home";
			this.menuItemHome.Click += new System.EventHandler(this.MenuItemHome_Click);
			// 
			// menuItemSeparatorOne
			// 
			this.menuItemSeparatorOne.Text = "-";
			// 
			// menuItemExit
			// 
			this.menuItemExit.Text = "Exit";
			this.menuItemExit.Click += new System.EventHandler(this.MenuItemExit_Click);
			// 
			// SummaryReport
			// 
			this.BackColor = System.Drawing.Color.Honeydew;
			this.ClientSize = new System.Drawing.Size(240, 289);
			this.Controls.Add(this.panelMain);
			this.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Bold);
			this.Menu = this.mainMenu;
			this.Text = "EnglishEdge";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SummaryReport_KeyDown);
			this.Load += new System.EventHandler(this.SummaryReport_Load);

		}
		#endregion

		private void GenerateReport()
		{
			// Counts are added to the test's existing TotalCorrect and TotalResponse, and nothing
			// here resets them. A question counts as correct when Answer equals Response, and a
			// Response of -1 counts as no response.
			foreach (Question question in test.QuestionList)
			{					
				if (question.Answer.Equals(question.Response))
				{
					test.TotalCorrect += 1;
				}

				if (!question.Response.Equals(-1))
				{
					test.TotalResponse += 1;
				}
			}
		}
		#endregion
		#endregion

		#region Events
		private void MenuItemExit_Click(object sender, System.EventArgs e)
		{
			try
			{
				Initializer.SavePreferencesToFile();
				Application.Exit();
			}
			catch{}
		}

		private void MenuItemLeft_Click(object sender, System.EventArgs e)
		{
			try
			{	
				// The detail form receives the same test instance that this summary tallied.
				WindowManager.Windows.NewWindow(new DetailReport(this.test));
				WindowManager.Windows.ShowWindow(CurrentWindow.DetailReport.ToString(), CurrentWindow.DetailReport);
			}
			catch{}
		}

		private void MenuItemHome_Click(object sender, System.EventArgs e)
		{
			try
			{
				WindowManager.Windows.CloseWindow(CurrentWindow.SummaryReport.ToString());
				WindowManager.Windows.ShowWindow(CurrentWindow.Home.ToString(), CurrentWindow.Home);
			}
			catch{}
		}

		private void SummaryReport_Load(object sender, System.EventArgs e)
		{
			try
			{
				// Totals are generated before FormatSummary so the HTML includes them. Any
				// exception is discarded, and the viewer then keeps its empty source.
				labelHeader.Text = "Summary (" + test.TestTitle + " Test)";
				this.GenerateReport();
				htmlViewer.Source = HTMLFormatter.FormatSummary(test);
			}
			catch{}
		}

		protected override void OnClosed(System.EventArgs e)
		{
			try
			{
				// Closing ends the test if one is set. Errors are discarded so that base.OnClosed
				// still runs.
				if (this.test != null)
				{
					this.test.EndTest();
				}
			}
			catch{}

			
			base.OnClosed (e);
		}

		private void SummaryReport_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// The Q check uses the flag from the previous key event, so Q exits only after an
			// earlier key-down with both Control and Shift held. Each key-down then sets or clears
			// the flag again.
			if (e.KeyCode == Keys.Q && this.controlKey)
			{
				Initializer.SavePreferencesToFile();
				Application.Exit();
			}

			if (e.Control && e.Shift)
			{
				this.controlKey = true;
			}
			else
			{
				this.controlKey = false;
			}
		}
		#endregion
	}
}
