/*
 * Shows text in a read-only rich text box with an optional warning or error picture and either one
 * OK button or No/Yes buttons. The constructor sets the buttons and the icon, grows the layout by
 * h pixels and sets the caption. Button clicks store the answer in mResult before closing.
 * ShowMessageBox instead shows a standard MessageBox with the stored settings.
 */
#region Using directives

using System;
using System.Windows.Forms;
using System.Drawing;

using Thunderbolt.Resources;
#endregion

namespace Thunderbolt
{
    public partial class frmMessageBox : Form
    {
        /// <summary>
        /// Stays Cancel unless a button is clicked, so closing the window any other way reports
        /// Cancel.
        /// </summary>
        public DialogResult mResult = DialogResult.Cancel;
        private MessageBoxButtons mButtons;
        private MessageBoxIcon mIcon;
        private string mText;
        private string mCaption;

        public frmMessageBox(string text, string caption, int h,
                                    MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            InitializeComponent();

            mButtons = buttons;
            // In OK mode button1 is the only visible button, and clicking it still records
            // DialogResult.No.
            if (mButtons == MessageBoxButtons.OK)
            {
                button1.Text = StringTable.STRING_OK;
                button2.Hide();
            }
            else if (mButtons == MessageBoxButtons.YesNo)
            {
                button1.Text = StringTable.STRING_NO;
                button2.Text = StringTable.STRING_YES;
            }

            mIcon = icon;
            // Any other icon value leaves the picture set by the designer.
            if (mIcon == MessageBoxIcon.Warning)
            {
                pictureBox1.Image = SystemIcons.Warning.ToBitmap();
            }
            else if (mIcon == MessageBoxIcon.Error)
            {
                pictureBox1.Image = SystemIcons.Error.ToBitmap();
            }

            // Everything grows or moves down by h so the buttons stay below the larger text area;
            // for example, h = 40 moves a button from Y 200 to Y 240.
            Height += h;
            richTextBox1.Height += h;
            groupBox1.Height += h;
            button1.Location = new Point(button1.Location.X, button1.Location.Y + h);
            button2.Location = new Point(button2.Location.X, button2.Location.Y + h);
            

            mText = text;
            richTextBox1.AppendText(text);
            mCaption = caption;
            // A null caption falls back to TRAY_ICON_TEXT for the window title, but mCaption
            // itself stays null.
            Text = (mCaption == null) ? StringTable.TRAY_ICON_TEXT : mCaption;
        }

        public void UpdateMessage(string text)
        {
            mText = text;
            richTextBox1.Clear();
            richTextBox1.AppendText(text);
        }

        /// <summary>
        /// Passes the caption to LowLevelUtils.CloseMessageBox, then closes this form and returns
        /// Cancel.
        /// </summary>
        public DialogResult CloseMessageBox(string caption)
        {
            LowLevelUtils.CloseMessageBox(caption);
            mResult = DialogResult.Cancel;
            this.Close();
            return mResult;
        }

        /// <summary>
        /// Uses the standard dialog owned by this form with a possibly null mCaption, not this
        /// form's own layout.
        /// </summary>
        public DialogResult ShowMessageBox()
        {
            mResult = MessageBox.Show(this, mText, mCaption, mButtons, mIcon);
            return mResult;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            mResult = DialogResult.No;
            this.Close();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            mResult = DialogResult.Yes;
            this.Close();
        }

        private void frmMessageBox_Paint(object sender, PaintEventArgs e)
        {
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            this.TopMost = true;
        }

        private void frmMessageBox_Load(object sender, EventArgs e)
        {
            this.Location = new Point(Screen.PrimaryScreen.WorkingArea.Width / 2 - this.Width / 2, Screen.PrimaryScreen.WorkingArea.Height / 2 - this.Height / 2);
        }

        /// <summary>
        /// Collapses every selection back to position 0, so the user cannot highlight the text.
        /// </summary>
        private void richTextBox1_SelectionChanged(object sender, EventArgs e)
        {
            // Mono raises this event again for the selection set below; a selection already
            // collapsed at 0 needs nothing.
            if (richTextBox1.SelectionStart == 0 && richTextBox1.SelectionLength == 0)
                return;
            richTextBox1.ReadOnly = true;
            richTextBox1.SelectionBackColor = Color.White;
            richTextBox1.SelectionStart = 0;
            richTextBox1.SelectionLength = 0;
            richTextBox1.DeselectAll();
        }    
    }
}
