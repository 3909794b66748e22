/*
 * Builds a stack of ZedGraph graph panes from Chart objects and shows them on one control in a
 * single column. Panes from Chart.CreateChart that come back non-null are added to both the master
 * pane's own list, which holds what is drawn, and plist, which keeps the full set. The
 * double-click handler uses plist to swap between showing one pane and showing all of them again.
 * The three Load methods differ only in legend placement and axis setup. Call Clear before loading
 * a new set, or the new panes are added after the old ones.
 */
using ZedGraph;
using System.Windows.Forms;
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace dorvatra.common
{
    public class ChartArea
    {
        /// <summary>
        /// Pane shown alone after the last double-click; null while all panes are shown.
        /// </summary>
        public GraphPane lastpan;
        public ZedGraphControl zgc;
        public MasterPane mPane;
        /// <summary>
        /// Full list of panes created by the Load methods, kept apart from mPane.PaneList so panes
        /// hidden by ShowOneGraph can be restored.
        /// </summary>
        public PaneList plist = new PaneList();

        /// <summary>
        /// Конструктор области с графиком
        /// </summary>
        /// <param name="p_zgc">Контрол графика</param>
        public ChartArea(ZedGraphControl p_zgc)
        {
            zgc = p_zgc;

            mPane = zgc.MasterPane;
            // Removes the default pane the control starts with, so only panes added by the Load
            // methods appear.
            mPane.PaneList.Clear();
            mPane.Border.IsVisible = false;

            // Setting both zoom buttons to None turns off mouse-drag zoom, which leaves
            // double-click as the only mouse action here.
            zgc.ZoomButtons = MouseButtons.None;
            zgc.ZoomButtons2 = MouseButtons.None;

            mPane.SetLayout(zgc.CreateGraphics(), PaneLayout.SingleColumn);
        }
        
        /// <summary>
        /// Очистить
        /// </summary>
        public void Clear()
        {
            // Reads MasterPane again in case the control's instance was replaced, then empties
            // both the drawn list and plist so that a later Load starts from nothing.
            mPane = zgc.MasterPane;
            mPane.PaneList.Clear();

            plist.Clear();
        }
        
        /// <summary>
        /// Установить макет
        /// </summary>
        public void SetLayout()
        {
            mPane.SetLayout(zgc.CreateGraphics(), PaneLayout.SingleColumn);
        }

        /// <summary>
        /// Создать графоические панели и добавить на мастер-панель
        /// </summary>
        public void Load(Chart[] charts, Color[] color, bool[] isLine, bool ForceScale = false, bool yReverse = true,
                         string[] legend = null, float titleGap = 0f, bool isSimbol = false)
        {
            int i = 0;

            foreach (Chart ch in charts)
            {
                // CreateChart may return null, and such charts are skipped without affecting the
                // layout.
                GraphPane npan = ch.CreateChart(color, isLine, ForceScale, yReverse, legend, titleGap, isSimbol); 

                if(npan != null)
                {
                    // Turning off font scaling keeps text at a fixed size however many panes share
                    // the control.
                    npan.IsFontsScaled = false;
                    mPane.Add(npan);
                    plist.Add(npan);
                }
                i++;
            }
            if (legend != null)
            {
                mPane.Legend.Position = LegendPos.Float;

                // With ChartFraction coordinates and right/bottom alignment, the point (0.98,
                // 0.98) is the legend's bottom-right corner, which puts the legend just inside the
                // lower-right edge of the chart.
                mPane.Legend.Location.CoordinateFrame = CoordType.ChartFraction;
                mPane.Legend.Location.AlignH = AlignH.Right;
                mPane.Legend.Location.AlignV = AlignV.Bottom;
                mPane.Legend.Location.TopLeft = new PointF(0.98f, 0.98f);
            }
            // AxisChange recomputes scale ranges for the new curves, and Invalidate then triggers
            // the repaint.
            zgc.AxisChange();
            zgc.Invalidate();
        }

        public void LoadPileReport(Chart[] charts, Color[] color, int t, bool[] isLine,
                                   bool ForceScale = false, bool yReverse = true, string[] legend = null, float titleGap = 0f                                   
            )
        {
            int i = 0;
            foreach (Chart ch in charts)
            {
                GraphPane npan = ch.CreateChart(color, isLine,
                                                ForceScale, yReverse, legend, titleGap, isSimbol:false);
                if (npan != null)
                {
                    npan.IsFontsScaled = false;
                    mPane.Add(npan);
                    plist.Add(npan);
                }
                i++;
            }

            if (legend != null)
            {
                mPane.Legend.Position = LegendPos.Float;
                // Here X is a fraction of the chart width, but Y is read on the Y2 axis scale, so
                // the vertical place of the legend depends on that axis's range.
                mPane.Legend.Location.CoordinateFrame = CoordType.XChartFractionY2Scale;
                mPane.Legend.Location.AlignH = AlignH.Right;
                mPane.Legend.Location.AlignV = AlignV.Bottom;
                mPane.Legend.Location.TopLeft = new PointF(0.98f, 0.98f);
                mPane.Legend.Location.Height = 50;
            }

            zgc.GraphPane.XAxis.Scale.IsVisible = false;
            // Values of t other than 0 and 1 leave the Y axis title unchanged.
            if (t == 0)
                zgc.GraphPane.YAxis.Title.Text = "Несущая способность сваи, кН";
            else if(t == 1)
                zgc.GraphPane.YAxis.Title.Text = "Несущая способность фундаментов мелкого заложения, кН";

            zgc.GraphPane.YAxis.Title.FontSpec.Size = 17;
            zgc.AxisChange();
            zgc.Invalidate();
        }
        public void LoadPile(Chart chart, Color[] color, bool[] isLine,
                             bool ForceScale = false, bool yReverse = true, string[] legend = null, float titleGap = 0f)
        {
            int i = 0;
            GraphPane npan = chart.CreateChart(color, isLine,
                                               ForceScale, yReverse, legend, titleGap, isSimbol:false);
            if (npan != null)
            {
                npan.XAxis.Title.Text = "Индекс поведения грунта";

                npan.XAxis.Scale.MajorStep = 2;
                npan.YAxis.Scale.MajorStep = 2;
                npan.Y2Axis.Scale.MajorStep = 2;
                npan.IsFontsScaled = false;
                mPane.Add(npan);
                plist.Add(npan);
            }
            i++;

            // Overwrites the step of 2 set above with the master pane's width-to-height ratio. For
            // example, an 800 by 400 rectangle gives a step of 2.
            if (npan != null)
                npan.Y2Axis.Scale.MajorStep = mPane.Rect.Width/ mPane.Rect.Height;

            if (legend != null)
            {
                mPane.Legend.Position = LegendPos.Float;

                mPane.Legend.Location.CoordinateFrame = CoordType.ChartFraction;
                mPane.Legend.Location.AlignH = AlignH.Right;
                mPane.Legend.Location.AlignV = AlignV.Bottom;
                mPane.Legend.Location.TopLeft = new PointF(0.98f, 0.98f);
     
            }

            zgc.AxisChange();
            zgc.Invalidate();
        }

        #region Area Methods

        private void zdc_MouseDoubleClick(object source, MouseEventArgs e)
        {
            PointF mousePt = new PointF(e.X, e.Y);
            // FindPane returns the pane under the cursor, or null when the click misses every
            // pane, in which case nothing changes.
            GraphPane cpan = mPane.FindPane(mousePt);
            if (cpan != null)
            {
                // A second double-click on the pane already shown alone restores the full stack. A
                // double-click on any other pane shows that pane alone.
                if (cpan == lastpan)
                {
                    this.ShowAllGraphs();
                    this.lastpan = null;
                }
                else
                {
                    this.ShowOneGraph(plist.IndexOf(cpan));
                    lastpan = cpan;
                }
            }
        }

        /// <summary>
        /// Метод перерисовки графика (отображения всех панелей)
        /// </summary>
        public void ShowAllGraphs()
        {
            if (mPane == null) return;
            // Rebuilds the drawn list from plist in order, so the pane order matches the order of
            // loading.
            mPane.PaneList.Clear();
            foreach (GraphPane pan in plist)
                mPane.PaneList.Add(pan);
            using (Graphics g = zgc.CreateGraphics())
            {
                mPane.SetLayout(g, PaneLayout.SingleColumn);
                zgc.AxisChange();
                zgc.Refresh();
            }

        }

        private void ShowOneGraph(int Graphindex)
        {
            if (mPane == null) return;
            // An index outside plist, such as -1 from IndexOf for an unknown pane, leaves the
            // display as it is.
            if (Graphindex >= 0 && Graphindex < plist.Count)
            {
                mPane.PaneList.Clear();
                mPane.PaneList.Add(plist[Graphindex]);
                using (Graphics g = zgc.CreateGraphics())
                {
                    mPane.SetLayout(g, PaneLayout.SingleColumn);
                    zgc.AxisChange();
                    zgc.Refresh();
                }
            }
        }


        #endregion
    }

}
