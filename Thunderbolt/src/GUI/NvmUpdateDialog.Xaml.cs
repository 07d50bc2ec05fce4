/*
 * Shows a warning dialog about an NVM update. Its XAML binds to the window's own commands: one
 * closes the dialog, and one opens the link string from the string table.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Drawing;

namespace Thunderbolt.GUI
{
    /// <summary>
    /// Interaction logic for NvmUpdateDialog.xaml.
    /// </summary>
    public partial class NvmUpdateDialog : Window
    {
        private ICommand _closeCommand;
        private ICommand _openHyperlink;
        public NvmUpdateDialog()
        {
            InitializeComponent();
            // Binding to the window itself exposes WarningImage, CloseCommand and OpenHyperlink to
            // the XAML.
            DataContext = this;
        }

        public ImageSource WarningImage => LowLevelUtils.GetSystemIconAsImage(SystemIcons.Warning);

        /// <summary>
        /// Each command is created on first access and then cached in its backing field, so every
        /// binding receives the same instance.
        /// </summary>
        public ICommand CloseCommand => _closeCommand ?? (_closeCommand = new CommandHelper(o => Close()));
        public ICommand OpenHyperlink
        {
            get
            {
                return _openHyperlink ?? (_openHyperlink = new CommandHelper(o =>
                {
                    try
                    {
                        // Process.Start hands the link to the shell's default handler. Any
                        // exception from it is caught and dropped, so the dialog stays open
                        // without an error.
                        Process.Start(Thunderbolt.Resources.StringTable.WARNING_NVM_UPDATE_LINK);
                    }
                    catch { }
                }));
            }
        }

    }
}
