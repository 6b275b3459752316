/*
 * Runs one timed or untimed multiple-choice test on a small-screen form. A settings panel picks a
 * timer and a question count, then each Submit fetches the next question and renders its options
 * as HTML hot spots; those hot spots and the digit keys both record the selected answer. The
 * nested TestState owns the test object and a threading timer whose ticks are marshalled back to
 * the form through Invoke. It also starts background threads that buffer questions ahead of the
 * user. Those threads and the UI share the test object under locks on it and on two string flags,
 * and InitializeTest must run before any fetch.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using MelvoVio.EnglishEdge.API;
using MelvoVio.EnglishEdge.OM;
using Message = Microsoft.WindowsCE.Forms.Message;
using Timer = System.Threading.Timer;

namespace MelvoVio.EnglishEdge.UI
{
	public class Test : Form, IMessageFilter
	{
        #region Designer Code
        private MainMenu mainMenu;
        private MenuItem menuItemLeft;
        private MenuItem menuItemRight;
        private MenuItem menuItemEndTest;
        private MenuItem menuItemExit;
        private MenuItem menuItemSeparator;
        private Panel panelHeader;
        private Label labelHeader;
        private Panel panelRuler;
        private Panel panelBody;
        private global::OpenNETCF.Windows.Forms.HTMLViewer htmlViewer;
        private Panel panelTest;
        private Panel panelSettings;
        private Label labelTimer;
        private Label labelQuestionNumber;
        #endregion

        /// <summary>
        /// Handle of this form, compared with the target of WM_HOTKEY so that only a Power hot key
        /// aimed at this form is swallowed.
        /// </summary>
        IntPtr windowHandle = IntPtr.Zero;
        private Label labelSettings;
		private Label labelQuestion;
        private PictureBox pictureBoxTimer;
		private Label labelAnswerTitle;
		private Label labelAnswerValue;
		private Label labelTestFinished;
        private Panel panelTestFinishedBorder;
        private Panel panelTestFinished;
        private Panel panelTop;
        private Panel panelBottom;
        /// <summary>
        /// Created in the constructor and read by every handler, so no handler may run before
        /// construction finishes.
        /// </summary>
        TestState stateBag = null;
        /// <summary>
        /// Last key code seen by PreFilterMessage; used with controlKey to recognise the Ctrl and
        /// Shift pair that arms Ctrl+Shift+Q.
        /// </summary>
        private int keyValue;
        private Label labelTimerSettings;
        private ComboBox comboBoxTimerSettings;
        private ComboBox comboBoxQuestionsSettings;
        private Label labelQuestionsSettings;
        /// <summary>
        /// Set once Ctrl and Shift are pressed one right after the other, in either order; other
        /// keys leave it set, and a Ctrl or Shift that does not follow the other clears it.
        /// </summary>
        private bool controlKey = false;
        /// <summary>
        /// Set during the single automatic retry in FillNextQuestion, so a second null result
        /// returns instead of retrying again.
        /// </summary>
        private bool retryingFetch = false;

        public Test(TestType testType)
		{
			InitializeComponent();

            // The viewer sits at y 38 with height 102, filling exactly the gap in panelTest
            // between labelQuestion (20 + 18) and panelBottom at y 140.
            this.htmlViewer = new OpenNETCF.Windows.Forms.HTMLViewer();
            this.panelTest.Controls.Add(this.htmlViewer);
            this.htmlViewer.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.htmlViewer.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Bold);
            this.htmlViewer.Location = new System.Drawing.Point(0, 38);
            this.htmlViewer.Size = new System.Drawing.Size(240, 102);
            this.htmlViewer.Source = string.Empty;
            this.htmlViewer.Text = "htmlViewer";
            this.htmlViewer.Url = string.Empty;
            this.htmlViewer.HotSpotClick += new OpenNETCF.Windows.Forms.HTMLViewer.HotSpotClickEventHandler(this.HtmlViewer_HotSpotClick);
            this.htmlViewer.EnableClearType = true;

            // initialize test
            stateBag = new TestState(new MelvoVio.EnglishEdge.OM.Test(testType), this);

            // Fills the timer and question choices and turns the left soft key into Start;
            // MenuItemLeft_Click tests that text to recognise the first press.
            ShowTestSettings();

            labelHeader.Text = testType.ToString() + " Test";
            // Both handlers are assigned before anything can raise them: the timer callback and
            // GetNextQuestion call them through Invoke.
            stateBag.TimerTickEvent = new System.EventHandler(this.OnTimerTick);
            stateBag.TestFinishedEvent = new System.EventHandler(this.OnTestFinished);

            // Starts the first buffering thread and creates the timer idle; this must come before
            // any fetch, because GetNextQuestion changes the timer before its try block.
            stateBag.InitializeTest();

            WindowManager.Windows.CloseWindow("SummaryReport");
            WindowManager.Windows.CloseWindow("DetailReport");

            #region Hardware Buttons
            // Registers this form as a message filter so PreFilterMessage sees hardware-button and
            // key messages.
            windowHandle = Smartphone.GetControlHandle(this);
            ApplicationEx.AddMessageHandler(this);
            #endregion

            this.Text = "EnglishEdge";
		}

		protected override void Dispose( bool disposing )
		{
            // TestState.Dispose may already have run from EndTest or Exit; a repeated call fails
            // inside its own try and is absorbed there.
            stateBag.Dispose();
			
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Test));
            this.mainMenu = new System.Windows.Forms.MainMenu();
            this.menuItemLeft = new System.Windows.Forms.MenuItem();
            this.menuItemRight = new System.Windows.Forms.MenuItem();
            this.menuItemEndTest = new System.Windows.Forms.MenuItem();
            this.menuItemSeparator = new System.Windows.Forms.MenuItem();
            this.menuItemExit = new System.Windows.Forms.MenuItem();
            this.panelHeader = new System.Windows.Forms.Panel();
            this.labelHeader = new System.Windows.Forms.Label();
            this.panelRuler = new System.Windows.Forms.Panel();
            this.panelBody = new System.Windows.Forms.Panel();
            this.panelTest = new System.Windows.Forms.Panel();
            this.labelQuestion = new System.Windows.Forms.Label();
            this.panelTop = new System.Windows.Forms.Panel();
            this.pictureBoxTimer = new System.Windows.Forms.PictureBox();
            this.labelTimer = new System.Windows.Forms.Label();
            this.labelQuestionNumber = new System.Windows.Forms.Label();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.labelAnswerTitle = new System.Windows.Forms.Label();
            this.labelAnswerValue = new System.Windows.Forms.Label();
            this.labelTimerSettings = new System.Windows.Forms.Label();
            this.panelSettings = new System.Windows.Forms.Panel();
            this.labelSettings = new System.Windows.Forms.Label();
            this.panelTestFinishedBorder = new System.Windows.Forms.Panel();
            this.panelTestFinished = new System.Windows.Forms.Panel();
            this.labelTestFinished = new System.Windows.Forms.Label();
            this.labelQuestionsSettings = new System.Windows.Forms.Label();
            this.comboBoxTimerSettings = new System.Windows.Forms.ComboBox();
            this.comboBoxQuestionsSettings = new System.Windows.Forms.ComboBox();
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.Add(this.menuItemLeft);
            this.mainMenu.MenuItems.Add(this.menuItemRight);
            // 
            // menuItemLeft
            // 
            this.menuItemLeft.Text = "Submit";
            this.menuItemLeft.Click += new System.EventHandler(this.MenuItemLeft_Click);
            // 
            // menuItemRight
            // 
            this.menuItemRight.MenuItems.Add(this.menuItemEndTest);
            this.menuItemRight.MenuItems.Add(this.menuItemSeparator);
            this.menuItemRight.MenuItems.Add(this.menuItemExit);
            this.menuItemRight.Text = "Menu";
            // 
            // menuItemEndTest
            // 
            this.menuItemEndTest.Text = "Cancel Test";
            this.menuItemEndTest.Click += new System.EventHandler(this.MenuItemEndTest_Click);
            // 
            // menuItemSeparator
            // 
            this.menuItemSeparator.Text = "-";
            // 
            // menuItemExit
            // 
            this.menuItemExit.Text = "Exit";
            this.menuItemExit.Click += new System.EventHandler(this.MenuItemExit_Click);
            // 
            // panelHeader
            // 
            this.panelHeader.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(140)))), ((int)(((byte)(190)))), ((int)(((byte)(140)))));
            this.panelHeader.Controls.Add(this.labelHeader);
            this.panelHeader.Size = new System.Drawing.Size(240, 22);
            // 
            // labelHeader
            // 
            this.labelHeader.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Bold);
            this.labelHeader.Location = new System.Drawing.Point(4, 4);
            this.labelHeader.Size = new System.Drawing.Size(234, 16);
            this.labelHeader.Text = "Test Title";
            // 
            // panelRuler
            // 
            this.panelRuler.BackColor = System.Drawing.Color.Black;
            this.panelRuler.Location = new System.Drawing.Point(0, 22);
            this.panelRuler.Size = new System.Drawing.Size(240, 1);
            // 
            // panelBody
            // 
            this.panelBody.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(255)))), ((int)(((byte)(240)))));
            this.panelBody.Controls.Add(this.panelHeader);
            this.panelBody.Controls.Add(this.panelRuler);
            this.panelBody.Controls.Add(this.panelTest);
            this.panelBody.Controls.Add(this.panelSettings);
            this.panelBody.Controls.Add(this.panelTestFinishedBorder);
            this.panelBody.Size = new System.Drawing.Size(240, 282);
            // 
            // panelTest
            // 
            this.panelTest.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(210)))), ((int)(((byte)(242)))), ((int)(((byte)(164)))));
            this.panelTest.Controls.Add(this.labelQuestion);
            this.panelTest.Controls.Add(this.panelTop);
            this.panelTest.Controls.Add(this.panelBottom);
            this.panelTest.Location = new System.Drawing.Point(0, 23);
            this.panelTest.Size = new System.Drawing.Size(240, 158);
            this.panelTest.Visible = false;
            // 
            // labelQuestion
            // 
            this.labelQuestion.Font = new System.Drawing.Font("Nina", 10F, System.Drawing.FontStyle.Bold);
            this.labelQuestion.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(0)))), ((int)(((byte)(64)))));
            this.labelQuestion.Location = new System.Drawing.Point(6, 20);
            this.labelQuestion.Size = new System.Drawing.Size(232, 18);
            this.labelQuestion.Text = "Question";
            // 
            // panelTop
            // 
            this.panelTop.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(237)))), ((int)(((byte)(220)))));
            this.panelTop.Controls.Add(this.pictureBoxTimer);
            this.panelTop.Controls.Add(this.labelTimer);
            this.panelTop.Controls.Add(this.labelQuestionNumber);
            this.panelTop.Size = new System.Drawing.Size(240, 20);
            // 
            // pictureBoxTimer
            // 
            this.pictureBoxTimer.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxTimer.Image")));
            this.pictureBoxTimer.Location = new System.Drawing.Point(6, 1);
            this.pictureBoxTimer.Size = new System.Drawing.Size(18, 18);
            // 
            // labelTimer
            // 
            this.labelTimer.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Bold);
            this.labelTimer.Location = new System.Drawing.Point(20, 2);
            this.labelTimer.Size = new System.Drawing.Size(66, 16);
            this.labelTimer.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // labelQuestionNumber
            // 
            this.labelQuestionNumber.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Bold);
            this.labelQuestionNumber.Location = new System.Drawing.Point(152, 2);
            this.labelQuestionNumber.Size = new System.Drawing.Size(84, 16);
            this.labelQuestionNumber.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // panelBottom
            // 
            this.panelBottom.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(237)))), ((int)(((byte)(220)))));
            this.panelBottom.Controls.Add(this.labelAnswerTitle);
            this.panelBottom.Controls.Add(this.labelAnswerValue);
            this.panelBottom.Location = new System.Drawing.Point(0, 140);
            this.panelBottom.Size = new System.Drawing.Size(240, 18);
            // 
            // labelAnswerTitle
            // 
            this.labelAnswerTitle.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Regular);
            this.labelAnswerTitle.ForeColor = System.Drawing.Color.Crimson;
            this.labelAnswerTitle.Location = new System.Drawing.Point(48, 2);
            this.labelAnswerTitle.Size = new System.Drawing.Size(50, 16);
            this.labelAnswerTitle.Text = "Selected: ";
            // 
            // labelAnswerValue
            // 
            this.labelAnswerValue.Font = new System.Drawing.Font("Nina", 10F, System.Drawing.FontStyle.Bold);
            this.labelAnswerValue.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(0)))), ((int)(((byte)(64)))));
            this.labelAnswerValue.Location = new System.Drawing.Point(108, 1);
            this.labelAnswerValue.Size = new System.Drawing.Size(40, 16);
            this.labelAnswerValue.Text = "None";
            // 
            // labelTimerSettings
            // 
            this.labelTimerSettings.Font = new System.Drawing.Font("Nina", 10F, System.Drawing.FontStyle.Regular);
            this.labelTimerSettings.Location = new System.Drawing.Point(45, 65);
            this.labelTimerSettings.Size = new System.Drawing.Size(65, 24);
            this.labelTimerSettings.Text = "Timer:";
            // 
            // panelSettings
            // 
            this.panelSettings.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(255)))), ((int)(((byte)(240)))));
            this.panelSettings.Controls.Add(this.labelSettings);
            this.panelSettings.Controls.Add(this.comboBoxQuestionsSettings);
            this.panelSettings.Controls.Add(this.comboBoxTimerSettings);
            this.panelSettings.Controls.Add(this.labelQuestionsSettings);
            this.panelSettings.Controls.Add(this.labelTimerSettings);
            this.panelSettings.Location = new System.Drawing.Point(0, 23);
            this.panelSettings.Size = new System.Drawing.Size(240, 158);
            // 
            // labelSettings
            // 
            this.labelSettings.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Bold);
            this.labelSettings.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(0)))), ((int)(((byte)(64)))));
            this.labelSettings.Location = new System.Drawing.Point(45, 44);
            this.labelSettings.Size = new System.Drawing.Size(154, 16);
            this.labelSettings.Text = "Test Settings:";
            // 
            // panelTestFinishedBorder
            // 
            this.panelTestFinishedBorder.BackColor = System.Drawing.Color.Black;
            this.panelTestFinishedBorder.Controls.Add(this.panelTestFinished);
            this.panelTestFinishedBorder.Location = new System.Drawing.Point(62, 90);
            this.panelTestFinishedBorder.Size = new System.Drawing.Size(116, 24);
            // 
            // panelTestFinished
            // 
            this.panelTestFinished.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(255)))), ((int)(((byte)(240)))));
            this.panelTestFinished.Controls.Add(this.labelTestFinished);
            this.panelTestFinished.Location = new System.Drawing.Point(1, 1);
            this.panelTestFinished.Size = new System.Drawing.Size(114, 22);
            // 
            // labelTestFinished
            // 
            this.labelTestFinished.ForeColor = System.Drawing.Color.Red;
            this.labelTestFinished.Location = new System.Drawing.Point(1, 3);
            this.labelTestFinished.Size = new System.Drawing.Size(114, 18);
            this.labelTestFinished.Text = "Test Finished";
            this.labelTestFinished.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // labelQuestionsSettings
            // 
            this.labelQuestionsSettings.Font = new System.Drawing.Font("Nina", 10F, System.Drawing.FontStyle.Regular);
            this.labelQuestionsSettings.Location = new System.Drawing.Point(45, 94);
            this.labelQuestionsSettings.Size = new System.Drawing.Size(65, 20);
            this.labelQuestionsSettings.Text = "Questions:";
            // 
            // comboBoxTimerSettings
            // 
            this.comboBoxTimerSettings.Font = new System.Drawing.Font("Nina", 10F, System.Drawing.FontStyle.Regular);
            this.comboBoxTimerSettings.Location = new System.Drawing.Point(115, 65);
            // 
            // comboBoxQuestionsSettings
            // 
            this.comboBoxQuestionsSettings.Font = new System.Drawing.Font("Nina", 10F, System.Drawing.FontStyle.Regular);
            this.comboBoxQuestionsSettings.Location = new System.Drawing.Point(115, 94);
            // 
            // Test
            // 
            this.ClientSize = new System.Drawing.Size(240, 289);
            this.ControlBox = false;
            this.Controls.Add(this.panelBody);
            this.Menu = this.mainMenu;
            this.Text = "EnglishEdge";
            this.GotFocus += new System.EventHandler(this.Test_GotFocus);
            this.Load += new System.EventHandler(this.Test_Load);

        }
		#endregion

        /// <summary>
        /// Timer choices are "Off" followed by each multiple of the increment up to the maximum,
        /// labelled " Mins"; question choices are the bare multiples. Selecting item 0 in each
        /// makes the default no timer and the smallest count.
        /// </summary>
        private void ShowTestSettings()
        {
            comboBoxTimerSettings.Items.Add("Off");
            for (int iLoop = Global.TestTimerIncrement; iLoop <= Global.MaxTestTimer; iLoop += Global.TestTimerIncrement)
            {
                comboBoxTimerSettings.Items.Add(iLoop.ToString() + " Mins");
            }
            for (int iLoop = Global.TestQuestionsIncrement; iLoop <= Global.MaxTestQuestions; iLoop += Global.TestQuestionsIncrement)
            {
                comboBoxQuestionsSettings.Items.Add(iLoop.ToString());
            }
            comboBoxTimerSettings.SelectedItem = comboBoxTimerSettings.Items[0];
            comboBoxQuestionsSettings.SelectedItem = comboBoxQuestionsSettings.Items[0];
            menuItemLeft.Text = "Start";
        }
        /// <summary>
        /// Submit is disabled during the fetch so a second press cannot fetch again, and DoEvents
        /// lets the disabled state paint. A null question means the limit was reached or the fetch
        /// failed. A failed fetch is tried once more; after that Submit is left to the user, so a
        /// fetch that always fails does not recurse without end.
        /// </summary>
        private void FillNextQuestion()
        {   
            menuItemLeft.Enabled = false;
            ApplicationEx.DoEvents();
            Question question = stateBag.GetNextQuestion();
            menuItemLeft.Enabled = true;
            if (question != null)
            {
                this.labelQuestionNumber.Text = "Q: " + question.CardId.ToString() + "/" + stateBag.QuestionLimit.ToString();
                this.labelQuestion.Text = question.Text;
                this.labelAnswerValue.Text = "None";
                this.htmlViewer.Source = HTMLFormatter.FormatQuestion(question.Text, question.Options);
            }
            else if (!retryingFetch)
            {
                retryingFetch = true;
                // The retry goes through MenuItemLeft_Click, which re-applies the settings if the
                // key still reads Start.
                this.MenuItemLeft_Click(null, null);
                retryingFetch = false;
            }
        }
        /// <summary>
        /// Values outside 1..CurrentOptionCount, including the 0 sent by the 0 key, are ignored, so
        /// the shown and stored answer keep their last value. CurrentOptionCount needs a fetched
        /// question.
        /// </summary>
        private void SetAnswer(int answer)
        {
            if (answer > 0 && answer <= stateBag.CurrentOptionCount)
            {
                labelAnswerValue.Text = answer.ToString();
                stateBag.Response = answer;
            }
        }
        /// <summary>
        /// "Off" leaves TestDuration unset. Otherwise the label has no lowercase 'm', so its first
        /// two characters are taken: "10 Mins" gives "10", and "5 Mins" gives "5 ", which
        /// Convert.ToInt32 accepts because trailing white space is allowed.
        /// </summary>
        private void ApplyTestSettings()
        {
            if (comboBoxTimerSettings.SelectedItem.ToString() != "Off")
            {
                string sValue = comboBoxTimerSettings.SelectedItem.ToString();
                sValue = sValue.Substring(0, sValue.IndexOf('m') == -1 ? 2 : sValue.IndexOf('m'));
                stateBag.TestDuration = Convert.ToInt32(sValue);
            }
            stateBag.QuestionLimit = Convert.ToInt32(comboBoxQuestionsSettings.SelectedItem.ToString());
        }
        /// <summary>
        /// The finished notice lies inside the area the test and settings panels cover, so sending
        /// it back hides it until OnTestFinished brings it to front.
        /// </summary>
        private void Test_Load(object sender, System.EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.Default;
                panelTestFinishedBorder.SendToBack();
            }
            catch { }

        }
        /// <summary>
        /// Acts as both Start and Submit, and is also called with null arguments for the retry. On
        /// Start the settings are applied before the first fetch, so the limit and duration are in
        /// force. Only after the fetch is the test panel shown and StartTest called, which marks
        /// the test running. Any exception is swallowed.
        /// </summary>
        private void MenuItemLeft_Click(object sender, System.EventArgs e)
		{
            try
            {
                if (menuItemLeft.Text == "Start")
                {
                    ApplyTestSettings();
                }
                
                FillNextQuestion();
                
                if (menuItemLeft.Text == "Start")
                {
                    menuItemLeft.Text = "Submit";
                    menuItemEndTest.Text = "End Test";
                    ApplicationEx.DoEvents();
                    panelTest.Show();
                    htmlViewer.Focus();
                    panelSettings.Hide();
                    stateBag.StartTest();
                }
            }
            catch { }
		}

        /// <summary>
        /// End Test and Cancel Test share OnTestFinished; the item's text tells that handler which
        /// notice to show.
        /// </summary>
        private void MenuItemEndTest_Click(object sender, System.EventArgs e)
        {
            try
            {
                this.OnTestFinished(sender, e);
            }
            catch { }
        }

        /// <summary>
        /// Also reached by Ctrl+Shift+Q. Disposing the state first stops the timer and the
        /// buffering threads before preferences are saved and the application exits.
        /// </summary>
        private void MenuItemExit_Click(object sender, System.EventArgs e)
        {
            try
            {
                WindowManager.Windows.CurrentWindow = CurrentWindow.None;
                stateBag.Dispose();
                ApplicationEx.DoEvents();
                // Saved as every other Exit does, so the last card and My List are kept.
                Initializer.SavePreferencesToFile();
                Application.Exit();
            }
            catch { }
        }

        /// <summary>
        /// Runs on the UI thread, through Invoke from TestState.OnTimerTick, and shows the
        /// formatted clock.
        /// </summary>
        private void OnTimerTick(object sender, System.EventArgs e)
        {
            try
            {
                labelTimer.Text = stateBag.TimeLeft;
            }
            catch { }
        }

        /// <summary>
        /// Reached when the question limit is hit in GetNextQuestion, when a timed clock reaches
        /// zero, or from the menu. Both soft keys are disabled first, so nothing can fetch or end
        /// the test again while the notice shows. The item still reading "Cancel Test" means the
        /// Start step never renamed it. The notice is painted with DoEvents and held for 1.5
        /// seconds under the wait cursor before the test is ended.
        /// </summary>
        private void OnTestFinished(object sender, System.EventArgs e)
        {
            try
            {
                stateBag.StopTest();
                menuItemLeft.Enabled = false;
                menuItemRight.Enabled = false;
                
                if (menuItemEndTest.Text != "Cancel Test")
                    labelTestFinished.Text = "Test Over!";
                else
                    labelTestFinished.Text = "Test Cancelled!";

                panelTestFinishedBorder.BringToFront();
                ApplicationEx.DoEvents();
                Cursor.Current = Cursors.WaitCursor;

                Thread.Sleep(1500);
                Cursor.Current = Cursors.Default;

                MelvoVio.EnglishEdge.OM.Test test = stateBag.EndTest();
                // A summary is shown only if at least one question was fetched; it ends the test
                // when it closes. Without one the test ends here, which frees its word files for
                // the next test. The form closes either way.
                if (test != null)
                    if (test.CurrentQuestionNumber != 0)
                    {
                        WindowManager.Windows.NewWindow(new SummaryReport(test));
                        WindowManager.Windows.ShowWindow("SummaryReport", CurrentWindow.SummaryReport);
                    }
                    else
                        test.EndTest();

                WindowManager.Windows.CloseWindow("Test");
            }
            catch { }
        }

        /// <summary>
        /// e.Url is the hot spot's link target; a non-numeric target makes Convert throw, and the
        /// catch drops the click.
        /// </summary>
        private void HtmlViewer_HotSpotClick(object sender, OpenNETCF.Windows.Forms.HotSpotClickEventArgs e)
        {
            try
            {
                SetAnswer(Convert.ToInt32(e.Url));
            }
            catch { }
        }

        /// <summary>
        /// Restarts the tick half a second after focus returns, undoing the pause set by the
        /// AppLauncher key; this applies only while the test is marked running.
        /// </summary>
        private void Test_GotFocus(object sender, EventArgs e)
        {
            try
            {
                if(stateBag.TestRunning)
                    stateBag.ResumeTest();
            }
            catch { }
        }

		#region IMessageFilter Members

		/// <summary>
		/// Returning true swallows the message before the form's controls see it; returning false
		/// lets it through.
		/// </summary>
		public bool PreFilterMessage(ref Message m)
		{
            switch ((WindowMessage)m.Msg)
            {
                // A close message stops and ends the test without a summary, then closes the form.
                case WindowMessage.WM_CLOSE:
                    stateBag.StopTest();
                    stateBag.EndTest();
                    WindowManager.Windows.CloseWindow("Test");
                    break;
                // On hibernation the form is closed only when it is not the current window.
                case WindowMessage.WM_HIBERNATE:
                    if (WindowManager.Windows.CurrentWindow != CurrentWindow.Test)
                    {
                        WindowManager.Windows.CloseWindow("Test");
                    }
                    break;
                case WindowMessage.WM_HOTKEY:
                    // During a running test on this window, AppLauncher pauses the clock and is
                    // swallowed; Test_GotFocus later resumes it.
                    if (m.WParam.ToInt32() == (int)HotKeyIdentifier.Power && windowHandle.Equals(m.HWnd))
                        return true;
                    else if (m.WParam.ToInt32() == (int)HotKeyIdentifier.AppLauncher
                                        && WindowManager.Windows.CurrentWindow == CurrentWindow.Test && stateBag.TestRunning)
                    {
                        stateBag.PauseTest();
                        return true;
                    }
                    break;
                case WindowMessage.WM_KEYFIRST:
                    try
                    {
                        // Trace: Ctrl with no Shift before it stores Ctrl in keyValue; a following
                        // Shift finds Ctrl there and sets controlKey. Shift then Ctrl arms it the
                        // same way, and any later Q calls Exit.
                        if (m.WParam.ToInt32() == (int)Keys.ControlKey)
                        {
                            if (keyValue == (int)Keys.ShiftKey)
                                controlKey = true;
                            else
                            {
                                keyValue = m.WParam.ToInt32();
                                controlKey = false;
                            }
                        }

                        if (m.WParam.ToInt32() == (int)Keys.ShiftKey)
                        {
                            if (keyValue == (int)Keys.ControlKey)
                                controlKey = true;
                            else
                            {
                                keyValue = m.WParam.ToInt32();
                                controlKey = false;
                            }
                        }
                        else
                        {
                            keyValue = m.WParam.ToInt32();
                            if (keyValue == (int)Keys.Q && controlKey == true)
                                MenuItemExit_Click(null, null);
                        }

                        // Digit keys answer only on the test window while the test runs, and each
                        // digit is swallowed even when SetAnswer rejects it. Before the start,
                        // Left and Right are swallowed instead.
                        if (WindowManager.Windows.CurrentWindow == CurrentWindow.Test)
                        {
                            if (m.WParam.ToInt32() != ((int)HotKeyIdentifier.Power))
                            {
                                if (stateBag.TestRunning)
                                {
                                    switch ((Keys)m.WParam.ToInt32())
                                    {
                                        case Keys.D1:
                                            this.SetAnswer(1);
                                            return true;
                                        case Keys.D2:
                                            this.SetAnswer(2);
                                            return true;
                                        case Keys.D3:
                                            this.SetAnswer(3);
                                            return true;
                                        case Keys.D4:
                                            this.SetAnswer(4);
                                            return true;
                                        case Keys.D5:
                                            this.SetAnswer(5);
                                            return true;
                                        case Keys.D6:
                                            this.SetAnswer(6);
                                            return true;
                                        case Keys.D7:
                                            this.SetAnswer(7);
                                            return true;
                                        case Keys.D8:
                                            this.SetAnswer(8);
                                            return true;
                                        case Keys.D9:
                                            this.SetAnswer(9);
                                            return true;
                                        case Keys.D0:
                                            this.SetAnswer(0);
                                            return true;
                                    }
                                }
                                else
                                {
                                    switch ((Keys)m.WParam.ToInt32())
                                    {
                                        case Keys.Right:
                                            return true;
                                        case Keys.Left:
                                            return true;
                                    }
                                }
                            }
                        }

                    }
                    catch { }
                    break;
            }
            return false;
        }

		#endregion

        #region class TestState
        /// <summary>
        /// threadAbortRequest is empty before StartTest, "false" while running, and "true" after
        /// StopTest or Dispose. TestRunning is true only for "false", while filler threads stop
        /// only on "true", so buffering also proceeds during the settings screen.
        /// </summary>
        private class TestState : IDisposable
        {
            private Timer timer = null;
            private Test parent = null;
            private MelvoVio.EnglishEdge.OM.Test test = null;
            private MelvoVio.EnglishEdge.OM.Question currentQuestion = null;
            /// <summary>
            /// One filler run adds at most bufferSize + 1 questions, because its loop runs from 0
            /// to bufferSize inclusive: 6 with the value 5.
            /// </summary>
            private int bufferSize = 5;
            /// <summary>
            /// A new filler starts once the buffered questions not yet shown fall to this count or
            /// below.
            /// </summary>
            private int bufferThreshold = 2;
            private string threadAbortRequest = string.Empty;
            /// <summary>
            /// Seconds on the clock, counting down for a timed test and up otherwise; the
            /// TestDuration setter sets the starting value.
            /// </summary>
            private int timeLeft = 0;
            private System.EventHandler timerTickEvent = null;
            private System.EventHandler testFinishedEvent = null;
            /// <summary>
            /// Set to "true" while a tick is being handled, so an overlapping tick returns without
            /// invoking the form.
            /// </summary>
            private string timerTicking = string.Empty;

            /// <summary>
            /// Minutes outside, seconds inside the test. The setter starts timeLeft one second
            /// above the duration because each tick changes it before display: 10 gives 601, so the
            /// first tick shows 10:00. Zero gives -1, so an upward count first shows 00:00.
            /// </summary>
            public int TestDuration
            {
                get
                {
                    return (test.Duration / 60);
                }
                set
                {
                    test.Duration = (value * 60);
                    if (value != 0)
                        this.timeLeft = (value * 60) + 1;
                    else
                        this.timeLeft = (value - 1);
                }
            }
            public int QuestionLimit
            {
                get
                {
                    return test.QuestionLimit;
                }
                set
                {
                    test.QuestionLimit = value;
                }
            }
            public System.EventHandler TimerTickEvent
            {
                set
                {
                    this.timerTickEvent = value;
                }
            }
            public System.EventHandler TestFinishedEvent
            {
                set
                {
                    this.testFinishedEvent = value;
                }
            }
            /// <summary>
            /// Shows mm:ss, or hh:mm:ss from one hour up: 3725 seconds gives "01:02:05" and 125
            /// gives "02:05".
            /// </summary>
            public string TimeLeft
            {
                get
                {
                    int hour = timeLeft / 3600;
                    int minute = (timeLeft / 60) % 60;
                    int second = timeLeft % 60;

                    if (hour != 0)
                    {
                        return hour.ToString("00") + ":" + minute.ToString("00") + ":" 
                                                    + ((second < 10) ? "0" + second.ToString() : second.ToString());
                    }
                    else
                    {
                        return ((minute < 10) ? "0" + minute.ToString() : minute.ToString()) + ":"
                             + ((second < 10) ? "0" + second.ToString() : second.ToString());
                    }
                }
            }
            /// <summary>
            /// Same formatting as TimeLeft, applied to the test's recorded TimeTaken.
            /// </summary>
            public string TimeTaken
            {
                get
                {
                    int timeTaken = test.TimeTaken;
                    int hour = timeTaken / 3600;
                    int minute = (timeTaken / 60) % 60;
                    int second = timeTaken % 60;

                    if (hour != 0)
                    {
                        return hour.ToString("00") + ":" + minute.ToString("00") + ":"
                                                    + ((second < 10) ? "0" + second.ToString() : second.ToString());
                    }
                    else
                    {
                        return ((minute < 10) ? "0" + minute.ToString() : minute.ToString()) + ":"
                                             + ((second < 10) ? "0" + second.ToString() : second.ToString());
                    }
                }
            }
            public int Response
            {
                set
                {
                    test.CurrentQuestion.Response = value;
                }
            }
            /// <summary>
            /// Reads the last question GetNextQuestion returned; before the first fetch that field
            /// is null and this throws.
            /// </summary>
            public int CurrentOptionCount
            {
                get
                {
                    return this.currentQuestion.Options.Count;
                }
            }
            public bool TestRunning
            {
                get
                {
                    lock (this.threadAbortRequest)
                    {
                        return (this.threadAbortRequest.Equals("false"));
                    }
                }
            }
            public TestState(MelvoVio.EnglishEdge.OM.Test test, Test parent)
            {
                this.test = test;
                this.parent = parent;
            }
            /// <summary>
            /// Runs on a below-normal thread and adds questions one at a time under the test lock,
            /// so it waits for, and is waited on by, the locked fetch in GetNextQuestion. It stops
            /// early on a stop request, on dispose, or once TotalQuestions reaches QuestionLimit.
            /// </summary>
            public void NextQuestionThreadStart()
            {
                for (int iLoop = 0; iLoop <= bufferSize; iLoop++)
                {
                    lock (this.threadAbortRequest)
                    {
                        if (this.threadAbortRequest.Equals("true"))
                            break;
                    }
                    // Dispose may null the field after the check above, so the lock is taken on
                    // the test as it was read, and the null check inside sees Dispose's change.
                    MelvoVio.EnglishEdge.OM.Test current = test;
                    if (current == null)
                        break;
                    lock (current)
                    {
                        if (test != null)
                        {
                            if (test.TotalQuestions >= test.QuestionLimit)
                                break;
                            test.AddOneQuestion();
                        }
                    }
                }
            }
            /// <summary>
            /// Runs on a thread-pool thread. timeLeft changes before the overlap guard, so a
            /// skipped tick still counts its second. The form is reached only through
            /// parent.Invoke, which runs the handler on the UI thread.
            /// </summary>
            private void OnTimerTick(object state)
            {
                if (this.test.TimedTest)
                    this.timeLeft -= 1;
                else
                    this.timeLeft += 1;

                lock (this.timerTicking)
                {
                    if (this.timerTicking.Equals("true"))
                        return;
                    else
                        this.timerTicking = "true";
                }

                // At zero the clock is clamped and the timer halted before the finish handler
                // runs, so the finish handler is not raised twice. That handler closes the form,
                // so no tick follows it.
                if (this.timeLeft <= 0 && test.TimedTest)
                {
                    this.timeLeft = 0;
                    this.timer.Change(-1, 1000);
                    if (this.testFinishedEvent != null)
                        this.parent.Invoke(this.testFinishedEvent);
                }
                else if (this.timerTickEvent != null)
                    this.parent.Invoke(this.timerTickEvent);
                
                lock (this.timerTicking)
                {
                    this.timerTicking = "false";
                }
            }
            /// <summary>
            /// Called on the UI thread; reaching the limit raises the finish handler and returns
            /// null. The clock is halted during the fetch, so fetch time is not counted, and the
            /// finally restarts it after half a second. An already-buffered question is taken
            /// without the lock. When none is buffered, the fetch locks the test and so waits for a
            /// running filler. Any error leaves question null, and currentQuestion keeps the
            /// previous one.
            /// </summary>
            public Question GetNextQuestion()
            {
                if (test.CurrentQuestionNumber >= test.QuestionLimit)
                {
                    parent.Invoke(this.testFinishedEvent);
                    return null;
                }
                Cursor.Current = Cursors.WaitCursor;
                this.timer.Change(-1, 1000);
                Question question = null;
                try
                {
                    if (test.CurrentQuestionNumber < test.TotalQuestions)
                    {
                        question = this.test.GetNextQuestion();
                        // CardId is taken from CurrentQuestionNumber read after the fetch; the
                        // form shows it as "Q: CardId/QuestionLimit".
                        question.CardId = test.CurrentQuestionNumber;
                    }
                    else
                    {
                        lock (test)
                        {
                            question = this.test.GetNextQuestion();
                            if (question != null)
                            {
                                question.CardId = test.CurrentQuestionNumber;
                            }
                        }
                    }
                    // Example: with 10 buffered and 8 shown, 2 remain, which meets the threshold
                    // of 2, so another filler thread starts.
                    if ((test.TotalQuestions - test.CurrentQuestionNumber) <= this.bufferThreshold)
                    {
                        Thread nextQuestionFillerThread = new Thread(new ThreadStart(this.NextQuestionThreadStart));
                        nextQuestionFillerThread.Priority = ThreadPriority.BelowNormal;
                        nextQuestionFillerThread.Start();
                    }
                }
                catch { }
                finally
                {
                    Cursor.Current = Cursors.Default;
                    this.timer.Change(500, 1000);
                }
            
                if (question != null)
                    this.currentQuestion = question;

                return question;
            }
            /// <summary>
            /// Reads the title under the test lock; once Dispose has nulled the test, the lock
            /// throws and an empty string is returned.
            /// </summary>
            public string GetTestTitle()
            {
                try
                {
                    lock (test)
                    {
                        return test.TestTitle;
                    }
                }
                catch { return string.Empty; }
            }
            /// <summary>
            /// This first filler starts before the settings are applied, so it buffers against the
            /// limit the test holds at that moment. The timer's infinite due time keeps it silent
            /// until StartTest or GetNextQuestion changes it.
            /// </summary>
            public void InitializeTest()
            {
                try
                {
                    Thread nextQuestionFillerThread = new Thread(new ThreadStart(this.NextQuestionThreadStart));
                    nextQuestionFillerThread.Priority = ThreadPriority.BelowNormal;
                    nextQuestionFillerThread.Start();
                    timer = new Timer(new System.Threading.TimerCallback(OnTimerTick), this.timeLeft, Timeout.Infinite, 1000);
                }
                catch { }
            }
            /// <summary>
            /// The first tick comes after one second, then every second. Setting "false" makes
            /// TestRunning true, which enables digit answers and the AppLauncher pause.
            /// </summary>
            public void StartTest()
            {
                try
                {
                    timer.Change(1000, 1000);
                    lock (this.threadAbortRequest)
                    {
                        this.threadAbortRequest = "false";
                    }
                }
                catch { }
            }
            /// <summary>
            /// Halts the clock but leaves the running flag, so TestRunning stays true and
            /// Test_GotFocus can resume.
            /// </summary>
            public void PauseTest()
            {
                try
                {
                    timer.Change(-1, 1000);
                }
                catch { }
            }
            public void ResumeTest()
            {
                try
                {
                    timer.Change(500, 1000);
                }
                catch { }
            }
            /// <summary>
            /// Halts the clock and sets "true", making TestRunning false and stopping filler
            /// threads at their next check; the test object is kept for EndTest.
            /// </summary>
            public void StopTest()
            {
                try
                {
                    timer.Change(-1, 1000);
                    lock (this.threadAbortRequest)
                    {
                        this.threadAbortRequest = "true";
                    }
                }
                catch { }
            }
            /// <summary>
            /// Records the time taken as |Duration - timeLeft| seconds: a 600-second test ended
            /// with 420 left gives 180, and Duration 0 with an upward count of 95 gives 95. It then
            /// disposes the state and returns the test captured before Dispose nulls the field, so
            /// a second call returns null.
            /// </summary>
            public MelvoVio.EnglishEdge.OM.Test EndTest()
            {
                MelvoVio.EnglishEdge.OM.Test endedTest = this.test;
                if (this.test != null)
                {
                    this.test.TimeTaken = Math.Abs(this.test.Duration - this.timeLeft);
                    this.Dispose();
                }
                return endedTest;
            }
            /// <summary>
            /// Steps the duration by the increment with wrap-around. With an increment of 5 and a
            /// maximum of 30, next from 25 gives 30 % 30 = 0, and previous from 0 gives 25. Each
            /// assignment goes through TestDuration, which also resets timeLeft.
            /// </summary>
            public int ChangeTimer(bool nextValue)
            {
                if (nextValue)
                {
                    this.TestDuration = (this.TestDuration + Global.TestTimerIncrement)
                                                    % Global.MaxTestTimer;
                }
                else
                {
                    if (this.TestDuration > 0)
                        this.TestDuration -= Global.TestTimerIncrement;
                    else
                        this.TestDuration = Global.MaxTestTimer - Global.TestTimerIncrement;
                }
                return this.TestDuration;
            }
            /// <summary>
            /// Next wraps through the modulus and turns 0 into the increment; previous from the
            /// increment or below wraps to the maximum less the increment. With 10 and 50, next
            /// from 40 gives 10, and previous from 10 gives 40.
            /// </summary>
            public int ChangeQuestionLimit(bool nextValue)
            {
                if (nextValue)
                {
                    this.QuestionLimit = (this.QuestionLimit + Global.TestQuestionsIncrement)
                                                            % Global.MaxTestQuestions;
                    if (this.QuestionLimit == 0)
                        this.QuestionLimit = Global.TestQuestionsIncrement;
                }
                else
                {
                    if (this.QuestionLimit > Global.TestQuestionsIncrement)
                        this.QuestionLimit -= Global.TestQuestionsIncrement;
                    else
                        this.QuestionLimit = Global.MaxTestQuestions - Global.TestQuestionsIncrement;
                }
                return this.QuestionLimit;
            }

            #region IDisposable Members

            /// <summary>
            /// Halts the clock and sets the stop flag so filler threads quit. The test is nulled
            /// under its own lock, so a filler inside its locked step finishes first. The timer is
            /// disposed here too, so a second call throws on it and the catch absorbs that.
            /// </summary>
            public void Dispose()
            {
                try
                {
                    timer.Change(-1, 1000);
                    lock (this.threadAbortRequest)
                    {
                        threadAbortRequest = "true";
                    }
                    lock (test)
                    {
                        this.test = null;
                        timer.Dispose();
                    }
                }
                catch { }
            }
            #endregion
        }
        #endregion

    }
}
