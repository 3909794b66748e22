/*
 * Settings window that forwards to the FeaSettings_ViewModel in DataContext. OK applies changes
 * through UpdateObjects and closes. Button_Click_1 starts plan editing and leaves the window open.
 * Help opens a modal help window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ZedGraph;

namespace dorvatra.forms
{
  /// <summary>
  /// Логика взаимодействия для FeaSettings_Form.xaml
  /// </summary>
  public partial class FeaSettings_Form : Window
  {

    public FeaSettings_Form()
    {
      InitializeComponent();      
    }

    private void BTN_OK_Click(object sender, RoutedEventArgs e)
    {
      if(DataContext != null)
        ((FeaSettings_ViewModel)DataContext).UpdateObjects();
      Close();
    }


    private void Help_Click(object sender, RoutedEventArgs e)
    {
      var splashScreen = new System.Windows.SplashScreen("Resources/SplashScreen.png");
      // Show(false) keeps the splash image up until Close is called, so it covers only the time
      // taken to build the help form.
      splashScreen.Show(false);
      forms.info_help_Form EnterForm = new forms.info_help_Form("FeaSettings_Form", 1);
      // TimeSpan.Zero removes the splash at once, before the modal dialog appears.
      splashScreen.Close(TimeSpan.Zero);
      EnterForm.ShowDialog();
      EnterForm = null;
    }

    private void Button_Click_1(object sender, RoutedEventArgs e)
    {
      if (DataContext != null)
        ((FeaSettings_ViewModel)DataContext).EditPlan();
    }
  }
}
