/*
 * Shows the calculation-method tables of one test place for one soil type class and, on save,
 * applies them through the building the test place is linked to.
 */
using System.Windows;
using System.Windows.Controls;

namespace dorvatra.forms
{
    public partial class TPCalcMethods_Form : Window
    {
        dorvatra.models.TPCalcMethodsList tpcml; //коллекция таблиц рассчетов для характерных групп грунтов
        dorvatra.models.TestPlace tp;
        
        public TPCalcMethods_Form(int ptpid, int psoiltypeclass)
        {
            InitializeComponent();
            this.tp = App.prj.GetTestPlace(ptpid);
            // The list is fetched once; the grid binds its TPCalcMethods and the title uses its
            // soiltypeclassmnemo as a dictionary key.
            this.tpcml = tp.GetTPCalcMethodList(psoiltypeclass);
            this.Title = App.Dict.GetValue("MM_TPCALCMETHODS") + " " + App.Dict.GetValue(tpcml.soiltypeclassmnemo);
            FillDG();
        }        

        private void FillDG()
        {
            this.TPCalcMethodsDG.DataContext = null;
            this.TPCalcMethodsDG.DataContext = tpcml.TPCalcMethods;
        }

        private void BTN_CANC_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BTN_FORMSAVE_Click(object sender, RoutedEventArgs e)
        {
            // Save hands the list to UseCMFrorAllTP of the building found by the test place's
            // link_buildings; cancel closes without this call.
            dorvatra.models.Building b = App.prj.GetBuilding((int)tp.link_buildings);
            b.UseCMFrorAllTP(tpcml);
            this.Close();
        }
    }
}
