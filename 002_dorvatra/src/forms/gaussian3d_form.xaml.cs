/*
 * Shows one horizontal layer of a 3D scalar field as a grid of coloured squares on a ZedGraph
 * pane, and lets a slider choose the layer. The constructor builds one unpainted box per cell of
 * the first layer and fixes the axes to the grid extent. PaintBoxes then recolours those same
 * boxes in place for the chosen layer, both at start and on each slider move. Box order in
 * GraphObjList is the link between the two, so boxes must be created and painted in the same
 * i-then-j order.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ZedGraph;
using Color = System.Drawing.Color;
using DrawColor = System.Drawing.Color;
using RectangleF = System.Drawing.RectangleF;

namespace dorvatra.forms
{
    public partial class Gaussian3D_Form : Window
    {
        public Gaussian3D_Form(List<double[,]> field, double stride, double x0, double y0, Func<double, Color> colorPicker)
        {
            InitializeComponent();

            zgc.GraphPane.Title.Text = null;
            zgc.GraphPane.XAxis.Title.Text = "X, м";
            zgc.GraphPane.YAxis.Title.Text = "Y, м";

            int nz = field.Count;
            // Layers are indexed 0..nz-1, so the slider's top value is the last layer index; with
            // three layers it runs 0 to 2.
            slider.Maximum = nz - 1;
            // An empty field leaves no layer to draw, so the slider is hidden and no boxes, axis
            // ranges or handlers are set up.
            if (nz == 0)
            {
                slider.Maximum = 0;
                slider.Visibility = Visibility.Collapsed;
                return;
            }
            // Grid size comes from the first layer only, so every other layer is expected to share
            // its dimensions for the index-based repaint to line up.
            int nx = field[0].GetLength(0);
            int ny = field[0].GetLength(1);
            for (int i = 0; i < nx; i++)
            {
                double x = x0 + (i * stride);
                for (int j = 0; j < ny; j++)
                {
                    // A ZedGraph BoxObj is placed by its top-left corner with Y pointing up, so
                    // the top edge of cell j is one stride above its lower edge y0 + j*stride.
                    double y = y0 + j * stride + stride;
                    var box = new BoxObj(x, y, stride, stride)                                            
                    {
                        ZOrder = ZOrder.C_BehindChartBorder
                    };
                    zgc.GraphPane.GraphObjList.Add(box);
                }
            }

            zgc.GraphPane.XAxis.Scale.MajorStep = stride;
            zgc.GraphPane.YAxis.Scale.MajorStep = stride;

            zgc.GraphPane.XAxis.MajorGrid.IsVisible = true;
            zgc.GraphPane.YAxis.MajorGrid.IsVisible = true;

            zgc.GraphPane.XAxis.Scale.Min = x0;
            zgc.GraphPane.XAxis.Scale.Max = x0 + nx * stride;

            zgc.GraphPane.YAxis.Scale.Min = y0;
            zgc.GraphPane.YAxis.Scale.Max = y0 + ny * stride;

            slider.ValueChanged += (param0, param1) =>
            {
                // Convert.ToInt32 rounds the slider's double value to the nearest layer index.
                int zIndex = Convert.ToInt32(slider.Value);
                PaintBoxes(field, zIndex, stride, colorPicker);
            };
            PaintBoxes(field, 0, stride, colorPicker);
        }

        private void PaintBoxes(List<double[,]> field, int zIndex, double dz, Func<double, Color> colorPicker)
        {
            int nx = field[zIndex].GetLength(0);
            int ny = field[zIndex].GetLength(1);

            int count = 0;
            for (var i = 0; i < nx; i++)
            {
                for (var j = 0; j < ny; j++)
                {
                    Color color = colorPicker(field[zIndex][i, j]);
                    // The k-th object in GraphObjList is the box created for the k-th (i, j) pair,
                    // because both loops walk cells in the same order.
                    var box = (BoxObj)zgc.GraphPane.GraphObjList[count];
                    count++;                    
                    box.Fill = new Fill(color);
                    box.Border.Color = color;
                }
            }
            // Layer depth is derived from the index and the cell size, which the constructor
            // passes as dz; with stride 0.5 and zIndex 2 the title reads "Z: 1.00 м – 1.50 м".
            double z0 = 0.0 + zIndex * dz;
            double z1 = z0 + dz;
            zgc.GraphPane.Title.Text = "Z: " + z0.ToString("0.00") + " м – " + z1.ToString("0.00") + " м";
            zgc.Invalidate();
        }
    }
}
