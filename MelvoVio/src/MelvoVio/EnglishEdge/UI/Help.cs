/*
 * Displays the application's usage instructions as an HTML page inside a full-screen form. The
 * constructor adds the HTML viewer to the body panel after InitializeComponent, so it exists by
 * the time the Load handler fills it with BuildHelp and sizes it through
 * InputPanel_EnabledChanged. The same resize handler runs again whenever the soft keyboard is
 * enabled or disabled. Done closes the form, and a key sequence with Control and Shift held
 * followed by Q saves preferences and exits the application.
 */
namespace MelvoVio.EnglishEdge.UI {
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    using Microsoft.WindowsCE.Forms;
    using OpenNETCF.Windows.Forms;
    public class Help : System.Windows.Forms.Form {
        #region "Variables"
        private System.Windows.Forms.Panel panelBody;
        private System.Windows.Forms.Label labelHeader;
        private System.Windows.Forms.Panel panelHeader;
        private System.Windows.Forms.Panel panelRuler;
        /// <summary>
        /// Created in the constructor rather than in InitializeComponent, and placed below the
        /// 22-pixel header and its 1-pixel ruler at y = 23.
        /// </summary>
        private OpenNETCF.Windows.Forms.HTMLViewer htmlViewer;
        /// <summary>
        /// Records whether the previous key-down had both Control and Shift held; Help_KeyDown
        /// reads it before updating it.
        /// </summary>
        private bool controlKey = false;
        private MenuItem menuItemDone;
        private InputPanel inputPanel;
        private MainMenu mainMenu;
        #endregion
        #region "Constructor"
        public Help() {
            InitializeComponent();
            // Must follow InitializeComponent, because panelBody has to exist before the viewer is
            // added to it.
            htmlViewer = new HTMLViewer();
            panelBody.Controls.Add(htmlViewer);
            htmlViewer.BorderStyle = System.Windows.Forms.BorderStyle.None;
            htmlViewer.EnableClearType = true;
            htmlViewer.Location = new System.Drawing.Point(0, 23);
            htmlViewer.Size = new System.Drawing.Size(240, 245);
            htmlViewer.Source = String.Empty;
            htmlViewer.Text = "htmlViewer";
            htmlViewer.Url = string.Empty;
            this.Text = "EnglishEdge";
            
        }
        #endregion

        #region "Dispose"
        protected override void Dispose(bool disposing) {
            // The input panel is disposed here explicitly before the base form is disposed.
            inputPanel.Dispose();
            base.Dispose(disposing);
        }
        #endregion

        #region "User Defined Methods"
        /// <summary>
        /// The page is built as an inline string and assigned as the viewer's Source, so no file or
        /// URL is loaded.
        /// </summary>
        private void BuildHelp() {
            string HTML = @"
			<html>
				<body bgcolor=#F0FFF0 width='100%'>
					<font face='arial' size=4>
					<p align=center><b><font color=#8080FF size=6>EnglishEdge</font><b><br/>
						<font size=2>v3.0</font><br/>
						<font size=1 color=Red>Pocket PC Edition</font></p>
					<p><b>To revise words starting with a particular alphabet serially:</b>
						<font size=3>
							<table border=0 cellpadding=0 cellspacing=0>
								<tr><td valign=top width=10%>1.</td><td valign=top>From the main view, select mode: ‘FlashCards (Serial)’ and click 'Select'.</td></tr>
								<tr><td valign=top>2.</td><td valign=top>Enter the starting alphabet of the words you wish to revise.</td></tr>
								<tr><td valign=top>3.</td><td valign=top>Click ‘Start’ to start revising.</td></tr>
							</table>
						</font>
					</p>
					<hr>
					<p><b>To revise words starting with a particular alphabet randomly:</b>
						<font size=3>
						<br/>From the main view, select mode: ‘FlashCards (Random)’ and click 'Select'.
							<table border=0 cellpadding=0 cellspacing=0 style='left:4'>
								<tr><td valign=top><br/><b>To view the answer:</b><br/>Use the Action key</td></tr>
								<tr><td valign=top><br/><b>To view answers alongwith the word:</b><br/>Select 'Show Answers' from the menu.</td></tr>
								<tr><td valign=top><br/><b>To view the next word</b><br/>Select 'Next' or use the Right key</td></tr>								
								<tr><td valign=top><br/><b>To go to the previous word:</b><br/>Select 'Previous' from the 'Menu' or use the Left key.</td></tr>
								<tr><td><br/>Scroll using the Up and Down keys.</td></tr></tr>
							</table>
						</font>
					</p>
					<hr>
					<p><b>To take a test:</b>
						<font size=3>
							<table border=0 cellpadding=0 cellspacing=0>
								<tr><td valign=top width=10%>1.</td><td valign=top>Select a test (Antonym or Synonym) from the list of modes.</td></tr>
								<tr><td valign=top>2.</td><td valign=top>Select the required Timer Limit and the Question Limit before starting the test.</td></tr>
								<tr><td colspan=2>(Default settings are 'Timer Off', and 'Question Limit: 10')</td></tr>
							</table>
						</font>
					</p>
					<hr>
					<p><b>To add/remove words to MyList:</b><br/>
						<font size=3>
							While revising the words, to mark an important word, you can add the word to your list by selecting the 'Add to MyList' option under 'Menu' or by pressing 
							the '0' key. To remove the word, select 'Remove from MyList' from the 'Menu' or press the '0' key again.							
						</font>
					</p>
					<hr>
					<p><b>To revise marked words:</b><br>
						<font size=3>
							From the main view, select mode: 'MyList' and click 'Select'.
						</font>
					</p>
					<hr>
					<p><b>To remove a word from MyList:</b><br>
						<font size=3>
							Select ‘Remove’ from the 'Menu'. You can also remove all the words in MyList by selecting 'Remove All' from the 'Menu'.
						</font>
					</p>
					<p>To go back to the main view from any view, select 'Home' from 'Menu'.</p>
					</font>
				</body>
			</html>";

            htmlViewer.Source = HTML;

        }
        #endregion
        #region "Windows Form Designer generated code"
        private void InitializeComponent() {
            this.mainMenu = new MainMenu();
            this.menuItemDone = new System.Windows.Forms.MenuItem();
            this.panelBody = new System.Windows.Forms.Panel();
            this.panelRuler = new System.Windows.Forms.Panel();
            this.panelHeader = new System.Windows.Forms.Panel();
            this.labelHeader = new System.Windows.Forms.Label();
            this.inputPanel = new Microsoft.WindowsCE.Forms.InputPanel();
            this.mainMenu.MenuItems.Add(this.menuItemDone);
            this.menuItemDone.Text = "Done";
            this.menuItemDone.Click += new System.EventHandler(this.menuItemDone_Click);
            this.panelBody.BackColor = Color.Honeydew;
            this.panelBody.Controls.Add(this.panelRuler);
            this.panelBody.Controls.Add(this.panelHeader);
            this.panelBody.Size = new System.Drawing.Size(240, 272);
            this.panelRuler.BackColor = System.Drawing.Color.Black;
            this.panelRuler.Location = new System.Drawing.Point(0, 22);
            this.panelRuler.Size = new System.Drawing.Size(240, 1);
            this.panelHeader.BackColor = System.Drawing.Color.FromArgb(((System.Int32)(140)), ((System.Int32)(190)), ((System.Int32)(140)));
            this.panelHeader.Controls.Add(this.labelHeader);
            this.panelHeader.Size = new System.Drawing.Size(240, 22);
            this.labelHeader.Font = new System.Drawing.Font("Nina", ((System.Single)(9f)), System.Drawing.FontStyle.Bold);
            this.labelHeader.Location = new System.Drawing.Point(4, 4);
            this.labelHeader.Size = new System.Drawing.Size(234, 22);
            this.labelHeader.Text = "Help";
            this.inputPanel.EnabledChanged += new System.EventHandler(this.InputPanel_EnabledChanged);
            this.ClientSize = new System.Drawing.Size(240, 289);
            this.Controls.Add(this.panelBody);
            this.Menu = this.mainMenu;
            this.Text = "EnglishEdge";
            this.KeyDown += new KeyEventHandler(Help_KeyDown);
            this.Load += new System.EventHandler(this.Help_Load);
        }
        #endregion


        private void menuItemDone_Click(object sender, System.EventArgs e) {
            try {
                this.Close();
            }
            catch {
            }
        }

        private void Help_Load(object sender, System.EventArgs e) {
            try {
                BuildHelp();
                // Called directly with null arguments, which the handler never reads, so the
                // viewer is sized for the current keyboard state before the form is first shown.
                InputPanel_EnabledChanged(null, null);
            } catch {
                // If building or sizing the page throws, the form closes rather than showing a
                // blank viewer.
                this.Close();
            }
        }
        private void InputPanel_EnabledChanged(object sender, System.EventArgs e) {
            try {
                // Starts from the screen area left visible by the soft keyboard. The margin taken
                // off is 30 pixels when the keyboard is disabled and 5 when it is enabled.
                Rectangle rect = inputPanel.VisibleDesktop;
                if(inputPanel.Enabled.Equals(false)) {
                    rect.Height = rect.Height - 30;
                }
                else {
                    rect.Height = rect.Height - 5;
                }

                htmlViewer.Height = rect.Height;
                // The final height also drops the header offset and another 18 pixels. For
                // example, a visible height of 268 with the keyboard disabled gives 268 − 30 =
                // 238, then 238 − 0 − 18 = 220, since panelHeader has no location set and so sits
                // at Top 0.
                htmlViewer.Height = htmlViewer.Height - panelHeader.Top - 18;
            }
            catch {
            }
        }
        private void Help_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
            // Q is tested before controlKey is updated, so it uses the state left by the key-down
            // before it. Holding Control and Shift, then pressing Q, takes this branch.
            if(e.KeyCode == Keys.Q && controlKey) {
                Initializer.SavePreferencesToFile();
                Application.Exit();
            }

            // Each key-down overwrites the flag, so any key pressed without both modifiers held
            // clears it.
            if(e.Control && e.Shift) {
                controlKey = true;
            } else {
                controlKey = false;
            }
        }
    }
}
