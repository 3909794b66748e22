/*
 * Window that shows the model selected in a StatProject. It fills in the model's equation and
 * binds the form to the model. When the criterion variable has predictors, it plots measured
 * criterion values and the model's calculated values against depth. The add button opens
 * AddModel_Form for the equation, but only if the criterion column and every member's column carry
 * a type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using dorvatra.models;
using dorvatra.common;

namespace dorvatra.forms
{
	/// <summary>
	/// Логика взаимодействия для StatModel_Form.xaml
	/// </summary>
	public partial class StatModel_Form : Window
	{
		public StatProject statPrj;

		StatModel sm;
		ChartArea chartArea;
		StatIGEs IGEs;
		StatVarPredict vp;

		public StatModel_Form(StatProject pstatPrj)
		{
			InitializeComponent();
			statPrj = pstatPrj;
			sm = pstatPrj.selModel;
			statPrj.GetEquation(sm);
			DataContext = sm;
			chartArea = new ChartArea(zgc);
			IGEs = null;
			vp = null;
			// Only the first predictor supplies the measured criterion column; without predictors,
			// IGEs and vp stay null and no chart is prepared.
			if (sm.varCrit.varsPredict.Count > 0)
			{
				IGEs = sm.varCrit.IGEs;
					vp = sm.varCrit.varsPredict[0];
			}

			if (vp != null) PrepareData();
		}

		private void PrepareData()
		{
			System.Drawing.Color[] se = new System.Drawing.Color[] {
				System.Drawing.Color.Blue,System.Drawing.Color.BlueViolet,
				System.Drawing.Color.DarkGreen,System.Drawing.Color.DarkOrange,
				System.Drawing.Color.DarkRed,System.Drawing.Color.DarkViolet,
				System.Drawing.Color.DarkMagenta,System.Drawing.Color.DarkGoldenrod,
				System.Drawing.Color.DarkCyan
			};
			List<StatGraphData> gData = new List<StatGraphData>();
			// Both arrays have IGEs.RowCount slots, and j runs across all IGEs in one sequence, so
			// the row lists of all IGEs together must not exceed RowCount.
			double[] minCrit = new double[IGEs.RowCount];
			double[] modCrit = new double[IGEs.RowCount];
			int l = IGEs.RowCount;
			int j = 0;
			
				foreach (StatIGE IGE in IGEs.IGEs.OrderBy(x=>x.depth))
				{
					foreach (int i in IGE.MatrixRowNums)
					{
						// Rows are visited IGE by IGE in increasing depth, and each matrix row i
						// fills one slot of both arrays, so index j pairs a measured value with
						// CalcVal(i). For example, a shallower IGE with rows {3,4} followed by one
						// with row {1} fills j = 0, 1, 2 from rows 3, 4, 1.
						minCrit[j] = vp.critCol[i];
						modCrit[j] = sm.CalcVal(i);
						j = j + 1;
					}
				}
			// The measured values are drawn in red as dots, and the model values are drawn as a
			// line in the first palette colour, labelled with the extended equation and R2; both
			// series use statPrj.depthCol for depth.
			gData.Add(new StatGraphData(minCrit, statPrj.depthCol, System.Drawing.Color.Red, 
				vp.varCrit.col.colLtr, "dot", vp.varCrit.col.colLtr, App.Dict.GetValue("LBL_DEPTH", "", false).ToString()));
			gData.Add(new StatGraphData(modCrit, statPrj.depthCol, se[0], 
				sm.extEquation + ", R2 = " + sm.R2, "line", App.Dict.GetValue("LBL_DEPTH", "", false).ToString(), App.Dict.GetValue("LBL_DEPTH", "", false).ToString()));
			chartArea.Clear();
			Chart.LoadChartStat(chartArea, App.Dict.GetValue("MSG_STATMODGRAPH", "", false).ToString(), gData, true);
			chartArea.SetLayout();
		}

		private void BTN_ADDMODEL_Click(object sender, RoutedEventArgs e)
		{
			bool mustChar = true;
			int ct_id = sm.varCrit.col.chartypeId;
			// mustChar becomes false if the criterion column's chartypeId is zero or negative, or
			// if any member's column has both chartypeId and paramtypeId equal to zero.
			if (ct_id <= 0) mustChar = false;
			foreach (StatModelMember member in sm.modelMembers)
			{
				if (member.varPredict.col.chartypeId == 0 && member.varPredict.col.paramtypeId == 0) mustChar = false;
			}
			
			if (mustChar)
			{
				AddModel_Form addModel_Form = new AddModel_Form(sm.varCrit.col.chartypeId, sm.equation);
				addModel_Form.ShowDialog();
			}
			else
			{
				MessageBox.Show(App.Dict.GetValue("MSG_MUST_CHOOSE_CRITVAR_TYPE", "", false).ToString());
			}
		}

		private void BTN_CANC_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
