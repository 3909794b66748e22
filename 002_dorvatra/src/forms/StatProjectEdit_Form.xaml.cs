/*
 * Dialog for editing a StatProject's name and description through bindings. The old values are
 * stored when the form opens. Save sets isOk and keeps the edits, while cancel writes the old
 * values back.
 */
using System.Windows;
using System.Windows.Controls;
using dorvatra.models;

namespace dorvatra.forms
{
	/// <summary>
	/// Логика взаимодействия для StatProjectEdit_Form.xaml
	/// </summary>
	public partial class StatProjectEdit_Form : Window
	{
		public bool isOk;
		StatProject statPrj { get; set; }
		string oldNm { get; set; }
		string oldDsc { get; set; }

		public StatProjectEdit_Form(StatProject pstatPrj)
		{
			InitializeComponent();
			statPrj = pstatPrj;
			DataContext = statPrj;
			// These copies are taken before any edits so that cancel can restore them; closing the
			// window another way keeps the edits with isOk false.
			oldNm = statPrj.nm;
			oldDsc = statPrj.dsc;
		}

		private void BTN_SAVE_Click(object sender, RoutedEventArgs e)
		{
			isOk = true;
			Close();
		}

		private void BTN_CANCEL_Click(object sender, RoutedEventArgs e)
		{
			statPrj.nm = oldNm;
			statPrj.dsc = oldDsc;
			Close();
		}
	}
}
