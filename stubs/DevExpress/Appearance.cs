// Stand-in for DevExpress.Utils appearance objects and enums (a commercial library no registry serves).
using System;
using System.Drawing;

namespace DevExpress.Utils
{
    /// <summary>
    /// These enums lack members DevExpress has: Center in both alignments, Bottom in VertAlignment
    /// and Wrap in WordWrap.
    /// </summary>
    public enum HorzAlignment { Default, Near, Far }
    public enum VertAlignment { Default, Top }
    public enum WordWrap { Default, NoWrap }

    // Look of a control; the owner applies it whenever a value changes.
    public class AppearanceObject
    {
        Color backColor, backColor2;
        Font font;
        internal event EventHandler Changed;

        public AppearanceObject()
        {
            Options = new AppearanceOptions(this);
            TextOptions = new TextOptions(this);
        }

        public AppearanceOptions Options { get; }
        public TextOptions TextOptions { get; }
        public Color BackColor { get { return backColor; } set { backColor = value; OnChanged(); } }
        public Color BackColor2 { get { return backColor2; } set { backColor2 = value; OnChanged(); } }
        public Font Font { get { return font; } set { font = value; OnChanged(); } }

        internal void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class AppearanceOptions
    {
        readonly AppearanceObject owner;
        bool useBackColor, useForeColor, useFont, useTextOptions;

        internal AppearanceOptions(AppearanceObject owner) { this.owner = owner; }

        public bool UseBackColor { get { return useBackColor; } set { useBackColor = value; owner.OnChanged(); } }
        public bool UseForeColor { get { return useForeColor; } set { useForeColor = value; owner.OnChanged(); } }
        public bool UseFont { get { return useFont; } set { useFont = value; owner.OnChanged(); } }
        public bool UseTextOptions { get { return useTextOptions; } set { useTextOptions = value; owner.OnChanged(); } }
    }

    public class TextOptions
    {
        readonly AppearanceObject owner;
        HorzAlignment hAlignment;
        VertAlignment vAlignment;
        WordWrap wordWrap;

        internal TextOptions(AppearanceObject owner) { this.owner = owner; }

        public HorzAlignment HAlignment { get { return hAlignment; } set { hAlignment = value; owner.OnChanged(); } }
        public VertAlignment VAlignment { get { return vAlignment; } set { vAlignment = value; owner.OnChanged(); } }
        public WordWrap WordWrap { get { return wordWrap; } set { wordWrap = value; owner.OnChanged(); } }
    }
}
