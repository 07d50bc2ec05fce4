/*
 * Settings dialog that reads the current policy and controller details through Wmi when it is
 * built and shows them. On OK it makes sure the service is running, writes the two policy choices
 * back, and then calls the callback the caller supplied.
 */
using System;
using System.Windows.Forms;

namespace Thunderbolt
{
    public partial class frmSettings : Form
    {
        public delegate void DelPolicyChanged();
        private DelPolicyChanged PolicyChanged;
        /// <summary>
        /// If either Wmi read returns null, the matching controls keep their designer defaults and
        /// the dialog still opens.
        /// </summary>
        public frmSettings(DelPolicyChanged PolicyChangedDelegation)
        {
            PolicyChanged = PolicyChangedDelegation;
            InitializeComponent();
            TbtSettings settings = Wmi.GetSettings();
            TbtControllerDetails details = Wmi.GetControllerDetails();
            lblAppVerVal.Text = System.Windows.Forms.Application.ProductVersion;

            if (settings != null)
            {
                rtbnCertifiedOnly.Checked = settings.CertifiedOnly;
                // Both radio buttons are set explicitly, so exactly one of them reflects the
                // stored policy.
                rbtnAllowNonCertified.Checked = !settings.CertifiedOnly;
                chbxOverrideFirstDepth.Checked = settings.OverrideFirstDepth;
            }

            if (details != null)
            {
                lblFWVersionValue.Text = details.FWVersion;
                lblSWVersionVal.Text = details.DriverVersion;
                lblSecurityLevelValue.Text = details.SecurityLevelString;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // If the service cannot be started, nothing is written and the dialog stays open;
            // CheckAndStartService has already shown the error.
            if (!ServiceUtils.CheckAndStartService())
            {
                return;
            }

            TbtSettings newSettings = new TbtSettings()
            {
                CertifiedOnly = rtbnCertifiedOnly.Checked,
                OverrideFirstDepth = chbxOverrideFirstDepth.Checked
            };
            
            Wmi.SetSettings(newSettings);

            // The callback runs only after SetSettings has been called. Cancel closes the dialog
            // without calling it.
            if (PolicyChanged != null)
            {
                PolicyChanged();
            }

            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
