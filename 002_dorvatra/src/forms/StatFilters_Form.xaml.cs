/*
 * Dialog for editing the filter list of a StatProject. The grid binds to the project, and the add
 * and delete buttons change statPrj.filters in memory. Only the save button calls SaveFilters and
 * sets needColUpdate.
 */
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using FirebirdSql.Data.FirebirdClient;
using dorvatra.models;

namespace dorvatra.forms
{
	/// <summary>
	/// Логика взаимодействия для StatFilters_Form.xaml
	/// </summary>
	public partial class StatFilters_Form : Window
	{
		public StatProject statPrj;
		/// <summary>
		/// Stays false unless the form was closed through save, so the caller can tell whether
		/// columns need refreshing.
		/// </summary>
		public bool needColUpdate;

		public StatFilters_Form(StatProject pstatPrj)
		{
			InitializeComponent();
			statPrj = pstatPrj;
			StatFiltersDG.DataContext = statPrj;
		}

		private void BTN_ADD_Click(object sender, RoutedEventArgs e)
		{
			// The new filter gets zero and null arguments plus the project's column list.
			statPrj.filters.Add(new StatFilter(0, null, 0, 0, statPrj.columns));
		}

		private void BTN_DEL_Click(object sender, RoutedEventArgs e)
		{
			MessageBoxResult result = MessageBox.Show(App.Dict.GetValue("MSG_DEL", "", false).ToString(), App.Dict.GetValue("MSG_DEL", "", false).ToString(), MessageBoxButton.YesNo);
			if (result == MessageBoxResult.Yes)
			{
				// If nothing is selected, the cast yields null and the list is asked to remove
				// null.
				statPrj.filters.Remove(StatFiltersDG.SelectedItem as StatFilter);
			}
		}

		private void BTN_FORMSAVE_Click(object sender, RoutedEventArgs e)
		{
			statPrj.SaveFilters();
			needColUpdate = true;
			Close();
		}

		/// <summary>
		/// Closing without saving leaves any additions or removals already made to statPrj.filters
		/// in memory.
		/// </summary>
		private void BTN_CANC_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
