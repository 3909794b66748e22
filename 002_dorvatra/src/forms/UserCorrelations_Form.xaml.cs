/*
 * Lists calculation methods whose regoptions is not '1' and lets the user open one for editing or
 * delete it. Rows are read into an observable collection, and the grid binds to it through the
 * form set as its DataContext.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DBUtil;
using System.Data;
using System.Collections.ObjectModel;
using dorvatra.models;

namespace dorvatra.forms
{
    /// <summary>
    /// Логика взаимодействия для UserCorrelations_Form.xaml
    /// </summary>
    public partial class UserCorrelations_Form : Window
    {

        /// <summary>
        /// Grid source; removals here show up in the grid because ObservableCollection raises
        /// change notifications.
        /// </summary>
        public ObservableCollection<CalcMethods> cms { get; set; }
        public UserCorrelations_Form()
        {
            InitializeComponent();
            cms = new ObservableCollection<CalcMethods>();
            ResultData rd;
            // When App.adm is 0, methods with a null or empty equation are hidden; otherwise they
            // are listed too. Both queries treat a null regoptions as '0', so only rows with
            // regoptions '1' are left out.
            if (App.adm == 0)
            { 
                rd = App.db.OpenSQLP("select cm.id, cm.mnemo, cm.link_chartypes, cm.equation from calcmethods cm where coalesce(cm.equation, '') != '' and coalesce(cm.regoptions, '0') != '1'", null, false, true);
            }
            else
            {
                rd = App.db.OpenSQLP("select cm.id, cm.mnemo, cm.link_chartypes, cm.equation from calcmethods cm where coalesce(cm.regoptions, '0') != '1'", null, false, true);
            }
            CalcMethods cm;
            foreach (DataRow dr in rd.Data.Rows)
            {
                cm = new CalcMethods(Helper.getInt(dr["id"].ToString()), dr["mnemo"].ToString(), Helper.getInt(dr["link_chartypes"].ToString()), "", "", 0, 0, dr["equation"].ToString());
                cms.Add(cm);
            }
            // Setting null first makes the bindings re-read cms, even if the DataContext was
            // already this form.
            CMsDG.DataContext = null;
            CMsDG.DataContext = this;
        }

        #region UI Events

        private void BTN_CANC_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void CMsDG_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            CalcMethods cm = (CalcMethods)CMsDG.SelectedItem;
            if (cm != null)
            {
                // Opens the method's chart type and equation in AddModel_Form as a modal dialog.
                AddModel_Form amf = new AddModel_Form(cm.chartype, cm.equation, cm);
                amf.ShowDialog();
            }
        }
        private void BTN_DEL_Click(object sender, RoutedEventArgs e)
        {
            CalcMethods cm = (CalcMethods)CMsDG.SelectedItem;
            if (cm != null)
            {
                MessageBoxResult res = MessageBox.Show(((object)App.Dict.GetValue("MSG_DEL", "", false)).ToString(), ((object)App.Dict.GetValue("MSG_DEL", "", false)).ToString(), MessageBoxButton.YesNo);
                if (res == MessageBoxResult.Yes)
                {
                    // The record is deleted and removed from the list only after the user answers
                    // Yes; the same dictionary text serves as both title and message.
                    cm.Delete();
                    cms.Remove(cm);
                }
            }
        }
        #endregion
    }
}
