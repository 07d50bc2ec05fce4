/*
 * Dialog offering to restart with administrator rights: OK logs the choice, asks the shared
 * ScreenManager to run as admin and closes, while Cancel runs the caller's callback and closes.
 */
using System.Windows;
using System.Windows.Media;
using Thunderbolt.Model;

namespace Thunderbolt
{
  /// <summary>
  /// Interaction logic for runaasadminwindow.xaml
  /// </summary>
  public partial class RunaAsAdminWindow : Window
  {
    public delegate void VoidFunc();

    VoidFunc onCancelFunc;
    ScreenManager screenManager = ScreenManager.Instance;

    public RunaAsAdminWindow(VoidFunc func)
    {
      InitializeComponent();

      DataContext = this; //enabled binding

      onCancelFunc = func;
    }

    private void OnButtonOK(object sender, RoutedEventArgs e)
    {
      EtwLogger.Log.Gui("Run As Admin", "");
      screenManager.RunAsAdmin();
      this.Close();
    }

    public ImageSource ShieldImage
    {
      get { return LowLevelUtils.GetUacImageSource(); }
    }

    private void OnButtonCancel(object sender, RoutedEventArgs e)
    {
      // The cancel callback is skipped while the application reports its service is going down;
      // the window closes either way.
      if (!(System.Windows.Application.Current as App).IsServiceGoingDown)
      {
        onCancelFunc();
      }
      this.Close();
    }
  }
}
