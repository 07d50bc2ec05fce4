// Stand-in for DevExpress.XtraEditors controls (a commercial library no registry serves): each is the Windows Forms control it resembles.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Menu;

namespace DevExpress.XtraEditors
{
    public enum LabelAutoSizeMode { Default, None }

    public class XtraForm : Form
    {
        public XtraForm()
        {
            Appearance.Changed += (s, e) => { if (Appearance.Options.UseBackColor) BackColor = Appearance.BackColor; };
            IconOptions = new FormIconOptions(this);
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public FormIconOptions IconOptions { get; }
    }

    public class FormIconOptions
    {
        readonly Form owner;

        internal FormIconOptions(Form owner) { this.owner = owner; }

        public Icon Icon { get { return owner.Icon; } set { owner.Icon = value; } }
        public bool ShowIcon { get { return owner.ShowIcon; } set { owner.ShowIcon = value; } }
    }

    public class SimpleButton : Button
    {
        public SimpleButton()
        {
            Appearance.Changed += (s, e) => { if (Appearance.Options.UseBackColor) BackColor = Appearance.BackColor; };
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        /// <summary>
        /// No handler watches these two appearances, so hovering or pressing leaves the look
        /// unchanged here, unlike DevExpress, which paints them in those states.
        /// </summary>
        public AppearanceObject AppearanceHovered { get; } = new AppearanceObject();
        public AppearanceObject AppearancePressed { get; } = new AppearanceObject();
    }

    // A button that opens its popup menu below itself.
    public class DropDownButton : Button
    {
        public DXPopupMenu DropDownControl { get; set; }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (DropDownControl == null)
                return;
            ContextMenuStrip strip = new ContextMenuStrip();
            foreach (DXMenuItem item in DropDownControl.Items)
            {
                DXMenuItem menuItem = item;
                strip.Items.Add(menuItem.Caption, null, (s, a) => menuItem.OnClick());
            }
            // Every click opens the menu here, after the Click handlers run; DevExpress opens it
            // only from the arrow part unless the button is set to act as a drop-down.
            strip.Show(this, new Point(0, Height));
        }
    }

    public class LabelControl : Label
    {
        public LabelControl()
        {
            Appearance.Changed += (s, e) => ApplyAppearance();
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        /// <summary>
        /// Stored but never read here, whereas DevExpress uses it to size the label.
        /// </summary>
        public LabelAutoSizeMode AutoSizeMode { get; set; }

        // Drawn by hand: a Windows Forms label hides a line that does not fit whole, and cannot keep from wrapping.
        protected override void OnPaint(PaintEventArgs e)
        {
            TextFormatFlags flags = AutoEllipsis ? TextFormatFlags.EndEllipsis : TextFormatFlags.Default;
            if (Appearance.TextOptions.WordWrap != WordWrap.NoWrap)
                flags |= TextFormatFlags.WordBreak;
            if (TextAlign == ContentAlignment.TopRight)
                flags |= TextFormatFlags.Right;
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, Enabled ? ForeColor : SystemColors.GrayText, flags);
        }

        void ApplyAppearance()
        {
            if (Appearance.Options.UseFont && Appearance.Font != null)
                Font = Appearance.Font;
            if (Appearance.Options.UseBackColor)
                BackColor = Appearance.BackColor;
            if (Appearance.Options.UseTextOptions)
                TextAlign = Appearance.TextOptions.HAlignment == HorzAlignment.Far ? ContentAlignment.TopRight : ContentAlignment.TopLeft;
        }
    }

    public class TextEdit : TextBox
    {
        public TextEdit()
        {
            Properties = new RepositoryItemTextEdit(this);
        }

        public RepositoryItemTextEdit Properties { get; }
    }

    // Settings of a TextEdit, handed on to its text box.
    public class RepositoryItemTextEdit : ISupportInitialize
    {
        readonly TextBox owner;

        internal RepositoryItemTextEdit(TextBox owner)
        {
            this.owner = owner;
            Appearance.Changed += (s, e) => { if (Appearance.Options.UseFont && Appearance.Font != null) owner.Font = Appearance.Font; };
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public int MaxLength { get { return owner.MaxLength; } set { owner.MaxLength = value; } }
        public char PasswordChar { get { return owner.PasswordChar; } set { owner.PasswordChar = value; } }

        public void BeginInit() { }
        public void EndInit() { }
    }
}
