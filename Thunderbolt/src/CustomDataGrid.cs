/*
 * The grid of frmManageACL: a DataGridView whose rows only ever need a vertical scroll bar, since
 * its name column fills the width.
 */
using System.Windows.Forms;

namespace Thunderbolt
{
    public class CustomDataGrid : DataGridView
    {
        public void SetVerticalBar()
        {
            ScrollBars = ScrollBars.Vertical;
        }
    }
}
