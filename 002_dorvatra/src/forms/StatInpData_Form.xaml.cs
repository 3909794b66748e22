/*
 * Window that loads input data into a StatProject from a file. It makes sure a mapping exists,
 * then lets the user pick a file through a dialog filtered by the mapping's file mask. On commit
 * it runs LoadInpData behind a splash screen. An empty return message closes the form, and any
 * other text is shown to the user.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using dorvatra.models;
using Microsoft.Win32;

namespace dorvatra.forms
{
	/// <summary>
	/// Логика взаимодействия для StatInpData_Form.xaml
	/// </summary>
	public partial class StatInpData_Form : Window
	{
		public StatProject statPrj;

		public StatInpData_Form(StatProject pstatPrj)
		{
			InitializeComponent();
			statPrj = pstatPrj;
			// When no mapping is set, the one returned for id -1 is used, so the file filter below
			// has a mask.
			if (statPrj.mapping == null) statPrj.mapping = statPrj.GetMappoingById(-1);
			GbData.DataContext = statPrj;
		}

		private void BTN_CANCEL_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void BTN_COMMIT_Click(object sender, RoutedEventArgs e)
		{
			SplashScreen splashScreen = new SplashScreen("Resources/SplashScreen.png");
			splashScreen.Show(false);
			string returnMsg = statPrj.LoadInpData();
			splashScreen.Close(TimeSpan.FromMilliseconds(500));

			if (returnMsg=="") Close();
			else MessageBox.Show(returnMsg);
		}

		private void Button_Click_1(object sender, RoutedEventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			// The mask serves as both the filter's description and its pattern; for example, *.xls
			// becomes "*.xls|*.xls".
			if (statPrj.mapping != null) openFileDialog.Filter = statPrj.mapping.filemask + "|" + statPrj.mapping.filemask;
			bool? result = openFileDialog.ShowDialog();
			// A cancelled dialog leaves the previously chosen file name unchanged.
			if (result == false || result == null)
				return;
			statPrj.fileName = openFileDialog.FileName;
			FileNameTB.Text = openFileDialog.FileName;
		}
	}
}
