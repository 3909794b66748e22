/*
 * Dialog bound to a StatProject whose isok flag tells the caller how it closed: true only after
 * the save button, and false after cancel or any other way of closing the window.
 */
using System.Windows;
using System.Windows.Controls;
using dorvatra.models;

namespace dorvatra.forms
{
	/// <summary>
	/// Логика взаимодействия для StatModelGroup_Form.xaml
	/// </summary>
	public partial class StatModelGroup_Form : Window
	{
		public StatProject prj { get; set; }
		public bool isok { get; set; }

		public StatModelGroup_Form(StatProject pprj)
		{
			InitializeComponent();
			prj = pprj;
			DataContext = prj;
			isok = false;
		}

		private void BTN_SAVE_Click(object sender, RoutedEventArgs e)
		{
			isok = true;
			Close();
		}

		private void BTN_CANCEL_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
