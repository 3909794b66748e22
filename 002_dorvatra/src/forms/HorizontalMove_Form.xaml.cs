/*
 * A window that fills a table from a test place's layers and its LF output table. On the calc
 * button it parses the text boxes through the string setters into M, g, R and either L and H or S,
 * and passes them with the selected method to HorizontalMove and LiqufactionSettlement. The slope
 * combo picks which CalcHorizontalMove overload runs and which inputs and picture are shown. The
 * method combo picks which inputs are enabled and whether the LDI chart is drawn. HM is rebuilt on
 * every calc, and DrawGraph and the LDI button read the lists it filled.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using dorvatra.common;
using System.Windows.Media.TextFormatting;
using dorvatra.models;
using dorvatra.forms;
using DBUtil;
using System.Data;

using ClosedXML.Excel;

namespace dorvatra.forms
{
	/// <summary>
	/// Interaction logic for HorizontalMove_Form.xaml
	/// </summary>
	public partial class HorizontalMove_Form : Window
	{
		private ChartArea chartArea;
		public int TPId;

		public double M { get; set; }
		public double g { get; set; }
		public double R { get; set; }
		public double H { get; set; }
		public double L { get; set; }
		public double S { get; set; }


		/// <summary>
		/// Each string setter parses with Helper.getDbl and keeps the absolute value, so typing -25
		/// into a box stores 25.
		/// </summary>
		public string Ms { set { M = Math.Abs(Helper.getDbl(value)); } }
		public string gs { set { g = Math.Abs(Helper.getDbl(value)); } }
		public string Hs { set { H = Math.Abs(Helper.getDbl(value)); } }
		public string Ls { set { L = Math.Abs(Helper.getDbl(value)); } }
		public string Ss { set { S = Math.Abs(Helper.getDbl(value)); } }
		public string Rs { set { R = Math.Abs(Helper.getDbl(value)); } }

		private HorizontalMove HM { get; set; }

		public HorizontalMove_Form(string M, string g, int tpId)
		{
			InitializeComponent();

			// M and g arrive as text from the caller; S, L, H and distance start from fixed
			// defaults (6, 150, 25, 5) that the user can edit.
			MagnTB.Text = M;
			AccelTB.Text = g;
			STB.Text = "6";
			LTB.Text = "150";
			HTB.Text = "25";
			DistTB.Text = "5";
			SlopeCB.SelectedIndex = 0;
			
			Preparegrd(tpId);
			TPId = tpId;
			MethCB.SelectedIndex = 0;
			ComboBoxItem item = new ComboBoxItem();
			item.Content = App.Dict.GetValue("HMS_STEEPSLOPE");
			item.IsSelected = true;
			SlopeCB.Items.Add(item);
			item = new ComboBoxItem();
			item.Content = App.Dict.GetValue("HMS_FLATSLOPE");
			item.IsSelected = true;
			SlopeCB.Items.Add(item);

			chartArea = new ChartArea(zgc);
		}

		/// <summary>
		/// Инициализация таблицы
		/// </summary>
		/// <param name="tpId"></param>
		private void Preparegrd(int tpId)
		{
			TestPlace tp = App.prj.GetTestPlace(tpId);
			Test test = App.prj.GetTestByTestplace(tpId);

			DataView dv = new DataView();
			DataColumn dc = new DataColumn();
			dv.Table = new DataTable("Data");

			// The third column depends on the test type: type 1 gets the LBL_QC1N header and any
			// other type gets LBL_N160CS. The row loop below fills it from a matching source
			// column.
			dc = new DataColumn(App.Dict.GetValue("LBL_DEPTH").ToString(), typeof(double));
			dv.Table.Columns.Add(dc);
			dc = new DataColumn(App.Dict.GetValue("LBL_SOILTYPE").ToString(), typeof(string));
			dv.Table.Columns.Add(dc);

			if (tp.testtype == 1)
			{
				dc = new DataColumn(App.Dict.GetValue("LBL_QC1N").ToString(), typeof(double));
				dc.ReadOnly = true;
				dv.Table.Columns.Add(dc);
			}
			else
			{
				dc = new DataColumn(App.Dict.GetValue("LBL_N160CS").ToString(), typeof(double));
				dc.ReadOnly = true;
				dv.Table.Columns.Add(dc);
			}
			dc = new DataColumn(App.Dict.GetValue("LBL_FC").ToString(), typeof(double));
			dc.ReadOnly = true;
			dv.Table.Columns.Add(dc);
			dc = new DataColumn(App.Dict.GetValue("LBL_LFFS").ToString(), typeof(double));
			dc.ReadOnly = true;
			dv.Table.Columns.Add(dc);
			dc = new DataColumn(App.Dict.GetValue("LBL_SIGMAV2").ToString(), typeof(double));
			dc.ReadOnly = true;
			dv.Table.Columns.Add(dc);
			////////////////////////////////////
			for (int i = 0; i < test.layers.Count; i++)
			{
				Layer layer = test.layers[i];
				DataRow dr = dv.Table.NewRow();
				dr[0] = layer.depth;
				dr[1] = layer.soiltype_s;

				// Layer i is paired with row i of tp.LF.outDataDT by position, so that table needs
				// at least as many rows as test.layers. Columns 3 and 4 fill the grid's third and
				// fourth columns.
				dr[2] = Convert.ToDouble(tp.LF.outDataDT.Rows[i][3].ToString());
				dr[3] = Convert.ToDouble(tp.LF.outDataDT.Rows[i][4].ToString());
				if (tp.testtype == 1)
				{
					// The fifth grid column comes from source column 9 for test type 1 and from
					// column 8 otherwise.
					dr[4] = Convert.ToDouble(tp.LF.outDataDT.Rows[i][9].ToString());
				}
				else
				{
					dr[4] = Convert.ToDouble(tp.LF.outDataDT.Rows[i][8].ToString());
				}
				// SigmaV2 is rounded to a whole number for display.
				dr[5] = Math.Round(layer.GetParamVal("SigmaV2"),0);
				dv.Table.Rows.Add(dr);
				
							

			}
			HorMoveGrd.ItemsSource = dv.Table.DefaultView;
		}

		/// <summary>
		/// Нажатие на кнопку Расчет
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void mnuCalc_Click(object sender, RoutedEventArgs e)
		{
			Ms = MagnTB.Text;
			gs = AccelTB.Text;
			
			Rs = DistTB.Text;
			double FC= 0;
			// kH_max stays 100 and FC stays 0 unless the matching check box is ticked and its text
			// box is not empty.
			double kH_max = 100;

			HM = new HorizontalMove(TPId);
			
			///Если склон крутой
			if (SlopeCB.SelectedIndex == 0)
			 {
				Ls = LTB.Text;
				Hs = HTB.Text;
				if (CBFS.IsChecked == true && TB1.Text != "") kH_max = Helper.getDbl(TB1.Text);
				if (CBNC.IsChecked == true && TB2.Text != "") FC = Helper.getDbl(TB2.Text);
				// This runs after the CBNC line, so when CB2H is ticked it overrides any typed FC
				// with twice the H box. For example, H = 25 gives FC = 50.
				if (CB2H.IsChecked == true) FC = Helper.getDbl(HTB.Text) * 2;
				// The horizontal move is shown to 2 decimals and the settlement to 1. The
				// settlement uses MethCB2 and the test place only, not the slope inputs.
				HorMoveTB.Text = Math.Round(HM.CalcHorizontalMove(L, H, MethCB.SelectedIndex, g, M, R, FC, kH_max),2).ToString();
				LiqSTB.Text = Math.Round(LiqufactionSettlement.CalcSettlement(MethCB2.SelectedIndex, TPId), 1).ToString();
            }
			///Если склон пологий
			else if (SlopeCB.SelectedIndex == 1)
			{
				Ss = STB.Text;
				if (CBFS.IsChecked == true && TB1.Text != "") kH_max = Helper.getDbl(TB1.Text);
				if (CBNC.IsChecked == true && TB2.Text != "") FC = Helper.getDbl(TB2.Text);
				HorMoveTB.Text = Math.Round(HM.CalcHorizontalMove(S, MethCB.SelectedIndex, g, M, R, FC, kH_max),2).ToString();
				LiqSTB.Text = Math.Round(LiqufactionSettlement.CalcSettlement(MethCB2.SelectedIndex, TPId), 1).ToString();
			}


			// Methods 0 and 1 widen the window to 1200 to show the LDI panel and redraw the chart.
			// Other methods shrink it to 1000 and hide the panel.
			if (MethCB.SelectedIndex == 0 || MethCB.SelectedIndex == 1)
			{
				this.Width = 1200;
				LDI.Visibility = Visibility.Visible;
				DrawGraph();
			}
			else
			{
				this.Width = 1000;
				LDI.Visibility = Visibility.Collapsed;
			}
		}

		private void BTN_LDI_Click(object sender, RoutedEventArgs e)
		{
			FeaGraph_Form form = null;
			// Hands the LDI and depth lists from the last calc to a separate graph window.
			form = new FeaGraph_Form(HM.LDIlist, HM.depthlist);
			form.Width = 250;
			form.ShowDialog();
		}
		
		void SlopeCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (SlopeCB.SelectedIndex == 0)
			{
				SlopeImg.Source = new BitmapImage(new Uri("/dorvatra;component/Resources/steepslope.png", UriKind.Relative));
				GSTB.Visibility = Visibility.Collapsed;
				GLTB.Visibility = Visibility.Visible;
				GHTB.Visibility = Visibility.Visible;
				
			}
			else
			{
				SlopeImg.Source = new BitmapImage(new Uri("/dorvatra;component/Resources/flatslope.png", UriKind.Relative));
				GSTB.Visibility = Visibility.Visible;
				GLTB.Visibility = Visibility.Collapsed;
				GHTB.Visibility = Visibility.Collapsed;
			}

		}


		/// <summary>
		/// Рисует график 
		/// </summary>
		private void DrawGraph()
		{
			chartArea.Clear();
			double[] ldi = null;
			double[] depths = null;
			// Each plotted value is the maximum LDI minus that depth's LDI. For example, LDIlist
			// {0.2, 0.5, 0.9} plots as {0.7, 0.4, 0}. If the two lists differ in length, both
			// arrays stay null when passed to LoadLDIChart.
			if (HM.LDIlist.Count == HM.depthlist.Count)
			{
				double maxldi = HM.LDIlist.Max();

				 ldi = new double[HM.depthlist.Count];
				 depths = new double[HM.depthlist.Count];

				for (int i = 0; i < HM.depthlist.Count; i++)
				{
					ldi[i] = maxldi - HM.LDIlist[i];
					depths[i] = HM.depthlist[i];
				}
			}
			Chart.LoadLDIChart(chartArea, ldi, depths, "LDI", "Глубина, м");
			chartArea.SetLayout();
		}


		private void MethCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			///Если Удельное выдвижение свай
			if (MethCB.SelectedIndex == 2)
			{
				MagnTB.IsEnabled = true;
				AccelTB.IsEnabled = true;
				DistTB.IsEnabled = true;
			}
			else
			{
				MagnTB.IsEnabled = false;
				AccelTB.IsEnabled = false;
				DistTB.IsEnabled = false;
			}
		}

		private void BTN_XLS_Click(object sender, RoutedEventArgs e)
		{
			// Exports the layer grid to Excel through Helper, passing the stored report path and
			// localized dialog title and filter.
			Helper.exportDatagrid(new DataGrid[] { HorMoveGrd }, (string)Settings.Read("SET_REPORTPATH"), App.Dict.GetValue("LBL_EXCELSAVE").ToString(), App.Dict.GetValue("LBL_EXCELFILTER").ToString());
		}
	}
}
