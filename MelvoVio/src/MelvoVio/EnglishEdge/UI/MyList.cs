/*
 * A Windows CE form that steps through the words in the shared Global.MyList one card at a time.
 * For each card it shows the word and its position, and it can also show the word's options as
 * HTML. currentCard indexes Global.MyList, and BuildUI reads it to fill the labels, enable or
 * disable Next and Previous, and refresh the viewer while Show Answers is checked. Menu handlers
 * and the PreFilterMessage key filter both move currentCard and then call BuildUI. The remove
 * handlers edit Global.MyList directly and switch to the Home window when it empties.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Microsoft.WindowsCE.Forms;
using MelvoVio.EnglishEdge.OM;
using MelvoVio.EnglishEdge.API;
using OpenNETCF.Win32;
using OpenNETCF.Windows.Forms;

namespace MelvoVio.EnglishEdge.UI
{
	public class MyList : System.Windows.Forms.Form, IMessageFilter
	{
		#region Windows Fields
		private System.Windows.Forms.Panel panelMain;
		private System.Windows.Forms.Panel panelHeader;
		private System.Windows.Forms.Label labelHeader;
		private OpenNETCF.Windows.Forms.HTMLViewer htmlViewer;
		private System.Windows.Forms.Panel panelBorder;
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem menuItemNext;
		private System.Windows.Forms.MenuItem menuItemRight;
		private System.Windows.Forms.MenuItem menuItemPrevious;
		private System.Windows.Forms.MenuItem menuItemRemove;
		private System.Windows.Forms.MenuItem menuItemRemoveAll;
		private System.Windows.Forms.MenuItem menuItemHome;
		private System.Windows.Forms.MenuItem menuItemExit;
		private System.Windows.Forms.MenuItem menuItemSeparatorOne;
		private System.Windows.Forms.MenuItem menuItemSeparatorTwo;
		private System.Windows.Forms.MenuItem menuItemSeparatorThree;
		private System.Windows.Forms.Label labelWord;
		private System.Windows.Forms.Label labelCount;
		private System.Windows.Forms.Panel panelQuestionNumber;
		private System.Windows.Forms.Panel panelQuestion;
		private System.Windows.Forms.PictureBox pictureBoxStar;
		private System.Windows.Forms.MenuItem menuItemShowAnswers;
		#endregion

		#region BackButton Fields
		/// <summary>
		/// Handle from Smartphone.GetControlHandle(this); it is compared with m.HWnd so that only
		/// back-button hotkeys aimed at this form are handled.
		/// </summary>
		private IntPtr windowHandle = IntPtr.Zero;
		#endregion

		#region Card Display Fields
		/// <summary>
		/// Zero-based index into Global.MyList; labelCount shows it plus one over the count, e.g.
		/// index 2 of 5 words shows "3/5".
		/// </summary>
		private int currentCard = 0;
		#endregion

		#region Back Button Fields
		/// <summary>
		/// Starts true and flips on each back hotkey, so Previous runs only on every second press:
		/// the first press sets it false and does nothing, and the second sets it true and goes
		/// back.
		/// </summary>
		private bool backButtonClicked = true;
		#endregion

		#region Key Variables
		/// <summary>
		/// keyValue holds the last key code seen; controlKey becomes true when Ctrl and Shift
		/// arrive one after the other in either order, and a later Q then calls MenuItemExit_Click.
		/// </summary>
		private int keyValue;
		private bool controlKey = false;
		#endregion

		public MyList()
		{
			InitializeComponent();

			// DO NOT REMOVE - Part of an OpenNETCF technique to add controls at the proper Z-Order spot.
			htmlViewer = new OpenNETCF.Windows.Forms.HTMLViewer();
			panelMain.Controls.Add(this.htmlViewer);    	

			// 
			// htmlViewer
			// 
			this.htmlViewer.BackColor = Color.Honeydew;
			this.htmlViewer.BorderStyle = BorderStyle.None;
			this.htmlViewer.EnableClearType = true;
			// y=66 sits just below panelQuestion (43 + 22 = 65), and 66 + 186 = 252 fills the rest
			// of panelMain's height.
			this.htmlViewer.Location = new Point(0, 66);
			this.htmlViewer.Size = new Size(240, 186);
			this.htmlViewer.Source = string.Empty;
			this.htmlViewer.Text = "htmlViewer1";
			this.htmlViewer.Url = string.Empty;

			this.Text = "EnglishEdge";

			// Get BackButton window handle
			this.windowHandle = Smartphone.GetControlHandle(this);

			// Registers this form so PreFilterMessage sees messages before normal dispatch.
			ApplicationEx.AddMessageHandler(this);
		}

		/// <summary>
		/// This method is to redirect keyboard routines
		/// </summary>
		/// <param name="m"></param>
		/// <returns></returns>
		public bool PreFilterMessage(ref Microsoft.WindowsCE.Forms.Message m)
		{			
			// Returning true marks a message as handled; every path that does not return true ends
			// at return false, which lets the message go on.
			switch ((WindowMessage)m.Msg)
			{
				case WindowMessage.WM_CLOSE:
					WindowManager.Windows.CloseWindow("MyList");
					break;
				case WindowMessage.WM_HIBERNATE:
					// On hibernate the form is closed only when it is not the current window.
					if (!WindowManager.Windows.CurrentWindow.Equals(CurrentWindow.MyList))
					{
						WindowManager.Windows.CloseWindow("MyList");
					}
					break;
				#region Hotkey Events
				case WindowMessage.WM_HOTKEY:
					//if back button is clicked on this form
					if (m.WParam.ToInt32() == (int)HotKeyValues.VK_TBACK && windowHandle.Equals(m.HWnd) )
					{
						backButtonClicked = !backButtonClicked;
						if (backButtonClicked)
						{
							MenuItemPrevious_Click(null, null);
						}
						return true;
					}					
					break;
				#endregion
				#region Key Events
				case WindowMessage.WM_KEYFIRST:
					// Any exception in key handling, such as an out-of-range card index, is
					// dropped and the message passes on.
					try
					{
						#region handle control key
						if (m.WParam.ToInt32() == (int)KeyboardInput.VK_CTRL)
						{
							if (keyValue == (int)KeyboardInput.VK_SHIFT)
							{
								controlKey = true;
							}
							else
							{
								keyValue = m.WParam.ToInt32();
								controlKey = false;
							}
						}
						#endregion
						#region handle shift key
						if (m.WParam.ToInt32() == (int)KeyboardInput.VK_SHIFT)
						{
							if (keyValue == (int)KeyboardInput.VK_CTRL)
							{
								controlKey = true;
							}
							else
							{
								keyValue = m.WParam.ToInt32();
								controlKey = false;
							}						
						}
						#endregion
						else
						{
							keyValue = m.WParam.ToInt32();
							//handle shortcut key here.
							if (keyValue == (int)Keys.Q && controlKey)
							{
								MenuItemExit_Click(null, null);
							}
						}
						#region Handle Navigations Method
						// Arrow and Enter handling applies only while MyList is the current
						// window; Up returns false at once and Down falls through to the final
						// return false.
						if (WindowManager.Windows.CurrentWindow.Equals(CurrentWindow.MyList))
						{
							//if back button, do not execute this block
							if (m.WParam.ToInt32() != (int)HotKeyValues.VK_TBACK)
							{
								switch((Keys)m.WParam.ToInt32())
								{
									case Keys.Up:										
										return false;		// up arrow key
									case Keys.Down:											
										break;		// down arrow key
									case Keys.Left:
										if (menuItemPrevious.Enabled == true)
										{
											MenuItemPrevious_Click(null, null);
											return true;
										}
										break;		// left arrow key
									case Keys.Right:
										if (menuItemNext.Enabled == true)
										{
											MenuItemNext_Click(null, null);
											return true;
										}
										break;		// right arrow key
									case Keys.Enter:
										// With Show Answers off, Enter reveals the current card's
										// options once; the next Next or Previous hides them
										// again.
										if (!menuItemShowAnswers.Checked)
										{
											htmlViewer.Visible = true;
											htmlViewer.Source = HTMLFormatter.FormatWord(Global.MyList[currentCard].Options);
											return true;
										}										
										break;		// enter key
								}
							}
						}
						#endregion
					}	
					catch
					{
					}
					break;
					#endregion
			}
			return false;
		}
		
		/// <summary>
		/// Resets to the first card with the answers hidden, the same steps MyList_Load runs, but
		/// without a try block around BuildUI.
		/// </summary>
		public void BuildPage()
		{
			currentCard = 0;
			htmlViewer.Visible = false;
			BuildUI();
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MyList));
			this.panelMain = new System.Windows.Forms.Panel();
			this.panelQuestion = new System.Windows.Forms.Panel();
			this.labelWord = new System.Windows.Forms.Label();
			this.panelQuestionNumber = new System.Windows.Forms.Panel();
			this.pictureBoxStar = new System.Windows.Forms.PictureBox();
			this.labelCount = new System.Windows.Forms.Label();
			this.panelBorder = new System.Windows.Forms.Panel();
			this.panelHeader = new System.Windows.Forms.Panel();
			this.labelHeader = new System.Windows.Forms.Label();
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.menuItemNext = new System.Windows.Forms.MenuItem();
			this.menuItemRight = new System.Windows.Forms.MenuItem();
			this.menuItemShowAnswers = new System.Windows.Forms.MenuItem();
			this.menuItemPrevious = new System.Windows.Forms.MenuItem();
			this.menuItemSeparatorOne = new System.Windows.Forms.MenuItem();
			this.menuItemRemove = new System.Windows.Forms.MenuItem();
			this.menuItemRemoveAll = new System.Windows.Forms.MenuItem();
			this.menuItemSeparatorTwo = new System.Windows.Forms.MenuItem();
			this.menuItemHome = new System.Windows.Forms.MenuItem();
			this.menuItemSeparatorThree = new System.Windows.Forms.MenuItem();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			// 
			// panelMain
			// 
			this.panelMain.BackColor = System.Drawing.Color.Honeydew;
			this.panelMain.Controls.Add(this.panelQuestion);
			this.panelMain.Controls.Add(this.panelQuestionNumber);
			this.panelMain.Controls.Add(this.panelBorder);
			this.panelMain.Controls.Add(this.panelHeader);
			this.panelMain.Size = new System.Drawing.Size(240, 252);
			// 
			// panelQuestion
			// 
			this.panelQuestion.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(210)), ((System.Byte)(242)), ((System.Byte)(164)));
			this.panelQuestion.Controls.Add(this.labelWord);
			this.panelQuestion.Location = new System.Drawing.Point(0, 43);
			this.panelQuestion.Size = new System.Drawing.Size(240, 22);
			// 
			// labelWord
			// 
			this.labelWord.Font = new System.Drawing.Font("Nina", 9.75F, System.Drawing.FontStyle.Bold);
			this.labelWord.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(0)), ((System.Byte)(128)));
			this.labelWord.Location = new System.Drawing.Point(6, 4);
			this.labelWord.Size = new System.Drawing.Size(234, 18);
			this.labelWord.Text = "abacus";
			// 
			// panelQuestionNumber
			// 
			this.panelQuestionNumber.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(234)), ((System.Byte)(237)), ((System.Byte)(220)));
			this.panelQuestionNumber.Controls.Add(this.pictureBoxStar);
			this.panelQuestionNumber.Controls.Add(this.labelCount);
			this.panelQuestionNumber.Location = new System.Drawing.Point(0, 23);
			this.panelQuestionNumber.Size = new System.Drawing.Size(240, 20);
			// 
			// pictureBoxStar
			// 
			this.pictureBoxStar.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxStar.Image")));
			this.pictureBoxStar.Location = new System.Drawing.Point(4, 0);
			this.pictureBoxStar.Size = new System.Drawing.Size(20, 20);
			// 
			// labelCount
			// 
			this.labelCount.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Bold);
			this.labelCount.Location = new System.Drawing.Point(0, 2);
			this.labelCount.Size = new System.Drawing.Size(234, 20);
			this.labelCount.Text = "1/2";
			this.labelCount.TextAlign = ContentAlignment.MiddleRight;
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
			this.labelHeader.Text = "My List";
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.Add(this.menuItemNext);
			this.mainMenu.MenuItems.Add(this.menuItemRight);
			// 
			// menuItemNext
			// 
			this.menuItemNext.Text = "Next";
			this.menuItemNext.Click += new System.EventHandler(this.MenuItemNext_Click);
			// 
			// menuItemRight
			// 
			this.menuItemRight.MenuItems.Add(this.menuItemShowAnswers);
			this.menuItemRight.MenuItems.Add(this.menuItemPrevious);
			this.menuItemRight.MenuItems.Add(this.menuItemSeparatorOne);
			this.menuItemRight.MenuItems.Add(this.menuItemRemove);
			this.menuItemRight.MenuItems.Add(this.menuItemRemoveAll);
			this.menuItemRight.MenuItems.Add(this.menuItemSeparatorTwo);
			this.menuItemRight.MenuItems.Add(this.menuItemHome);
			this.menuItemRight.MenuItems.Add(this.menuItemSeparatorThree);
			this.menuItemRight.MenuItems.Add(this.menuItemExit);
			this.menuItemRight.Text = "Menu";
			// 
			// menuItemShowAnswers
			// 
			this.menuItemShowAnswers.Text = "Show Answers";
			this.menuItemShowAnswers.Click += new System.EventHandler(this.MenuItemShowAnswers_Click);
			// 
			// menuItemPrevious
			// 
			this.menuItemPrevious.Text = "Previous";
			this.menuItemPrevious.Click += new System.EventHandler(this.MenuItemPrevious_Click);
			// 
			// menuItemSeparatorOne
			// 
			this.menuItemSeparatorOne.Text = "-";
			// 
			// menuItemRemove
			// 
			this.menuItemRemove.Text = "Remove word";
			this.menuItemRemove.Click += new System.EventHandler(this.MenuItemRemove_Click);
			// 
			// menuItemRemoveAll
			// 
			this.menuItemRemoveAll.Text = "Remove All";
			this.menuItemRemoveAll.Click += new System.EventHandler(this.MenuItemRemoveAll_Click);
			// 
			// menuItemSeparatorTwo
			// 
			this.menuItemSeparatorTwo.Text = "-";
			// 
			// menuItemHome
			// 
			this.menuItemHome.Text = "Home";
			this.menuItemHome.Click += new System.EventHandler(this.MenuItemHome_Click);
			// 
			// menuItemSeparatorThree
			// 
			this.menuItemSeparatorThree.Text = "-";
			// 
			// menuItemExit
			// 
			this.menuItemExit.Text = "Exit";
			this.menuItemExit.Click += new System.EventHandler(this.MenuItemExit_Click);
			// 
			// MyList
			// 
			this.BackColor = System.Drawing.Color.Honeydew;
			this.ClientSize = new System.Drawing.Size(240, 289);
			this.Controls.Add(this.panelMain);
			this.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Bold);
			this.Menu = this.mainMenu;
			this.Text = "EnglishEdge";
			this.Load += new System.EventHandler(this.MyList_Load);
		}
		#endregion
			
		/// <summary>
		/// Method used to build the flash cards
		/// </summary>
		private void BuildUI()
		{
			//disable next button if there's no more card
			if (currentCard.Equals(Global.MyList.Count - 1))
			{
				menuItemNext.Enabled = false;
			}
			else
			{
				menuItemNext.Enabled = true;
			}

			// At index 0 Previous is disabled; with a one-word list both Next and Previous end up
			// disabled.
			if (currentCard.Equals(0))
			{
				menuItemPrevious.Enabled = false;
			}
			else
			{
				menuItemPrevious.Enabled = true;
			}
			
			// Indexes Global.MyList[currentCard] directly, so the list must hold at least one item
			// and currentCard must lie within it.
			labelWord.Text = Global.MyList[currentCard].Text;				
			//display question number
			labelCount.Text = (currentCard + 1).ToString() + @"/" + Global.MyList.Count;	

			// When unchecked the viewer is left as the caller set it; Next and Previous hide it
			// before calling here.
			if (menuItemShowAnswers.Checked)
			{
				htmlViewer.Visible = true;
				htmlViewer.Source = HTMLFormatter.FormatWord(Global.MyList[currentCard].Options);
			}
		}

		#region Methods
		private void MenuItemNext_Click(object sender, EventArgs e)
		{
			try
			{
				//if it's the last question
				if (currentCard.Equals(Global.MyList.Count - 1))
				{
					return;
				}
				
				currentCard++;		
				htmlViewer.Visible = false;

				//called to refresh screen
				ApplicationEx.DoEvents();				

				BuildUI();
				
			}
			catch
			{
			}
		}

		private void MenuItemPrevious_Click(object sender, EventArgs e)
		{
			try
			{
				//if it's the first question
				if (currentCard.Equals(0))
				{
					return;
				}

				currentCard--;
				htmlViewer.Visible = false;
				
				BuildUI();
				
			}
			catch
			{
			}
		}

		private void MenuItemRemove_Click(object sender, System.EventArgs e)
		{
			try
			{	
				// Removes the shown word from the shared list itself, not from a copy held by this
				// form.
				Global.MyList.RemoveAt(currentCard);
				
				if (Global.MyList.Count.Equals(0))
				{
					// Home is shown only if that window already exists; otherwise this form stays
					// up with an empty list.
					if (WindowManager.Windows.DoesWindowExist("Home"))
					{
						WindowManager.Windows.ShowWindow("Home", CurrentWindow.Home);
					}
				}
				else
				{
					// Steps back one card after removal, e.g. removing index 3 of 5 shows index 2
					// of the remaining 4; removing index 0 shows the word that moved into index 0.
					if (currentCard != 0)
					{
						currentCard--;
					}
					else
					{
						currentCard = 0;
					}
					BuildUI();
				}		
				
			}
			catch
			{
			}
		}

		private void MenuItemRemoveAll_Click(object sender, System.EventArgs e)
		{
			try
			{
				Global.MyList.Clear();

				if (WindowManager.Windows.DoesWindowExist("Home"))
				{
					WindowManager.Windows.ShowWindow("Home", CurrentWindow.Home);
				}				
				
			}
			catch
			{
			}
		}

		private void MenuItemHome_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Home is shown before MyList is closed.
				WindowManager.Windows.ShowWindow("Home", CurrentWindow.Home);
				WindowManager.Windows.CloseWindow("MyList");
			}
			catch
			{
			}
		}

		private void MenuItemExit_Click(object sender, System.EventArgs e)
		{
			// Preferences are saved before exiting; this runs both from the Exit menu and from the
			// Ctrl+Shift then Q shortcut.
			Initializer.SavePreferencesToFile();
			Application.Exit();
		}

		private void MyList_Load(object sender, System.EventArgs e)
		{
			//get data and go to first question
			try
			{
				currentCard = 0;
				htmlViewer.Visible = false;
			
				BuildUI();

				// Resets the cursor to the default once the first card is built.
				Cursor.Current = Cursors.Default;
			}
			catch
			{
			}
		}

		private void MenuItemShowAnswers_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Unchecking both hides the viewer and clears its Source, so a later check
				// rebuilds the HTML for the current card.
				menuItemShowAnswers.Checked = !menuItemShowAnswers.Checked;
				if (menuItemShowAnswers.Checked)
				{
					htmlViewer.Visible = true;
					htmlViewer.Source = HTMLFormatter.FormatWord(Global.MyList[currentCard].Options);
				}
				else
				{
					htmlViewer.Visible = false;
					htmlViewer.Source = string.Empty;
				}
			}
			catch
			{
			}
		}
		#endregion
	}
}
