/*
 * Shows a warning dialog that binds to itself. blocksApproval chooses between Yes/No buttons and a
 * single OK button, exposed as the complementary YesNoButton and OkButton properties. The button
 * handlers and ExternalClose record the outcome in Result as a Windows Forms DialogResult before
 * closing. The constructor calls ScreenManager.WarningOpened, and the Closing handler calls
 * WarningClosed, so each open is paired with a close notification.
 */
using System;
using System.Windows;
using System.Windows.Media;

using System.ComponentModel;

using System.Windows.Forms;
using System.Drawing;

namespace Thunderbolt.GUI {
    /// <summary>
    /// Interaction logic for WarningMessageBox.xaml
    /// </summary>
    public partial class WarningMessageBox : Window, INotifyPropertyChanged {
        /// <summary>
        /// Starts as None. OnButtonYes sets Yes, OnButtonNo sets No, and ExternalClose sets Cancel;
        /// any other way of closing leaves None.
        /// </summary>
        public DialogResult Result;
        private string _warning;
        private bool _yesNoButton;
        public bool YesNoButton {
            get { return _yesNoButton; }
            // OkButton is derived from YesNoButton, so both names are raised. Without the second
            // notification, bindings to OkButton would keep showing the old state.
            set {
                _yesNoButton = value;
                OnPropertyChanged("YesNoButton");
                OnPropertyChanged("OkButton");
            }
        }
        public bool OkButton {
            get { return !YesNoButton; }
        }
        public string warning
        {
            get { return _warning; }
            set
            {
                _warning = value;
                OnPropertyChanged("warning");
            }
        }

        public WarningMessageBox(string text, string caption, bool blocksApproval = false) {
            InitializeComponent();

            // Paired with ScreenManager.WarningClosed in WarningWindow_Closing.
            ScreenManager.WarningOpened();

            this.DataContext = this;
            this.Title = caption;
            this.warning = text;
            // With blocksApproval false (the default), the dialog shows only the OK button.
            YesNoButton = blocksApproval;
            Result = System.Windows.Forms.DialogResult.None;
        }

        public ImageSource WarningImage => LowLevelUtils.GetSystemIconAsImage(SystemIcons.Warning);

        public bool Suppressed { get; set; }

        private void OnButtonNo(object sender, RoutedEventArgs e)
        {
            Result = System.Windows.Forms.DialogResult.No;
            Close();
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // Each activation resets the state to Normal, so a minimized or maximized warning
            // comes back at normal size when it is brought forward.
            WindowState = WindowState.Normal;
        }

        private void OnButtonYes(object sender, RoutedEventArgs e)
        {
            Result = System.Windows.Forms.DialogResult.Yes;
            Close();
        }

        /// <summary>
        /// Lets other code close the dialog with Result set to Cancel, which callers can tell apart
        /// from a Yes or No answer.
        /// </summary>
        public void ExternalClose()
        {
            Result = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }
        public delegate void OnOk();

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means an unsubscribe between the null check and the
            // call cannot leave a null to invoke.
            var handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        private void WarningWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ScreenManager.WarningClosed();
        }
    }
}
