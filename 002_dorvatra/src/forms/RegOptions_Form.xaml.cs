/*
 * Window for editing the application-wide regression options in App.regOptions. The tab control
 * binds straight to its regOptionsET collection, so edits change the shared object directly. Save
 * persists that object, while cancel only closes and leaves the edits already applied in memory.
 */
using System.Windows;
using System.Windows.Controls;
using dorvatra.models;
using dorvatra.common;
using ZedGraph;

namespace dorvatra.forms
{
	/// <summary>
	/// Логика взаимодействия для RegOptions_Form.xaml
	/// </summary>
	public partial class RegOptions_Form : Window
	{
		public RegOptions_Form()
		{
			InitializeComponent();
			tcRegOptionsET.ItemsSource = App.regOptions.regOptionsET;
		}

		private void UpdateLB()
		{
		}

		private void BTN_SAVE_Click(object sender, RoutedEventArgs e)
		{
			App.regOptions.Save();
			Close();
		}

		private void BTN_CANCEL_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void BTN_HELP_Click(object sender, RoutedEventArgs e)
		{
			App.OpenHelp("#_Toc506739925");
		}
	}
}
