/*
 * Dialog that either creates a new calculation method for a characteristic type from a given
 * equation or edits an existing one, and binds the form to that object.
 */
using System.Windows;
using System.Windows.Controls;
using dorvatra.models;

namespace dorvatra.forms
{
	/// <summary>
	/// Логика взаимодействия для AddModel_Form.xaml
	/// </summary>
	public partial class AddModel_Form : Window
	{
		public CalcMethods cm { get; set; }

		public AddModel_Form(int pcharTypeId, string pequation, CalcMethods pcm=null)
		{
			InitializeComponent();
			// A null pcm selects add mode, where a fresh object with id 0 is built around
			// pequation and only the add button is shown; otherwise the passed object is edited in
			// place and only the save button is shown.
			if (pcm == null)
			{
				Title = App.Dict.GetValue("MM_ADDMODEL", "", false).ToString();
				cm = new CalcMethods(0, "CLM_", pcharTypeId, "", "", 0, 0, pequation);
				BTN_ADDMODEL.Visibility = Visibility.Visible;
				BTN_SAVE.Visibility = Visibility.Collapsed;
			}
			else
			{
				Title = App.Dict.GetValue("MM_EDITMODEL", "", false).ToString();
				cm = pcm;
				BTN_ADDMODEL.Visibility = Visibility.Collapsed;
				BTN_SAVE.Visibility = Visibility.Visible;
			}

			this.DataContext = cm;
		}

		private void BTN_CANC_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void BTN_ADDMODEL_Click(object sender, RoutedEventArgs e)
		{
			// Save runs before Close so the new method is stored even though the form is
			// discarded.
			cm.Save();
			Close();
		}
	}
}
