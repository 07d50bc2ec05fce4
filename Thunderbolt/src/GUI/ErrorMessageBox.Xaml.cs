/*
 * Shows an error dialog whose bindings resolve against the window itself. The caption becomes the
 * title, and the text goes into the change-notifying error property. The callback passed to the
 * constructor runs when the window closes, unless the application reports that the service is
 * going down.
 */
using System.Windows;
using System.Windows.Media;

using System.ComponentModel;

using System.Drawing;

namespace Thunderbolt.GUI
{
    /// <summary>
    /// Interaction logic for ErrorMessageBox.xaml
    /// </summary>
    public partial class ErrorMessageBox : Window, INotifyPropertyChanged
    {
        string _error;
        public string error
        {
            get { return _error; }
            set
            {
                _error = value;
                // Raising the change event lets bound text update when error is set after the
                // window is shown.
                OnPropertyChanged("error");
            }
        }

        OnOk OKClick;
        public ErrorMessageBox(string text, string caption, OnOk func)
        {
            InitializeComponent();

            // Setting the DataContext to the window itself lets the XAML bind directly to error
            // and ErrorImage.
            this.DataContext = this;
            this.Title = caption;
            this.error = text;
            this.OKClick = func;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string property) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// Each read calls the icon conversion again; the result is not cached.
        /// </summary>
        public ImageSource ErrorImage => LowLevelUtils.GetSystemIconAsImage(SystemIcons.Error);

        private void OnButtonOK(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ErrorWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing fires for every way the window can close, not just the OK button, so the
            // callback runs on any close. It is skipped while App.IsServiceGoingDown is true.
            if (null != OKClick && !(Application.Current as App).IsServiceGoingDown)
            {
                OKClick();
            }
        }

        public delegate void OnOk();
    }
}
