/*
 * Shows a window for editing an existing project or entering a new one. The constructor that takes
 * a Projects object fills the text boxes through LoadData. The save button first checks both
 * coordinates, then copies every box into prj, creating a new Projects object if there is none. It
 * then either saves the record or creates it and passes the new id to App.changeProject, and
 * closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.Data.Sql;
using System.Data.OleDb;
using System.Data.SqlClient;
using dorvatra.models;


namespace dorvatra.forms
{
    /// <summary>
    /// Логика взаимодействия для ProjectProperty_Form.xaml
    /// </summary>
    public partial class ProjectProperty_Form : Window
    {
        /// <summary>
        /// id редактируемой записи. Для новых записей 0
        /// </summary>
        public int idProject = 0;
        /// <summary>
        /// The project being edited; it stays null when the parameterless constructor is used, and
        /// Button_Click then creates a new one.
        /// </summary>
        public Projects prj = null;
        public ProjectProperty_Form()
        {
            InitializeComponent();
        }
        public ProjectProperty_Form(Projects pprj)
        {
            InitializeComponent();
            prj = pprj;
            // LoadData must run after InitializeComponent, because it writes into the named text
            // boxes.
            LoadData();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Both coordinates are checked before anything is written into prj, so bad input
            // leaves the record untouched and the window open.
            if ((!DBUtil.Helper.isDouble(LATITUDE.Text)) || (!DBUtil.Helper.isDouble(LONGITUDE.Text)))
            {
                MessageBox.Show(App.Dict.GetValue("MSG_WRONG_COORDS", "", false).ToString());
                return;
            }
            if (this.prj == null)
            {
                prj = new Projects();
                prj.id = 0;
            }

            prj.nm = NM.Text;
            prj.adress = ADRESS.Text;
            prj.latitude = DBUtil.Helper.getDbl(LATITUDE.Text);
            prj.longitude = DBUtil.Helper.getDbl(LONGITUDE.Text);
            prj.k= DBUtil.Helper.getDbl(EDT_K.Text) ;
            prj.foremanname = FOREMANNAME.Text;
            prj.ordernum = ORDERNUM.Text;
            if (prj.guid.ToString() == "") prj.guid = Guid.NewGuid();
            // A positive id means an existing record, which is updated; id 0 means a new record is
            // created.
            if (prj.id > 0) prj.Save();
            else
            {
                prj.Create();
                App.changeProject(prj.id, 0d, 0d, 1d);
            };

            this.Close();
        }

        private void BTN_CANCEL_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        public void LoadData()
        {
            if (prj != null)
            {
                NM.Text = prj.nm;
                ADRESS.Text = prj.adress;
                 LATITUDE.Text = DBUtil.Helper.DblToSt(prj.latitude,6);
                 LONGITUDE.Text = DBUtil.Helper.DblToSt(prj.longitude,6);
                FOREMANNAME.Text = prj.foremanname;
                ORDERNUM.Text = prj.ordernum;
                EDT_K.Text = DBUtil.Helper.DblToSt(prj.k,2);
                // Coordinates stay editable only while the project has no buildings; with one
                // building, both boxes are disabled.
                LATITUDE.IsEnabled=(prj.Buildings.Count==0);
                LONGITUDE.IsEnabled = (prj.Buildings.Count == 0);

            }
        }

        private void BTN_HELP_Click(object sender, RoutedEventArgs e)
        {
            App.OpenHelp("#_Toc506739914", 0);
        }
    }
}
