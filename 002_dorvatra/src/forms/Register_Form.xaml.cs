/*
 * Registration window that binds App.LicInfo to the data group and lets the user produce a license
 * request once CheckFields passes. A one-year request goes to a file the user picks, and a
 * one-month request is written with an empty path; each uses a new GUID. Commit either closes the
 * window or rebinds the data, and the Closing handler calls OpenOneFile.
 */
using System;
using System.Windows;

namespace dorvatra.forms
{
	/// <summary>
	/// Логика взаимодействия для Register_Form.xaml
	/// </summary>
	public partial class Register_Form : Window
	{
		public Register_Form()
		{
			InitializeComponent();
			GbData.DataContext = App.LicInfo;
		}

		private void BTN_CANCEL_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			if (App.LicInfo.CheckFields())
			{
				Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
				saveFileDialog.Filter = "Request files (*.txt)|*.txt";
				// The same GUID appears in the suggested file name and is passed to the request,
				// so the file request_<guid>.txt carries the id it contains.
				string guid = Guid.NewGuid().ToString();
				saveFileDialog.FileName = "request_" + guid + ".txt";
				bool? result = saveFileDialog.ShowDialog();
				if (result == true)
				{
					App.LicInfo.WriteRqFile(saveFileDialog.FileName, DateTime.Now.AddYears(1), guid);
				}
			}
		}

		private void BTN_COMMIT_Click(object sender, RoutedEventArgs e)
		{
			if (App.LicInfo.Commit())
			{
				Close();
			}
			else
			{
				//обновитть интерфейс
				GbData.DataContext = null;
				// Resetting to null first makes WPF re-read every binding from App.LicInfo;
				// assigning the same object again would not refresh the fields after a failed
				// commit.
				GbData.DataContext = App.LicInfo;
			}
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			App.LicInfo.OpenOneFile();
		}

		private void Button_Click_1(object sender, RoutedEventArgs e)
		{
			if (App.LicInfo.CheckFields())
			{
				string guid = Guid.NewGuid().ToString();
				if (App.LicInfo.WriteRqFile("", DateTime.Now.AddMonths(1), guid))
				{
					Close();
				}
			}
		}

		private void Help_Click(object sender, RoutedEventArgs e)
		{
			// The splash screen stays up while the help form is constructed and is closed
			// immediately before that form is shown modally.
			SplashScreen splashScreen = new SplashScreen("Resources/SplashScreen.png");
			splashScreen.Show(false);
			info_help_Form infoHelpForm = new info_help_Form("Register_Form", 1);
			splashScreen.Close(TimeSpan.Zero);
			infoHelpForm.ShowDialog();
			infoHelpForm = null;
		}
	}
}
