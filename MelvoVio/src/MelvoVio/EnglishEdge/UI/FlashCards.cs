#region Imported Namespaces.

using System;
using System.Drawing;
using System.Windows.Forms;
using MelvoVio.EnglishEdge.API;
using MelvoVio.EnglishEdge.OM;
using System.Threading;
using Microsoft.WindowsCE.Forms;

using Global = MelvoVio.EnglishEdge.OM.Global;

#endregion

namespace MelvoVio.EnglishEdge.UI
{
	/// <summary>
	/// Summary description for FlashCards.
	/// </summary>
	public class FlashCards : System.Windows.Forms.Form, IMessageFilter
	{
		private System.Windows.Forms.MainMenu mainMenu;
        private System.Windows.Forms.Panel panelBody;
		private System.Windows.Forms.MenuItem menuItemNext;
		private System.Windows.Forms.MenuItem menuItemMenu;
		private System.Windows.Forms.Panel panelHeader;
        private System.Windows.Forms.Panel panelRuler;
		private OpenNETCF.Windows.Forms.HTMLViewer htmlViewer;
		private System.Windows.Forms.MenuItem menuItemMyList;
		private System.Windows.Forms.MenuItem menuItemHome;
		private System.Windows.Forms.MenuItem menuItemExit;
		private System.Windows.Forms.MenuItem menuItemSeparatorTwo;
		private System.Windows.Forms.MenuItem menuItemSeparatorOne;
        private System.Windows.Forms.Label labelHeader;
		private System.Windows.Forms.MenuItem menuItemPrevious;
		private System.Windows.Forms.MenuItem menuItemGoToList;
        private System.Windows.Forms.Label labelWord;
        private System.Windows.Forms.Label labelCount;
        private System.Windows.Forms.MenuItem menuItemSeparatorThree;
        private System.Windows.Forms.Panel panelQuestionNumber;
        private System.Windows.Forms.Panel panelQuestion;
        private System.Windows.Forms.MenuItem menuItemShowAnswers;
        private System.Windows.Forms.PictureBox pictureBoxStar;

        private IntPtr windowHandle = IntPtr.Zero;
        private FlashCardState stateBag = new FlashCardState();
        private bool backButtonClicked = true;
        private bool controlKey = false;
        private int keyValue;

        /// <summary>
        /// Flashcards constructor
        /// </summary>
		public FlashCards()
		{
			InitializeComponent();
			// The viewer is created after InitializeComponent and placed at y 66, just below
			// panelQuestion, which spans 43 to 65.
			htmlViewer = new OpenNETCF.Windows.Forms.HTMLViewer();
			this.panelBody.Controls.Add(htmlViewer);
			this.htmlViewer.BackColor = System.Drawing.Color.Honeydew;
			this.htmlViewer.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.htmlViewer.Location = new System.Drawing.Point(0, 66);
			this.htmlViewer.Size = new System.Drawing.Size(240, 106);
			this.htmlViewer.Source = "";
            this.htmlViewer.Text = "htmlViewer";
			this.htmlViewer.Url = "";
            this.Text = "EnglishEdge";

            // Enable cleartype 
            this.htmlViewer.EnableClearType = true; 

            // get the window handle
            this.windowHandle = MelvoVio.EnglishEdge.API.Smartphone.GetControlHandle(this);

            // register the message handler
            ApplicationEx.AddMessageHandler(this);
		}

         /// <summary>
        /// Message pump which performs system message processing for flash cards window
        /// When we restrict support to pocket PC 2003 and above we will need to remove
        /// this and subscribe to the system events/messages by doing a p/inv
        /// See http://support.microsoft.com/?kbid=828308                         
        /// </summary>
        /// <param name="m">The mesage from the MS message pump</param>
        /// <returns>Whether to dispatch the message</returns>
        public bool PreFilterMessage(ref Microsoft.WindowsCE.Forms.Message m)
        {
            switch (m.Msg)
            {
                // The session is ended before the window closes. This stores the last serial card
                // and stops the buffering thread.
                case (int)WindowMessage.WM_CLOSE:                                        
                    // perform the exit       
                    stateBag.EndSession();
                    WindowManager.Windows.CloseWindow(CurrentWindow.FlashCards.ToString());
                    break;

                case (int)WindowMessage.WM_HIBERNATE:
                    // Hibernation closes this window only when it is not the current one.
                    if (WindowManager.Windows.CurrentWindow.Equals(CurrentWindow.FlashCards) == false)
                    {                        
                        WindowManager.Windows.CloseWindow(CurrentWindow.FlashCards.ToString());
                    }
                    break;

                case (int)WindowMessage.WM_HOTKEY:
                    // backButtonClicked starts true and flips on every matching hotkey message.
                    // Previous therefore runs on every second such message, and only while it is
                    // enabled.
                    if (m.WParam.ToInt32().Equals((int)HardwareKeys.ButtonLeft) && this.windowHandle.Equals(m.HWnd))
                    {
                        // toggle back state
                        this.backButtonClicked = !this.backButtonClicked;
                        
                        // perform the back if on and the button is enabled
                        if (this.backButtonClicked && this.menuItemPrevious.Enabled)
                        {
                            this.MenuItemPrevious_Click(null, null);
                        }

                        // don't perform the default action as this could cause window moves forward and back
                        // being performed twice
                        return true;
                    }
                    break;

                case (int)WindowMessage.WM_KEYFIRST:                    
                    try
                    {
                        #region Initialize Control Key Processing

                        // A Control that follows a Shift, or a Shift that follows a Control, sets
                        // controlKey. Any other pairing stores the key and clears it. Other keys
                        // leave controlKey unchanged.
                        if (m.WParam.ToInt32().Equals((int)Keys.ControlKey))
                        {
                            if (this.keyValue.Equals((int)Keys.ShiftKey))
                            {
                                this.controlKey = true;
                            }
                            else
                            {
                                this.keyValue = m.WParam.ToInt32();
                                this.controlKey = false;
                            }
                        }

                        if (m.WParam.ToInt32().Equals((int)Keys.ShiftKey))
                        {
                            if (this.keyValue.Equals((int)Keys.ControlKey))
                            {
                                this.controlKey = true;
                            }
                            else
                            {
                                this.keyValue = m.WParam.ToInt32();
                                this.controlKey = false;
                            }
                        }
                        else
                        {
                            // store the last key value
                            this.keyValue = m.WParam.ToInt32();

                            // A Q arriving while controlKey is set exits the application, the
                            // same as the Exit menu item.
                            if (this.keyValue.Equals((int)Keys.Q) && this.controlKey)
                            {
                                this.MenuItemExit_Click(null, null);
                            }
                        }

                        #endregion

                        // if current window is flashcards, return key value
                        if (WindowManager.Windows.CurrentWindow.Equals(CurrentWindow.FlashCards) == true)
                        {
                            // we want to pass system up down keys so we can use the scroll functions
                            if (m.WParam.ToInt32().Equals((int)Keys.Up))
                            {
                                // do nothing
                            } 
                            else if (m.WParam.ToInt32().Equals((int)Keys.Left) && this.menuItemPrevious.Enabled)
                            {
                                this.MenuItemPrevious_Click(null,null);
                                return true;
                            }
                            else if (m.WParam.ToInt32().Equals((int)Keys.Right) && this.menuItemNext.Enabled)
                            {
                                this.MenuItemNext_Click(null,null);
                                return true;
                            }
                            else if (m.WParam.ToInt32().Equals((int)Keys.Enter) && this.htmlViewer.Visible.Equals(false))
                            {
                                this.htmlViewer.Visible = true;
                                this.htmlViewer.Source = HTMLFormatter.FormatWord(stateBag.Card.Options);
                                return true;
                            }
                            else if (m.WParam.ToInt32().Equals((int)Keys.D0)) 
                            {                
                                if (this.menuItemMyList.Text.Equals("Add to MyList"))
                                {
                                    Global.MyList.Add(stateBag.Card);
                                    pictureBoxStar.Visible = true;
                                    menuItemMyList.Text = "Remove from MyList";
                                } 
                                else 
                                {                    
                                    Global.MyList.Remove(stateBag.Card);
                                    pictureBoxStar.Visible = false;
                                    menuItemMyList.Text = "Add to MyList";  
                                } 
                            }                     
                        }

                    }
                    catch
                    {
                        // there is no need to handle this exception
                    }
                    break;
            }

            // return false to pass message to underlying message in pump
            return false;  
        }       
        
		/// <summary>
		/// Builds the flash cards page
		/// </summary>
		/// <param name="flashCards">The flash cards we want to set waiting</param>
        public void BuildPage(MelvoVio.EnglishEdge.OM.FlashCards flashCards)
        {
            // display wait cursor
            Cursor.Current = Cursors.WaitCursor;

            // hide the htmlViewer
            this.htmlViewer.Visible = false;
            
            // get the card for display                               
            this.stateBag.FlashCards = flashCards;
            this.stateBag.GetNextCard();
            
            if (this.stateBag.FlashCards.IsRandom.Equals(true))
            {
                lock (this.stateBag.Disposing)
                {
                    // A previous Dispose leaves the abort request at "true". Resetting it lets
                    // buffering threads started by later GetNextCard calls run their loop instead
                    // of breaking on the first pass.
                    this.stateBag.Disposing = "false";
                }
                labelHeader.Text = "Flashcards (Random) ";
                labelCount.Text = string.Empty;
            }
            else
            {
                labelHeader.Text = "Flashcards (Serial) ";
                // Shows the serial position as id over total, for example "12/300". BuildUI sets
                // this label again.
                labelCount.Text = stateBag.Card.CardId.ToString() + "/" + MelvoVio.EnglishEdge.OM.FlashCards.CardCount.ToString();
            }

            //build the ui with the new flash card
            this.BuildUI();

            // display normal cursor so that the item is no longer busy
            Cursor.Current = Cursors.Default;
        }

		/// <summary>
		///  Disposes the form
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			base.Dispose( disposing );
		}

        /// <summary>
		/// Initialize component
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FlashCards));
            this.mainMenu = new System.Windows.Forms.MainMenu();
            this.menuItemNext = new System.Windows.Forms.MenuItem();
            this.menuItemMenu = new System.Windows.Forms.MenuItem();
            this.menuItemShowAnswers = new System.Windows.Forms.MenuItem();
            this.menuItemPrevious = new System.Windows.Forms.MenuItem();
            this.menuItemSeparatorThree = new System.Windows.Forms.MenuItem();
            this.menuItemMyList = new System.Windows.Forms.MenuItem();
            this.menuItemGoToList = new System.Windows.Forms.MenuItem();
            this.menuItemSeparatorOne = new System.Windows.Forms.MenuItem();
            this.menuItemHome = new System.Windows.Forms.MenuItem();
            this.menuItemSeparatorTwo = new System.Windows.Forms.MenuItem();
            this.menuItemExit = new System.Windows.Forms.MenuItem();
            this.panelBody = new System.Windows.Forms.Panel();
            this.panelQuestion = new System.Windows.Forms.Panel();
            this.labelWord = new System.Windows.Forms.Label();
            this.panelQuestionNumber = new System.Windows.Forms.Panel();
            this.pictureBoxStar = new System.Windows.Forms.PictureBox();
            this.labelCount = new System.Windows.Forms.Label();
            this.panelRuler = new System.Windows.Forms.Panel();
            this.panelHeader = new System.Windows.Forms.Panel();
            this.labelHeader = new System.Windows.Forms.Label();
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.Add(this.menuItemNext);
            this.mainMenu.MenuItems.Add(this.menuItemMenu);
            // 
            // menuItemNext
            // 
            this.menuItemNext.Text = "Next";
            this.menuItemNext.Click += new System.EventHandler(this.MenuItemNext_Click);
            // 
            // menuItemMenu
            // 
            this.menuItemMenu.MenuItems.Add(this.menuItemShowAnswers);
            this.menuItemMenu.MenuItems.Add(this.menuItemPrevious);
            this.menuItemMenu.MenuItems.Add(this.menuItemSeparatorThree);
            this.menuItemMenu.MenuItems.Add(this.menuItemMyList);
            this.menuItemMenu.MenuItems.Add(this.menuItemGoToList);
            this.menuItemMenu.MenuItems.Add(this.menuItemSeparatorOne);
            this.menuItemMenu.MenuItems.Add(this.menuItemHome);
            this.menuItemMenu.MenuItems.Add(this.menuItemSeparatorTwo);
            this.menuItemMenu.MenuItems.Add(this.menuItemExit);
            this.menuItemMenu.Text = "Menu";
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
            // menuItemSeparatorThree
            // 
            this.menuItemSeparatorThree.Text = "-";
            // 
            // menuItemMyList
            // 
            this.menuItemMyList.Text = "Add to MyList";
            this.menuItemMyList.Click += new System.EventHandler(this.MenuItemMyList_Click);
            // 
            // menuItemGoToList
            // 
            this.menuItemGoToList.Text = "Go To Wordlist ";
            this.menuItemGoToList.Click += new System.EventHandler(this.MenuItemGoToList_Click);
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
            // panelBody
            // 
            this.panelBody.BackColor = System.Drawing.Color.Honeydew;
            this.panelBody.Controls.Add(this.panelQuestion);
            this.panelBody.Controls.Add(this.panelQuestionNumber);
            this.panelBody.Controls.Add(this.panelRuler);
            this.panelBody.Controls.Add(this.panelHeader);
            this.panelBody.Size = new System.Drawing.Size(240, 252);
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
            this.pictureBoxStar.Visible = false;
            // 
            // labelCount
            // 
            this.labelCount.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Bold);
            this.labelCount.Location = new System.Drawing.Point(0, 2);
            this.labelCount.Size = new System.Drawing.Size(234, 20);
            this.labelCount.Text = "2453/2453";
            this.labelCount.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // panelRuler
            // 
            this.panelRuler.BackColor = System.Drawing.Color.Black;
            this.panelRuler.Location = new System.Drawing.Point(0, 22);
            this.panelRuler.Size = new System.Drawing.Size(240, 1);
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
            this.labelHeader.Text = "Flashcards (Serial)";
            // 
            // FlashCards
            // 
            this.BackColor = System.Drawing.Color.Honeydew;
            this.ClientSize = new System.Drawing.Size(240, 289);
            this.ControlBox = false;
            this.Controls.Add(this.panelBody);
            this.Menu = this.mainMenu;
            this.Text = "EnglishEdge";
            this.Load += new System.EventHandler(this.FlashCards_Load);
        }

        /// <summary>
        /// Sets question counters and denotes whether word is in mylist
        /// </summary>
        private void BuildUI()
        {
            // build initial header based on whether we are in randon or serial mode
            if (stateBag.FlashCards.IsRandom.Equals(false))
            {
                labelCount.Text = (stateBag.Card.CardId.ToString() + "/" + MelvoVio.EnglishEdge.OM.FlashCards.CardCount.ToString());
            }
            else
            {
                // In random mode the count shows the position within the session rather than a
                // card id.
                labelCount.Text = stateBag.FlashCards.CurrentCard.ToString();
            }

            // build the question
            labelWord.Text = stateBag.Card.Text;

            // check to see if word is in mylist
            if (Global.MyList.Contains(stateBag.Card.CardId))
            {
                pictureBoxStar.Visible = true;
                this.menuItemMyList.Text = "Remove from MyList";
            }
            else
            {
                pictureBoxStar.Visible = false;
                this.menuItemMyList.Text = "Add to MyList"; 
            }

            // if show answers is checked, show the answers
            if (menuItemShowAnswers.Checked)
            {
                htmlViewer.Visible = true;
                htmlViewer.Source = HTMLFormatter.FormatWord(stateBag.Card.Options); 
            }
                        
            // build the navigation menu items
            EnableMenus();
        }

        /// <summary>
        /// Enables and disables menu items based on forwards and backwards state
        /// </summary>
        private void EnableMenus()
        {
            if (stateBag.FlashCards.IsRandom == true)
            {
                // always enable forward menu
                this.menuItemNext.Enabled = true;
                
                // check for first card
                if (stateBag.FlashCards.CurrentCard.Equals(1))
                {
                    this.menuItemPrevious.Enabled = false;
                } 
                else
                {
                    this.menuItemPrevious.Enabled = true;
                }
            }
            else  // serial state
            {
                // check for the first card
                if (stateBag.Card.CardId.Equals(1))
                {
                    this.menuItemPrevious.Enabled = false;
                }
                else
                {
                    this.menuItemPrevious.Enabled = true;
                }

                // check for the last card
                if (stateBag.Card.CardId.Equals(MelvoVio.EnglishEdge.OM.FlashCards.CardCount))
                {
                    this.menuItemNext.Enabled = false;
                }
                else
                {
                    this.menuItemNext.Enabled = true;
                }
            }

        }

        /// <summary>
        /// Redraws the screen after a resume call is made
        /// by resetting the cursor
        /// </summary>
        /// <param name="sender">The cursor</param>
        /// <param name="e">Unused</param>
        private void FlashCards_Load(object sender, System.EventArgs e)
        {
            try
            {
                // just to force a redraw
                Cursor.Current = Cursors.Default;
            }
            catch
            {
                // there is no need to handle this exception
            }
        }

		/// <summary>
		/// This handles the getting of the next word
		/// </summary>
		/// <param name="sender">Cursor</param>
		/// <param name="e">Unused</param>
		private void MenuItemNext_Click(object sender, System.EventArgs e)
		{   
            try
            {
                // hide the htmlViewer
                if (menuItemShowAnswers.Checked == false)
                {
                    htmlViewer.Visible = false;
                }

                // disable the next menu item so the user can't press it again
                menuItemNext.Enabled = false;
                menuItemMenu.Enabled = false;
                
                // process pending events
                ApplicationEx.DoEvents();

                // get the next word in the sequence
                stateBag.GetNextCard();

                // check to see if there are any words left
                if (stateBag.Card != null)
                {
                    // build the ui with the new flash card
                    this.BuildUI();
                }

                // enable the menu again
                menuItemMenu.Enabled = true;
            }
            catch
            {
                // there is no need to raise an alert
            }
		}

		/// <summary>
		/// This handles the getting of the previous word in sequence
		/// </summary>
		/// <param name="sender">The cursor</param>
		/// <param name="e">Unused</param>
		private void MenuItemPrevious_Click(object sender, System.EventArgs e)
		{
			try
			{	
                // At serial card 1 nothing happens, matching the disabled Previous item.
                if (stateBag.FlashCards.IsRandom.Equals(false) && stateBag.Card.CardId.Equals(1))
				{
					return;
				}

                Card card = null;

				if (this.stateBag.FetchById.Equals(true))
				{
                    this.stateBag.FetchById = false;
                    // This mirrors the forward step after a resume: last viewed 120 gives 119.
                    // Only the first step after a resume goes by id.
                    card = MelvoVio.EnglishEdge.OM.FlashCards.GetCardById(Global.LastViewedCard.CardId-1);
				} 
				else
				{
					// This is used in random mode, and in serial mode once the resume step has
					// been taken.
					card = stateBag.FlashCards.GetPreviousCard();
				}
                
                // hide the htmlViewer
                if (this.menuItemShowAnswers.Checked == false)
                {
                    htmlViewer.Visible = false;
                }

                // check to see if there are any words left
                if (card != null)
                {
                    // set the new card in the state bag
                    this.stateBag.Card = card;

                    // build the ui with the new flash card
                    this.BuildUI();
                }
            }
            catch
            {
                // there is no need to raise an alert
            }            
		}

		/// <summary>
		/// This handles the home item click
		/// </summary>
		/// <param name="sender">The control that forced the click</param>
		/// <param name="e">Unused</param>
		private void MenuItemHome_Click(object sender, System.EventArgs e)
		{   
            try
            {   
                // end the session - store the viewed card if serial
                stateBag.EndSession();

                // Show home window
                if (WindowManager.Windows.DoesWindowExist(CurrentWindow.Home.ToString()))
                {
                    WindowManager.Windows.ShowWindow(CurrentWindow.Home.ToString(), CurrentWindow.Home);
                } 
            }
            catch
            {
                // there is no need to raise an alert
            }
		}

        /// <summary>
		/// This handles adding the last viewed word to the users list
		/// </summary>
		/// <param name="sender">The cursor</param>
		/// <param name="e">Unused</param>
		private void MenuItemMyList_Click(object sender, System.EventArgs e)
		{
			try
			{
                // The sender must be the MyList menu item, because its text decides between add
                // and remove.
                if (((MenuItem)sender).Text.Equals("Add to MyList"))
                {
                    // add to the mylist
                    Global.MyList.Add(stateBag.Card);

                    // show the star
                    this.pictureBoxStar.Visible = true;

                    // switch the menu text
                    this.menuItemMyList.Text = "Remove from MyList";
                }
                else
                {
                    // remove from the list
                    Global.MyList.Remove(stateBag.Card);

                    // hide the star
                    this.pictureBoxStar.Visible = false;

                    // switch the menu text                    
                    this.menuItemMyList.Text = "Add to MyList";
                }                
			}
			catch
			{
				// there is no need to raise an alert
			}
		}

		/// <summary>
		/// This handles getting the go to list series
		/// </summary>
		/// <param name="sender">The cursor</param>
		/// <param name="e">Unused</param>
		private void MenuItemGoToList_Click(object sender, System.EventArgs e)
		{
			try
			{
                // display wait cursor
                Cursor.Current = Cursors.WaitCursor;
                ApplicationEx.DoEvents();

				// instantiate new serial flash cards
				MelvoVio.EnglishEdge.OM.FlashCards flashCards = new MelvoVio.EnglishEdge.OM.FlashCards();
				flashCards.IsRandom = false;

				// instantiate the go to dialog
				FlashCardUserInput fci = new FlashCardUserInput();
				
				// set the user input based on their input
				flashCards.StartAlphabet = fci.GetUserInput();
				fci.Dispose();

				// check to see what the input was and if it was not
				// canceled or the back button pressed, build a page
				// with the new flash cards
				if (flashCards.StartAlphabet.Equals('0') == false)
				{
                    // end the session - store the viewed card if serial
                    stateBag.EndSession();
                    // EndSession has just stored the current serial card as LastViewedCard.
                    // Zeroing its id makes the new set start at the chosen letter rather than
                    // resuming. This must follow EndSession, which would overwrite it.
                    MelvoVio.EnglishEdge.OM.Global.LastViewedCard.CardId = 0;

					// build the page with the new selection made
					this.BuildPage(flashCards);

                    // display normal cursor so that the item is no longer busy
                    Cursor.Current = Cursors.Default;
				}
                else
                {
                    flashCards = null;
                    Cursor.Current = Cursors.Default;
                }
			}
			catch
			{
                // there is no need to raise an alert
			}
		}

        /// <summary>
        /// This handles toggling the answers on/off
        /// </summary>
        /// <param name="sender">The cursor</param>
        /// <param name="e">Unused</param>
        private void MenuItemShowAnswers_Click(object sender, System.EventArgs e)
        {
            try
            {
                // toggle the check based on its current state
                this.menuItemShowAnswers.Checked = !this.menuItemShowAnswers.Checked;

                if (this.menuItemShowAnswers.Checked)
                {
                    htmlViewer.Visible = true;
                    htmlViewer.Source = HTMLFormatter.FormatWord(stateBag.Card.Options); 
                }
                else
                {
                    htmlViewer.Visible = false;
                    htmlViewer.Source = string.Empty;
                }
                
            }
            catch
            {
                // there is no need to raise an alert
            }        
        }

        /// <summary>
        /// This handles the exit item on the flashcards page
        /// </summary>
        /// <param name="sender">The control that forced the click</param>
        /// <param name="e">Unused</param>
		private void MenuItemExit_Click(object sender, System.EventArgs e)
		{   
            #region End Flash Cards Session

            // clean up the buffering thread the flashcards may be using
            stateBag.EndSession();

            #endregion

            // Preferences are saved after EndSession so that the stored last viewed card is
            // included.
            Initializer.SavePreferencesToFile();            
            Application.Exit();
		}

        #region Flash Card State

        /// <summary>
        /// Class which stores the threaded used to buffer cards in random mode
        /// </summary>
        class FlashCardState
        {
            // instantiate class variables
            private Card card = null;
            private MelvoVio.EnglishEdge.OM.FlashCards flashCards = new MelvoVio.EnglishEdge.OM.FlashCards();

            /// <summary>
            /// This is the number of BufferCards calls made per refill thread.
            /// </summary>
            private int bufferSize = 6;
            /// <summary>
            /// A refill starts when fewer than this many buffered cards remain ahead.
            /// </summary>
            private int bufferThreshold = 3;

            // initialize thread state variables
            private string threadAbortRequest = string.Empty;
            private string threadRunning = "false";
            private bool fetchById = false;
            
            /// <summary>
            /// Card property
            /// </summary>
            public Card Card 
            {
                get
                {
                    return this.card;
                }
                set
                {                    
                    this.card = value;
                }
            }

            /// <summary>
            /// FlashCards property
            /// </summary>
            public MelvoVio.EnglishEdge.OM.FlashCards FlashCards
            {
                get
                {
                    return this.flashCards;
                }
                set
                {
                    this.flashCards = value;
                }
            }

            /// <summary>
            /// Provides a synchronized disposing flag
            /// </summary>
            public string Disposing
            {
                get
                {
                    return this.threadAbortRequest;
                }
                set
                {
                    this.threadAbortRequest = value;
                }
            }

            /// <summary>
            /// FetchById property
            /// </summary>
            public bool FetchById
            {
                get
                {
                    return this.fetchById;
                }
                set
                {
                    this.fetchById = value;
                }
            }

            /// <summary>
            /// This thread buffers the flash card object by getting the next n+1 cards
            /// </summary>
            private void NextCardThreadStart()
            {	
                #region Check Thread State 

                // Only one buffering thread runs at a time. A thread started while another is
                // active returns here without buffering.
                lock (this.threadRunning)
                {
                    // if the thread is already running don't launch another thread
                    if (this.threadRunning.Equals("true"))
                    {
                        return;
                    }

                    // set the thread running flag to true
                    this.threadRunning = "true";
                }

                #endregion

                #region Perform Flash Card Buffering

                // The abort flag is re-checked before every BufferCards call, so Dispose does not
                // wait for all six calls.
                for (int i = 0; i < this.bufferSize; i ++)
                {                     
                    // check and see if the thread needs to stop
                    lock (this.threadAbortRequest)
                    {
                        if (this.threadAbortRequest.Equals("true"))
                        {
                            break;
                        }
                    }
                    
                    // fetch the new word                   
                    lock (this.flashCards)
                    {
                        if (this.flashCards != null)
                        {
                            this.flashCards.BufferCards();
                        }
                    }
                }                
                #endregion

                #region Cleanup Thread  
              
                lock (this.threadRunning)
                {
                    this.threadRunning = "false";
                }
                #endregion
            }

            /// <summary>
            /// Gets the next card in the series
            /// </summary>
            public void GetNextCard()
            {     
                // show the wait cursor
                Cursor.Current = Cursors.WaitCursor;
                
                try
                {
                    // check to see if we are in random mode                
                    if (this.flashCards.IsRandom.Equals(true))
                    {
                        // check to see if we can get from the buffer without exception
                        if (this.flashCards.CurrentCard < this.flashCards.Count)
                        {
                            // get the remaining card from the buffer
                            this.card = this.flashCards.GetNextCard();
                        }
                        else
                        {   
                            // lock the buffer during transition and get the new card
                            lock (this.flashCards)
                            {
                                this.card = this.flashCards.GetNextCard();
                            }
                        }

                        // if below the threshold, start a new thread
                        if ((this.flashCards.Count - this.flashCards.CurrentCard) < this.bufferThreshold)
                        {
                            Thread t = new Thread(new ThreadStart(NextCardThreadStart));
                            t.Priority = ThreadPriority.BelowNormal;
                            t.Start();
                        }
                    }
                    else   // serial mode
                    {
                        // if we are in serial mode and card is null start with the user specified letter
                        if (this.card == null)
                        {
                            // A LastViewedCard id of 0 means there is nothing to resume, so the
                            // set starts at the letter the user chose.
                            if (MelvoVio.EnglishEdge.OM.Global.LastViewedCard.CardId.Equals(0))
                            {
                                this.card = this.flashCards.GetCardByChar(this.flashCards.StartAlphabet);
                            }
                            else
                            {
                                // Resumes at the card stored by EndSession. fetchById makes the
                                // next step go by id relative to this card instead of through the
                                // collection.
                                this.card = MelvoVio.EnglishEdge.OM.Global.LastViewedCard;
                                this.fetchById = true;                                
                            }
                        }
                        else  
                        {
                            // we are in serial mode and card is not null get a card by id
                            if (this.fetchById.Equals(true))
                            {
                                this.fetchById = false;
                                // Steps one id past the resumed card, so last viewed 120 gives
                                // 121. fetchById is cleared first, so every later step uses the
                                // collection's own order.
                                this.card = MelvoVio.EnglishEdge.OM.FlashCards.GetCardById(MelvoVio.EnglishEdge.OM.Global.LastViewedCard.CardId+1);
                            }
                            else 
                            {
                                // fetch the id by the next card
                                this.card = this.flashCards.GetNextCard();
                            }
                        }
                    }
                }
                catch
                {
                    // there is no need to raise an alert
                }
                finally
                {
                    // restore cursor
                    Cursor.Current = Cursors.Default;
                }
            }
             
            /// <summary>
            /// Ends the flashcards session
            /// </summary>
            public void EndSession()
            {
                // set the last viewed card; a session already ended has none to store
                if (this.flashCards != null && this.flashCards.IsRandom.Equals(false))
                {
                    // Only a serial position is remembered. Random sessions do not resume.
                    MelvoVio.EnglishEdge.OM.Global.LastViewedCard = card;
                }

                // clear the first word card
                this.card = null;
                
                // dispose of all the flash card resources
                this.Dispose();
            }

            /// <summary>
            /// Performs proper disposal of the flash card state 
            /// object which cleans up the flash card thread and
            /// frees the memory associted with the cards in the 
            /// random mode array
            /// </summary>
            public void Dispose()
            {   
                #region Flash Card Dispose

                try
                {                    
                    // start the cleanup of the thread if it is running
                    lock (threadAbortRequest)
                    {
                        // Asks the buffering thread to stop at its next check.
                        this.threadAbortRequest = "true";
                    }
                    // Polls every 10 ms until the buffering thread reports it has stopped. If no
                    // thread was started, threadRunning is already "false" and the loop exits at
                    // once. Because the thread checks the abort flag before each BufferCards call,
                    // the wait lasts at most one BufferCards call. The sleep is outside the lock,
                    // which the thread needs to clear its flag.
                    while (true)
                    {
                        lock (this.threadRunning)
                        {
                            if (this.threadRunning.Equals("false"))
                            {
                                break;
                            }
                        }
                        Thread.Sleep(10);
                    }

                    // free the buffer
                    lock (this.flashCards)
                    {
                        // The buffer is released only after the thread has stopped. Until
                        // BuildPage assigns a new set, FlashCards is null, and handlers that read
                        // it throw into their own catch blocks.
                        this.flashCards.EndSession();
                        this.flashCards = null;
                    }
                }
                catch
                {
                    // there is no need to raise an alert
                }
                #endregion
            }
        }
        #endregion
	}
}
