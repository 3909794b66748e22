/*
 * Edits the samples of one test place: the upper grid lists samples, the lower grid holds the
 * records of the selected sample, and a ZedGraph chart plots that sample against depth beside the
 * lithology of the test linked to the test place. Selecting a sample drives both the lower grid
 * and the chart. Adding and deleting rebind a grid by clearing and resetting its DataContext so
 * the same collection is shown again. Changes stay in tp's collections and are written only by
 * tp.SaveSamples on the save button, and clicking a chart point selects the record with that
 * point's index.
 */
using dorvatra.common;
using dorvatra.models;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ZedGraph;

namespace dorvatra.forms
{
    /// <summary>
    /// Логика взаимодействия для Samples_Form.xaml
    /// </summary>
    public partial class Samples_Form : Window
    {
        dorvatra.models.TestPlace tp;
        dorvatra.common.ChartArea chartArea = null;
        int typ;
        public Samples_Form(int pTpId, int type)
        {
            typ = type;
            InitializeComponent();
            // The chart wrapper must exist before FillDG, because selecting the first sample fires
            // SelectionChanged, which draws into it.
            chartArea = new dorvatra.common.ChartArea(this.zgc);
            if (pTpId > 0)
            {
                this.tp = App.prj.GetTestPlace(pTpId);
                // A test place with no sample collection yet gets one, so FillDG can read
                // Samples.Count.
                if (this.tp.Samples == null)
                {
                    this.tp.AddSamples();
                }
                FillDG();
            }
            
        }

        private void FillDG()
        {
            this.SamplesDG.DataContext = null;
            this.SamplesDG.DataContext = tp.Samples;
            // Selecting row 0 raises SamplesDG_SelectionChanged, which fills the record grid and
            // chart for it.
            if (tp.Samples.Count > 0)
            {
                this.SamplesDG.SelectedIndex = 0;
            }
        }

        private void SamplesDG_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            dorvatra.models.Sample t = ((DataGrid)sender).SelectedItem as dorvatra.models.Sample;
            if (t != null)
            {
                // Column 1 of the record grid is titled with the sample's characteristic name and
                // unit.
                this.SamplesDataDG.Columns[1].Header = t.charnm + ", " + t.charunt;
                this.SamplesDataDG.DataContext = t.recs;
            }
            else
            {
                this.SamplesDataDG.DataContext = null;
            }
            // Called with null too; upd_graph then leaves the chart as it was.
            upd_graph(t);
        }

        private void ChooseColor(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.ColorDialog cd = new System.Windows.Forms.ColorDialog();
            if (cd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Color clr = Color.FromArgb(cd.Color.A, cd.Color.R, cd.Color.G, cd.Color.B);
                int smp_id = Int32.Parse(((Button)sender).Tag.ToString());
                this.tp.SetSampleColor(smp_id, clr);
                this.SamplesDG.DataContext = null;
                this.SamplesDG.DataContext = tp.Samples;
            }
        }

        private void BTN_NEW_Click(object sender, RoutedEventArgs e)
        {//создать состав грунта в табл Samples
            // The new sample gets id 0 and the test place's depths; it enters tp.Samples only if
            // the edit form reports isok.
            SampleEdit_Form f = new SampleEdit_Form(new dorvatra.models.Sample(0, this.tp.id, 0, "", "255|255|255|255", "", "", "1", this.tp.depths));
            f.ShowDialog();
            if (f.isok)
            {
                tp.Samples.Add(f.s);
                FillDG();
            }
        }

        private void BTN_DEL_Click(object sender, RoutedEventArgs e)
        {//удалить состав грунта в табл Samples
            if (this.SamplesDG.SelectedItem != null)
            {
                // Deleting the third row (pos 2) ends with the second row (index 1) selected;
                // deleting the first keeps FillDG's selection of the new first row.
                int pos = this.SamplesDG.Items.IndexOf(this.SamplesDG.SelectedItems[0]);
                tp.Samples.Remove(this.SamplesDG.SelectedItem as dorvatra.models.Sample);
                FillDG();
                if (pos > 0)
                {
                    this.SamplesDG.SelectedIndex = pos - 1;
                    this.SamplesDG.ScrollIntoView(this.SamplesDG.SelectedItem);
                }
            }
            else
            {
                MessageBox.Show("Выберите Характеристику для удаления");
                return;
            }
        }

        private void BTN_NEWD_Click(object sender, RoutedEventArgs e)
        {//создать запись данных в таблице SampleData
            dorvatra.models.Sample psmpl = this.SamplesDG.SelectedItem as dorvatra.models.Sample;
            if (psmpl != null)
            {
                // The new record is tied to the selected sample's id and the test place's depths;
                // with no sample selected nothing is added, but upd_graph still runs with null.
                SampleDataEdit_Form f = new SampleDataEdit_Form(new dorvatra.models.SampleData(0, psmpl.id, 0, 0, this.tp.depths), psmpl);
                f.ShowDialog();
                if (f.isok)
                {
                    psmpl.recs.Add(f.d);
                    this.SamplesDataDG.DataContext = null;
                    this.SamplesDataDG.DataContext = psmpl.recs;
                }
            }
            upd_graph(psmpl);
        }
        private void BTN_DELD_Click(object sender, RoutedEventArgs e)
        {//удалить запись данных в таблице SampleData
            if (this.SamplesDataDG.SelectedItem != null)
            {
                dorvatra.models.Sample psmpl = this.SamplesDG.SelectedItem as dorvatra.models.Sample;
                // Same reselect rule as for samples, but there is no FillDG here, so after
                // deleting the first row no record is selected.
                int pos = this.SamplesDataDG.Items.IndexOf(this.SamplesDataDG.SelectedItems[0]);
                psmpl.recs.Remove(this.SamplesDataDG.SelectedItem as dorvatra.models.SampleData);
                this.SamplesDataDG.DataContext = null;
                this.SamplesDataDG.DataContext = psmpl.recs;
                if (pos > 0)
                {
                    this.SamplesDataDG.SelectedIndex = pos - 1;
                    this.SamplesDataDG.ScrollIntoView(this.SamplesDataDG.SelectedItem);
                }
            }
            else
            {
                MessageBox.Show("Выберите Значение для удаления");
                return;
            }

        }       

        private void BTN_CANC_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BTN_FORMSAVE_Click(object sender, RoutedEventArgs e)
        {
            tp.SaveSamples();
            this.Close();
        }

        /// <summary>
        /// The pattern is tested on each typed fragment alone, so the whole text, such as how many
        /// dots or minus signs it holds, is not checked here.
        /// </summary>
        private void OnPreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            //запрещается ввод букв (разрешены только тчка, минус, цифры)
            e.Handled = new System.Text.RegularExpressions.Regex("[^0-9.-]+").IsMatch(e.Text);
        }

        /// <summary>
        /// Clears the chart, draws the sample's chars against its depths in its colour, adds the
        /// lithology pile from "v_lithology" for the test, and lays out last so both series are
        /// included. The test is looked up before the null check.
        /// </summary>
        private void upd_graph(dorvatra.models.Sample psmp)
        {
            dorvatra.models.Test t = App.prj.GetTestByTestplace(this.tp.id);
            if (psmp != null)
            {
                this.chartArea.Clear();
                dorvatra.common.Chart.LoadChartLab(chartArea, psmp.chars, psmp.depths, psmp.charnm + ", " + psmp.charunt, App.Dict.GetValue("LBL_DEPTH"), psmp.nm, psmp.sclr, false, null);
                dorvatra.common.Chart.LoadChartPile(this.chartArea, t.id, 0, 1, "v_lithology", "LBL_LITHOLOGY", true, 0);
                this.chartArea.SetLayout();
            }
        }

        private void BTN_FORMRF_Click(object sender, RoutedEventArgs e)
        {
            upd_graph(SamplesDG.SelectedItem as dorvatra.models.Sample);
        }

        /// <summary>
        /// NearestTol is set on GraphPane.Default, ZedGraph's shared defaults, not on this pane.
        /// pIndex is the point's position within the nearest curve and is used directly as the row
        /// index of the record grid; any exception here becomes a localized message instead of
        /// propagating.
        /// </summary>
        private void zedGraph_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                GraphPane pane = this.chartArea.zgc.GraphPane;
                if (pane != null)
                {
                    CurveItem nearestCurve;
                    int pIndex;
                    GraphPane.Default.NearestTol = 10;
                    bool result = pane.FindNearestPoint(e.Location, out nearestCurve, out pIndex);
                    if (result)
                    {
                        this.SamplesDataDG.SelectedIndex = pIndex;
                        this.SamplesDataDG.ScrollIntoView(this.SamplesDataDG.SelectedItem);
                    }
                }
            }
            catch
            {
                MessageBox.Show(App.Dict.GetValue("MSG_ERRZGRAPH"));
            }
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            // The splash screen covers the time the help form takes to build, then closes with no
            // fade before the help opens modally on topic "Samples_Form", 1.
            SplashScreen splashScreen = new SplashScreen("Resources/SplashScreen.png");
            splashScreen.Show(false);
            //загружаем форму с позиционированием на нужную тему
            dorvatra.forms.info_help_Form form_help = new dorvatra.forms.info_help_Form("Samples_Form", 1);
            splashScreen.Close(new TimeSpan(0));
            form_help.ShowDialog();
            form_help = null;
        }
    }
}
