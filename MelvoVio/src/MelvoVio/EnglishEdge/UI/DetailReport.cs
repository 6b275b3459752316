/*
 * Reviews a test one question at a time. For each question it shows the word, whether the answer
 * was correct, incorrect, skipped or missed, and the options as HTML. A nested state object holds
 * the test and the current index; Next and Previous change that index and then rebuild the screen
 * through BuildUI. Moving forward can load more questions, synchronously when the list runs short
 * and on a lowest-priority background thread when few remain ahead. EndSession stops that loading
 * before the form hands off to the summary or home window, and keys reach the form through
 * PreFilterMessage, registered as an application-wide message filter.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using MelvoVio.EnglishEdge.API;
using MelvoVio.EnglishEdge.OM;
using OpenNETCF.Windows.Forms;
using Message = Microsoft.WindowsCE.Forms.Message;

namespace MelvoVio.EnglishEdge.UI
{
	public class DetailReport : System.Windows.Forms.Form, IMessageFilter
	{
		#region Fields
		private System.Windows.Forms.Panel panelMain;
		private System.Windows.Forms.Panel panelHeader;
		private System.Windows.Forms.Label labelHeader;
		private System.Windows.Forms.MenuItem menuItemLeft;
		private System.Windows.Forms.MenuItem menuItemRight;
		private System.Windows.Forms.MenuItem menuItemHome;
		private System.Windows.Forms.MenuItem menuItemExit;
		private System.Windows.Forms.MenuItem menuItemSeparatorTwo;
		private OpenNETCF.Windows.Forms.HTMLViewer htmlViewer;
		private System.Windows.Forms.MenuItem menuItemPrevious;
		private System.Windows.Forms.MenuItem menuItemSummary;
		private System.Windows.Forms.Label labelQuestion;
		private System.Windows.Forms.Panel panelBorder;
		private System.Windows.Forms.Label labelWord;
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.PictureBox pictureBox;
		private System.Windows.Forms.Label labelResult;
		private System.Windows.Forms.MenuItem menuItemSeparatorOne;
		private System.Windows.Forms.Panel panelTop;
		private System.Windows.Forms.Panel panelWord;
		private System.Windows.Forms.Panel panelBottom;
		/// <summary>
		/// Last key code seen in a WM_KEYFIRST message; the Control and Shift checks compare
		/// against it to detect the two modifiers pressed one after the other.
		/// </summary>
		private int keyValue;
		private IntPtr windowHandle = IntPtr.Zero;
		private DetailReportState stateBag = new DetailReportState();
		/// <summary>
		/// Flipped on each back-key hotkey message for this window. Starting from true, the first
		/// message sets it false and does nothing, and the second sets it true and steps back, so
		/// only every second message navigates.
		/// </summary>
		private bool backButtonClicked = true;
		/// <summary>
		/// Set once Control and Shift have been pressed in either order; a following Q then exits
		/// the application.
		/// </summary>
		private bool controlKey = false;
		#endregion

		#region Constructor
		public DetailReport(MelvoVio.EnglishEdge.OM.Test test)
		{
			stateBag.Test = test;

			//
			// Required for Windows.Form Designer support
			//
			InitializeComponent();

			// Created here rather than in InitializeComponent and placed at y 60, just below the
			// word strip that spans 40 to 60.
			htmlViewer = new OpenNETCF.Windows.Forms.HTMLViewer();
			this.panelMain.Controls.Add(this.htmlViewer);
			this.htmlViewer.BackColor = System.Drawing.Color.Honeydew;
			this.htmlViewer.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.htmlViewer.Location = new System.Drawing.Point(0, 60);
			this.htmlViewer.Size = new System.Drawing.Size(240, 110);
			this.htmlViewer.Source = string.Empty;
			this.htmlViewer.Text = "htmlViewer1";
			this.htmlViewer.Url = "";
			this.htmlViewer.EnableClearType = true;

			// The handle is compared with each hotkey message's HWnd, so only back-key presses
			// aimed at this form are acted on.
			this.windowHandle = Smartphone.GetControlHandle(this);
			
			// Registers the form with the application's message loop so PreFilterMessage sees
			// messages before they are dispatched.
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
			switch ((WindowMessage) m.Msg)
			{
				case WindowMessage.WM_CLOSE:
					WindowManager.Windows.CloseWindow(CurrentWindow.DetailReport.ToString());
					break;
				case WindowMessage.WM_HIBERNATE:
					// On hibernation the report closes itself unless it is the current window.
					if (!(WindowManager.Windows.CurrentWindow.Equals(CurrentWindow.DetailReport)))
					{
						WindowManager.Windows.CloseWindow(CurrentWindow.DetailReport.ToString());
					}
					break;
				case WindowMessage.WM_HOTKEY:
					int code = ((int) m.WParam);

					if (code == (int) HardwareKeys.ButtonLeft && this.windowHandle.Equals(m.HWnd))
					{
						this.backButtonClicked = !this.backButtonClicked;

						if (backButtonClicked && menuItemPrevious.Enabled)
						{
							MenuItemPrevious_Click(null,null);
						}
						
						// Returning true consumes the back key even on the message that does not
						// navigate.
						return true;
					}
					break;
				case WindowMessage.WM_KEYFIRST:

					try
					{
						// Control after Shift sets the chord flag; otherwise Control is recorded
						// as the first key. A Control press also runs the else branch below, so
						// keyValue ends as ControlKey either way.
						if (((int)m.WParam) == (int)System.Windows.Forms.Keys.ControlKey)
						{
							if (this.keyValue == (int) System.Windows.Forms.Keys.ShiftKey)
							{
								this.controlKey = true;
							}
							else
							{
								this.keyValue = ((int)m.WParam);
								this.controlKey = false;
							}
						}

						// Shift after Control sets the chord flag. Any other key is recorded and,
						// if it is Q with the flag set, exits the application.
						if (((int)m.WParam) == (int)System.Windows.Forms.Keys.ShiftKey)
						{
							if (this.keyValue == (int) System.Windows.Forms.Keys.ControlKey)
							{
								this.controlKey = true;
							}
							else
							{
								this.keyValue = ((int)m.WParam);
								this.controlKey = false;
							}
						}					
						else
						{
							this.keyValue = ((int)m.WParam);

							if (this.keyValue == (int)System.Windows.Forms.Keys.Q && this.controlKey)
							{
								this.MenuItemExit_Click(null,null);
							}
						}

						// Arrow and Enter navigation applies only while this report is the current
						// window; the hardware back key is excluded here because the WM_HOTKEY
						// case handles it.
						if (WindowManager.Windows.CurrentWindow.Equals(CurrentWindow.DetailReport))
						{
							if (((int) m.WParam) != (int) HardwareKeys.ButtonLeft)
							{
								switch	((System.Windows.Forms.Keys) ((int) m.WParam))
								{
									// Up, Enter and Left step back, and Right steps forward
									// through the Next soft key's handler. Each returns true only
									// when it navigated, so a key for a disabled direction passes
									// on.
									case System.Windows.Forms.Keys.Up:
									case System.Windows.Forms.Keys.Enter:
									case System.Windows.Forms.Keys.Left:
										if (menuItemPrevious.Enabled)
										{
											MenuItemPrevious_Click(null,null);
											return true;
										}
										break;
									case System.Windows.Forms.Keys.Right:

										if (menuItemLeft.Enabled)
										{
											MenuItemLeft_Click(null,null);
											return true;
										}
										break;
									default:
										break;
								}
							}
						}					
					}
					catch{}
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DetailReport));
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.menuItemLeft = new System.Windows.Forms.MenuItem();
			this.menuItemRight = new System.Windows.Forms.MenuItem();
			this.menuItemPrevious = new System.Windows.Forms.MenuItem();
			this.menuItemSummary = new System.Windows.Forms.MenuItem();
			this.menuItemSeparatorOne = new System.Windows.Forms.MenuItem();
			this.menuItemHome = new System.Windows.Forms.MenuItem();
			this.menuItemSeparatorTwo = new System.Windows.Forms.MenuItem();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			this.panelMain = new System.Windows.Forms.Panel();
			this.panelBorder = new System.Windows.Forms.Panel();
			this.panelHeader = new System.Windows.Forms.Panel();
			this.labelHeader = new System.Windows.Forms.Label();
			this.panelTop = new System.Windows.Forms.Panel();
			this.labelQuestion = new System.Windows.Forms.Label();
			this.panelWord = new System.Windows.Forms.Panel();
			this.labelWord = new System.Windows.Forms.Label();
			this.panelBottom = new System.Windows.Forms.Panel();
			this.labelResult = new System.Windows.Forms.Label();
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.imageList = new System.Windows.Forms.ImageList();
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.Add(this.menuItemLeft);
			this.mainMenu.MenuItems.Add(this.menuItemRight);
			// 
			// menuItemLeft
			// 
			this.menuItemLeft.Text = "Next";
			this.menuItemLeft.Click += new System.EventHandler(this.MenuItemLeft_Click);
			// 
			// menuItemRight
			// 
			this.menuItemRight.MenuItems.Add(this.menuItemPrevious);
			this.menuItemRight.MenuItems.Add(this.menuItemSummary);
			this.menuItemRight.MenuItems.Add(this.menuItemSeparatorOne);
			this.menuItemRight.MenuItems.Add(this.menuItemHome);
			this.menuItemRight.MenuItems.Add(this.menuItemSeparatorTwo);
			this.menuItemRight.MenuItems.Add(this.menuItemExit);
			this.menuItemRight.Text = "Menu";
			// 
			// menuItemPrevious
			// 
			this.menuItemPrevious.Text = "Previous";
			this.menuItemPrevious.Click += new System.EventHandler(this.MenuItemPrevious_Click);
			// 
			// menuItemSummary
			// 
			this.menuItemSummary.Text = "View Summary";
			this.menuItemSummary.Click += new System.EventHandler(this.MenuItemSummary_Click);
			// 
			// menuItemSeparatorOne
			// 
			this.menuItemSeparatorOne.Text = "-";
			// 
			// menuItemHome
			// 
			this.menuItemHome.Text = "Home";
			this.menuItemHome.Click += new System.EventHandler(this.MenuItemHome_Click);
			// 
			// menuItemSeparatorTwo
			// 
			this.menuItemSeparatorTwo.Text = "-";
			// 
			// menuItemExit
			// 
			this.menuItemExit.Text = "Exit";
			this.menuItemExit.Click += new System.EventHandler(this.MenuItemExit_Click);
			// 
			// panelMain
			// 
			this.panelMain.BackColor = System.Drawing.Color.Honeydew;
			this.panelMain.Controls.Add(this.panelBorder);
			this.panelMain.Controls.Add(this.panelHeader);
			this.panelMain.Controls.Add(this.panelTop);
			this.panelMain.Controls.Add(this.panelWord);
			this.panelMain.Controls.Add(this.panelBottom);
			this.panelMain.Size = new System.Drawing.Size(240, 272);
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
			this.labelHeader.Text = "Synonym Test Report";
			// 
			// panelTop
			// 
			this.panelTop.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(234)), ((System.Byte)(237)), ((System.Byte)(220)));
			this.panelTop.Controls.Add(this.labelQuestion);
			this.panelTop.Location = new System.Drawing.Point(0, 23);
			this.panelTop.Size = new System.Drawing.Size(240, 17);
			// 
			// labelQuestion
			// 
			this.labelQuestion.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Bold);
			this.labelQuestion.ForeColor = System.Drawing.SystemColors.ControlText;
			this.labelQuestion.Location = new System.Drawing.Point(174, 1);
			this.labelQuestion.Size = new System.Drawing.Size(66, 16);
			this.labelQuestion.Text = "Q: 1/1";
			this.labelQuestion.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// panelWord
			// 
			this.panelWord.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(210)), ((System.Byte)(242)), ((System.Byte)(164)));
			this.panelWord.Controls.Add(this.labelWord);
			this.panelWord.Location = new System.Drawing.Point(0, 40);
			this.panelWord.Size = new System.Drawing.Size(240, 20);
			// 
			// labelWord
			// 
			this.labelWord.Font = new System.Drawing.Font("Nina", 9.75F, System.Drawing.FontStyle.Bold);
			this.labelWord.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(0)), ((System.Byte)(64)));
			this.labelWord.Location = new System.Drawing.Point(6, 2);
			this.labelWord.Size = new System.Drawing.Size(232, 20);
			this.labelWord.Text = "abacus";
			// 
			// panelBottom
			// 
			this.panelBottom.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(234)), ((System.Byte)(237)), ((System.Byte)(220)));
			this.panelBottom.Controls.Add(this.labelResult);
			this.panelBottom.Controls.Add(this.pictureBox);
			this.panelBottom.Location = new System.Drawing.Point(0, 161);
			this.panelBottom.Size = new System.Drawing.Size(240, 20);
			// 
			// labelResult
			// 
			this.labelResult.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Bold);
			this.labelResult.Location = new System.Drawing.Point(52, 2);
			this.labelResult.Size = new System.Drawing.Size(140, 19);
			// 
			// pictureBox
			// 
			this.pictureBox.Location = new System.Drawing.Point(30, 0);
			this.pictureBox.Size = new System.Drawing.Size(18, 20);
			// 
			// imageList
			// 
			this.imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
			this.imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			// 
			// DetailReport
			// 
			this.BackColor = System.Drawing.Color.Honeydew;
			this.ClientSize = new System.Drawing.Size(240, 289);
			this.Controls.Add(this.panelMain);
			this.Menu = this.mainMenu;
			this.Text = "EnglishEdge";
			this.Load += new System.EventHandler(this.DetailReport_Load);

		}
		#endregion

		private void BuildUI()
		{
			// The position is shown 1-based against the question limit; for example, index 0 with
			// a limit of 10 reads "Q: 1/10".
			labelQuestion.Text = "Q: " + (stateBag.CurrentQuestion + 1) + "/" + stateBag.Test.QuestionLimit;
			Question question = stateBag.Test.QuestionList[stateBag.CurrentQuestion];
			this.EnableMenus();
			labelWord.Text = question.Text;
			
			// Indexes at or beyond the test's CurrentQuestionNumber show as Missed with no icon,
			// whatever their Result. Other questions use image 0 when correct and image 1 when
			// wrong, and a Response of -1 marks a skip.
			if (stateBag.CurrentQuestion >= stateBag.Test.CurrentQuestionNumber)
			{
				labelResult.ForeColor = Color.Red;
				labelResult.Text = "Missed!";
				pictureBox.Image = null;
			}
			else if (question.Result.Equals(true))
			{
				labelResult.ForeColor = Color.Green;
				labelResult.Text = "Correct!";					
				pictureBox.Image = imageList.Images[0];					
			}
			else
			{
				labelResult.ForeColor = Color.Red;
				pictureBox.Image = imageList.Images[1];
				if (question.Response.Equals(-1))
				{
					labelResult.Text = "Skipped!";
				}
				else
				{
					labelResult.Text = "Incorrect!";				
				}
			}

			// The viewer gets HTML built from the options, the correct answer and the given
			// response.
			htmlViewer.Source = HTMLFormatter.FormatQuestionForReview(question.Options, question.Answer, question.Response);
		}

		private void EnableMenus()
		{
			// Previous is disabled on index 0 and Next (menuItemLeft) on index QuestionLimit - 1,
			// which is index 9 for a limit of 10. These flags also gate the keyboard shortcuts in
			// PreFilterMessage.
			if (stateBag.CurrentQuestion.Equals(0))
			{
				menuItemPrevious.Enabled = false;
			}
			else
			{
				this.menuItemPrevious.Enabled = true;
			}

			if (stateBag.CurrentQuestion.Equals(stateBag.Test.QuestionLimit - 1))
			{
				menuItemLeft.Enabled = false;
			}
			else
			{
				menuItemLeft.Enabled = true;
			}
		}
		#endregion
		#endregion

		#region Events
		private void MenuItemExit_Click(object sender, System.EventArgs e)
		{
			// Preferences are saved before the application exits.
			Initializer.SavePreferencesToFile();
			Application.Exit();
		}

		private void MenuItemHome_Click(object sender, System.EventArgs e)
		{
			// Ending the session stops background question loading and clears the state's test
			// before both report windows close.
			stateBag.EndSession();
			WindowManager.Windows.CloseWindow(CurrentWindow.SummaryReport.ToString());
			WindowManager.Windows.CloseWindow(CurrentWindow.DetailReport.ToString());	
			WindowManager.Windows.ShowWindow(CurrentWindow.Home.ToString(), CurrentWindow.Home);
		}

		private void MenuItemSummary_Click(object sender, System.EventArgs e)
		{
			// The session is ended before the summary window is shown and this one is closed.
			stateBag.EndSession();
			WindowManager.Windows.ShowWindow(CurrentWindow.SummaryReport.ToString(), CurrentWindow.SummaryReport);
			WindowManager.Windows.CloseWindow(CurrentWindow.DetailReport.ToString());
		}

		private void DetailReport_Load(object sender, System.EventArgs e)
		{
			labelHeader.Text = stateBag.Test.TestTitle + " Test Report";
			this.BuildUI();
		}

		private void MenuItemLeft_Click(object sender, System.EventArgs e)
		{
			// Both soft keys are disabled, and DoEvents lets that repaint before GetNextQuestion,
			// which may load a question synchronously. BuildUI then re-enables Next through
			// EnableMenus unless this is the last question.
			menuItemLeft.Enabled = false;
			menuItemRight.Enabled = false;
			ApplicationEx.DoEvents();
			stateBag.GetNextQuestion();
			menuItemRight.Enabled = true;
			this.BuildUI();
		}

		private void MenuItemPrevious_Click(object sender, System.EventArgs e)
		{
			// This is reachable only while Previous is enabled, that is, with the index above 0,
			// so the index never drops below 0.
			stateBag.CurrentQuestion -= 1;
			this.BuildUI();
		}
		#endregion

		#region State Bag Wrapper Class
		/// <summary>
		/// Holds the review position and the test, and tops up the test's questions on a background
		/// thread. The disposing string serves both as the stop flag and as the lock object, and
		/// Dispose sets it to "true".
		/// </summary>
		private class DetailReportState : IDisposable
		{
			#region Fields
			private MelvoVio.EnglishEdge.OM.Test test = null;
			private string disposing = string.Empty;
			/// <summary>
			/// Upper bound on the questions one background run adds. A run starts when at most
			/// bufferThreshold loaded questions remain ahead of the current index.
			/// </summary>
			private int bufferSize = 5;
			private int bufferThreshold = 2;
			private int currentQuestion = 0;
			#endregion

			#region Properties
			public int CurrentQuestion
			{
				get
				{
					return this.currentQuestion;
				}
				set
				{
					this.currentQuestion = value;
				}
			}

			public MelvoVio.EnglishEdge.OM.Test Test
			{
				get
				{
					return this.test;
				}
				set
				{
					this.test = value;
				}
			}
			#endregion

			#region Methods
			#region Public methods
			public void NextQuestionThreadStart()
			{
				// Each pass checks the stop flag, then adds one question under the test's lock,
				// stopping once TotalQuestions reaches QuestionLimit.
				for (int i = 0; i < this.bufferSize; i++)
				{
					lock (this.disposing)
					{
						if (this.disposing.Equals("true"))
						{
							break;
						}
					}
					// Dispose may null the field after the check above, so the lock is taken on
					// the test as it was read, and the null check inside sees Dispose's change.
					MelvoVio.EnglishEdge.OM.Test current = this.test;
					if (current == null)
					{
						break;
					}
					lock (current)
					{
						if (this.test != null)
						{
							if (this.test.TotalQuestions >= this.test.QuestionLimit)
							{
								break;
							}
							else
							{
								this.test.AddOneQuestion();
							}
						}
					}
				}
			}
            
			public void GetNextQuestion()
			{
				// The index advances before loading. When it reaches QuestionList.Count, one
				// question is added synchronously under the same lock the background thread takes.
				this.currentQuestion = this.currentQuestion + 1;
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				if (this.currentQuestion >= this.test.QuestionList.Count)
				{
					lock (this.test)
					{
						this.test.AddOneQuestion();
					}
				}
				// When two or fewer questions remain ahead (for example TotalQuestions 6 at index
				// 4), a lowest-priority thread adds up to five more. Each such Next can start
				// another thread, and the threads serialize on the test's lock.
				if (this.test.TotalQuestions - this.currentQuestion <= this.bufferThreshold)
				{
					Thread thread = new Thread(new ThreadStart(this.NextQuestionThreadStart));
					thread.Priority = ThreadPriority.Lowest;
					thread.Start();
				}
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			}

			public void EndSession()
			{
				this.Dispose();
			}

			/// <summary>
			/// The flag is set first, so a running loop stops at its next pass. Nulling the test
			/// under its own lock makes a loop already past the flag see null inside that lock. On
			/// a second call the test is already null, the lock throws, and the empty catch absorbs
			/// the exception.
			/// </summary>
			public void Dispose()
			{
				try
				{
					lock (this.disposing)
					{
						this.disposing = "true";
					}
					lock (this.test)
					{
						this.test = null;
					}
				}
				catch{}
			}
			#endregion
			#endregion
		}
		#endregion
	}
}
