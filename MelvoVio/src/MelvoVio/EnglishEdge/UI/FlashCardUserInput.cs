/*
 * Shows a modal prompt for a single starting letter and hands it back to the caller. GetUserInput
 * opens the form with ShowDialog and, once it closes, reads the text box. Done closes the form
 * only when the text is one ASCII letter, while Cancel empties the text first, which GetUserInput
 * reports as '0'. While open, the form also filters raw window messages, so a close request shuts
 * it and the key sequence Control+Shift then Q saves preferences and exits the application.
 */
namespace MelvoVio.EnglishEdge.UI {
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Microsoft.WindowsCE.Forms;

    public class FlashCardUserInput : System.Windows.Forms.Form, IMessageFilter {
        private Panel panelMain;
        private Panel panelHeader;
        private Panel panelBorder;
        private TextBox textBoxAlphabet;
        private System.Windows.Forms.Label labelInstructions;
        private Label labelHeader;
        private MenuItem menuItemDone;
        private MenuItem menuItemCancel;
        private Label labelErrorMessage;
        #region "Variables"
        /// <summary>
        /// Key code of the most recent key-down message seen by PreFilterMessage; a Control or
        /// Shift message compares against it to detect the other half of the pair.
        /// </summary>
        private int keyValue;
        /// <summary>
        /// Set once Control and Shift have arrived back to back; read when a Q arrives.
        /// </summary>
        private bool controlKey = false;
        private MainMenu mainMenu;
        private InputPanel inputPanel;
        
        #endregion
        #region "Constructor"
        public FlashCardUserInput() {
            InitializeComponent();
            // The text starts as "a", so selecting it lets the first typed key replace it.
            textBoxAlphabet.Focus();
            textBoxAlphabet.SelectAll();

            // Starts message filtering for this form; GetUserInput removes it again after the
            // dialog closes.
            ApplicationEx.AddMessageHandler(this);
            this.Text = "EnglishEdge";
        }
        #endregion

        #region "Events"
        /// <summary>
        /// Runs for each message before normal dispatch, independently of which control has focus.
        /// </summary>
        public bool PreFilterMessage(ref Microsoft.WindowsCE.Forms.Message m) {
            switch((WindowMessage) m.Msg) {
                case WindowMessage.WM_CLOSE:
                    this.Close();
                    break;
                // Control and Shift must arrive back to back, in either order, to set controlKey;
                // a following Q then saves preferences and exits. Control always leaves keyValue
                // at Control, because it also falls into the else branch below.
                case WindowMessage.WM_KEYFIRST:
                    if(m.WParam.ToInt32() == (int) Keys.ControlKey) {
                        if(keyValue == (int) Keys.ShiftKey) {
                            controlKey = true;
                        } else {
                            keyValue = m.WParam.ToInt32();
                            controlKey = false;
                        }
                    }
                    if(m.WParam.ToInt32() == (int) Keys.ShiftKey) {
                        if(keyValue == (int) Keys.ControlKey) {
                            controlKey = true;
                        } else {
                            keyValue = m.WParam.ToInt32();
                            controlKey = false;
                        }
                    } else {
                        keyValue = m.WParam.ToInt32();
                        // Keys other than Control and Shift never clear controlKey, so other keys
                        // may come between the pair and Q. For example Shift, Control, A, Q still
                        // ends in the save-and-exit branch.
                        if(keyValue == (int) Keys.Q && controlKey) {
                            Initializer.SavePreferencesToFile();
                            Application.Exit();
                        }
                    }
                    break;
                case WindowMessage.WM_HIBERNATE:

                    break;
            }

            // Returning false lets every message, including the ones acted on above, carry on to
            // normal handling.
            return false;
        }
        #endregion

        #region "Public Methods"
        /// <summary>
        /// Blocks until Done (after validation) or Cancel closes the form. The result is either the
        /// entered letter or '0'.
        /// </summary>
        public char GetUserInput() {
            this.ShowDialog();
            // The closed dialog handles no more messages.
            ApplicationEx.RemoveMessageFilter(this);
            inputPanel.Enabled = false;
            // Cancel empties the text, and whitespace-only text also lands here, so '0' stands for
            // "no letter".
            if(textBoxAlphabet.Text.Trim().Length.Equals(0))
                return '0';

            // Convert.ToChar(string) needs exactly one character; MaxLength = 1 and the empty
            // check above keep the text to that.
            return Convert.ToChar(textBoxAlphabet.Text);
            
        }
        #endregion

        #region "Dispose"
        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
        }
        #endregion
        #region "Windows Form Designer generated code"
        private void InitializeComponent() {
            this.mainMenu = new MainMenu();
            this.menuItemDone = new System.Windows.Forms.MenuItem();
            this.menuItemCancel = new System.Windows.Forms.MenuItem();
            this.panelMain = new System.Windows.Forms.Panel();
            this.labelErrorMessage = new System.Windows.Forms.Label();
            this.textBoxAlphabet = new System.Windows.Forms.TextBox();
            this.labelInstructions = new System.Windows.Forms.Label();
            this.panelBorder = new System.Windows.Forms.Panel();
            this.panelHeader = new System.Windows.Forms.Panel();
            this.labelHeader = new System.Windows.Forms.Label();
            this.inputPanel = new Microsoft.WindowsCE.Forms.InputPanel();
            this.mainMenu.MenuItems.Add(this.menuItemDone);
            this.mainMenu.MenuItems.Add(this.menuItemCancel);
            this.menuItemDone.Text = "Done";
            this.menuItemDone.Click += new System.EventHandler(this.MenuItemDone_Click);
            this.menuItemCancel.Text = "Cancel";
            this.menuItemCancel.Click += new System.EventHandler(this.MenuItemCancel_Click);
            this.panelMain.BackColor = System.Drawing.Color.Honeydew;
            this.panelMain.Controls.Add(this.labelErrorMessage);
            this.panelMain.Controls.Add(this.textBoxAlphabet);
            this.panelMain.Controls.Add(this.labelInstructions);
            this.panelMain.Controls.Add(this.panelBorder);
            this.panelMain.Controls.Add(this.panelHeader);
            this.panelMain.Size = new System.Drawing.Size(240, 220);
            this.labelErrorMessage.Font = new System.Drawing.Font("Nina", ((System.Single)(9f)), System.Drawing.FontStyle.Regular);
            this.labelErrorMessage.ForeColor = System.Drawing.Color.Red;
            this.labelErrorMessage.Location = new System.Drawing.Point(4, 96);
            this.labelErrorMessage.Size = new System.Drawing.Size(234, 22);
            this.labelErrorMessage.Text = "Please enter an alphabet.";
            this.labelErrorMessage.Visible = false;
            this.textBoxAlphabet.BackColor = System.Drawing.Color.White;
            this.textBoxAlphabet.Font = new System.Drawing.Font("Nina", ((System.Single)(9f)), System.Drawing.FontStyle.Bold);
            this.textBoxAlphabet.Location = new System.Drawing.Point(6, 62);
            this.textBoxAlphabet.MaxLength = 1;
            this.textBoxAlphabet.Size = new System.Drawing.Size(230, 22);
            this.textBoxAlphabet.Text = "a";
            this.textBoxAlphabet.GotFocus += new System.EventHandler(this.TextBoxAlphabet_GotFocus);
            this.textBoxAlphabet.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TextBoxAlphabet_KeyPress);
            this.labelInstructions.Font = new System.Drawing.Font("Nina", ((System.Single)(9f)), System.Drawing.FontStyle.Bold);
            this.labelInstructions.Location = new System.Drawing.Point(4, 30);
            this.labelInstructions.Size = new System.Drawing.Size(234, 24);
            this.labelInstructions.Text = "Please enter the starting alphabet:";
            this.panelBorder.BackColor = System.Drawing.Color.FromArgb(((System.Int32)(64)), ((System.Int32)(64)), ((System.Int32)(64)));
            this.panelBorder.Location = new System.Drawing.Point(0, 22);
            this.panelBorder.Size = new System.Drawing.Size(240, 1);
            this.panelHeader.BackColor = System.Drawing.Color.FromArgb(((System.Int32)(140)), ((System.Int32)(190)), ((System.Int32)(140)));
            this.panelHeader.Controls.Add(this.labelHeader);
            this.panelHeader.Size = new System.Drawing.Size(240, 22);
            this.labelHeader.Font = new System.Drawing.Font("Nina", ((System.Single)(9f)), System.Drawing.FontStyle.Bold);
            this.labelHeader.Location = new System.Drawing.Point(4, 6);
            this.labelHeader.Size = new System.Drawing.Size(234, 16);
            this.labelHeader.Text = "FlashCards (Serial)";
            this.BackColor = System.Drawing.Color.Honeydew;

            this.ClientSize = new System.Drawing.Size(240, 289);
            this.ControlBox = false;
            this.Controls.Add(this.panelMain);
            this.Menu = this.mainMenu;
            this.Text = "EnglishEdge";
            this.Load += new System.EventHandler(this.FlashCardUserInput_Load);
        }
        #endregion

        #region "User Defined Methods"

        
        /// <summary>
        /// Accepts only ASCII letters. For example, "m" is 0x6D, inside 0x61–0x7A, so it passes,
        /// while "5" is 0x35, outside both ranges, so it fails.
        /// </summary>
        private bool ValidateInput() {
            if(textBoxAlphabet.Text.Trim().Length.Equals(0))
                return false;

            int chrAlphabet = Convert.ToChar(textBoxAlphabet.Text);

            if((chrAlphabet >= 0x41 && chrAlphabet <= 0x5A) || (chrAlphabet >= 0x61 && chrAlphabet <= 0x7A))
                return true;

            return false;
        }
        #endregion
        #region "Control Events"

        private void MenuItemDone_Click(object sender, System.EventArgs e) {
            try {
                //get the alphabet
                if(!ValidateInput()) {
                    // The form stays open with the text selected, so the next keystroke replaces
                    // the rejected character.
                    labelErrorMessage.Visible = true;
                    textBoxAlphabet.SelectAll();
                    return;
                }

                // Closing ends ShowDialog in GetUserInput, which then reads the validated text.
                this.Close();
            } catch {
            }
        }
        private void MenuItemCancel_Click(object sender, System.EventArgs e) {
            try {
                // Clearing the text is what makes GetUserInput return '0' after a cancel.
                textBoxAlphabet.Text = string.Empty;
                this.Close();
            } catch {
            }
        }
        private void TextBoxAlphabet_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e) {
            try {
                // Any key press hides a previous validation error.
                if(labelErrorMessage.Visible.Equals(true))
                    labelErrorMessage.Visible = false;

                // Enter behaves like the Done menu item. Marking it handled keeps the carriage
                // return out of the one-character text box.
                if(e.KeyChar == '\r') {
                    e.Handled = true;
                    MenuItemDone_Click(sender, e);
                }
            }
            catch {
            }
        }


        private void FlashCardUserInput_Load(object sender, System.EventArgs e) {
            try {
                Cursor.Current = Cursors.Default;
            }
            catch {
            }
        }
        private void TextBoxAlphabet_GotFocus(object sender, System.EventArgs e) {
            // Shows the soft keyboard while the letter box has focus; GetUserInput disables it
            // after the dialog closes.
            inputPanel.Enabled = true;
        }
        #endregion

    }
}
