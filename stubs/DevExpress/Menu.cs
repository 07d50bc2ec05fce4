// Stand-in for DevExpress.Utils.Menu popup menus (a commercial library no registry serves).
using System;
using System.Collections.Generic;

namespace DevExpress.Utils.Menu
{
    public class DXPopupMenu
    {
        public List<DXMenuItem> Items { get; } = new List<DXMenuItem>();
    }

    public class DXMenuItem
    {
        readonly EventHandler click;

        /// <summary>
        /// The handler is fixed at construction here; DevExpress also offers a Click event.
        /// </summary>
        public DXMenuItem(string caption, EventHandler click)
        {
            Caption = caption;
            this.click = click;
        }

        public string Caption { get; set; }

        internal void OnClick()
        {
            click?.Invoke(this, EventArgs.Empty);
        }
    }
}
