/*
 * Dialog for a height mark. Each of its three buttons passes the action to the
 * AddHeightMark_ViewModel set as DataContext (Cancel, Save or Delete) and then closes the window.
 */
using System.Windows;
using System.Windows.Controls;

namespace dorvatra.forms
{
  /// <summary>
  /// Логика взаимодействия для AddHeightMark_Form.xaml
  /// </summary>
  public partial class AddHeightMark_Form : Window
  {
    public AddHeightMark_Form()
    {
      InitializeComponent();
    }

    private void BTN_CANCEL_Click(object sender, RoutedEventArgs e)
    {
      // Without a view model the action is skipped, but the window still closes.
      if (DataContext != null)
        ((AddHeightMark_ViewModel)DataContext).Cancel();
      Close();
    }

    private void BTN_COMMIT_Click(object sender, RoutedEventArgs e)
    {
      if (DataContext != null)
        ((AddHeightMark_ViewModel)DataContext).Save();
      Close();
    }

    private void BTN_DEL_Click(object sender, RoutedEventArgs e)
    {
      if (DataContext != null)
        ((AddHeightMark_ViewModel)DataContext).Delete();
      Close();
    }
  }
}
