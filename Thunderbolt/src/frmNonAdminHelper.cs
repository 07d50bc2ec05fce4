/*
 * Tells a user without administrator rights that managing devices needs them. OK relaunches the
 * application elevated with the command word it was given and, when that starts, closes this
 * instance through the AppCloser callback; Cancel only closes the window.
 */
using System;
using System.Windows.Forms;
using Thunderbolt.Model;

namespace Thunderbolt
{
    public partial class frmNonAdminHelper : Form
    {
        public delegate void AppCloser();
        private AppCloser mAppCloser;
        private string mArg;

        /// <summary>
        /// Set once the window has closed, so the caller builds a new one next time.
        /// </summary>
        public bool IsClosed { get; private set; }

        public frmNonAdminHelper(string arg, AppCloser closer)
        {
            InitializeComponent();
            mArg = arg;
            mAppCloser = closer;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            Logger.Instance.WriteLog("frmNonAdminHelper: running elevated with " + mArg);
            if (LowLevelUtils.RunYourself(mArg, true))
            {
                Close();
                mAppCloser();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            IsClosed = true;
            base.OnFormClosed(e);
        }
    }
}
