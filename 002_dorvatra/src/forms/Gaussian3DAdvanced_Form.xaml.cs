/*
 * Draws a stack of 2D value grids as coloured cubes in a WPF 3D viewport, one cube per cell.
 * Prepare sets up the camera and light first. The constructor then walks every layer and cell, and
 * CreateCube builds each cube from twelve flat-shaded triangles made by CreateTriangle. The
 * caller's colour function maps each cell value to a colour.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Windows.Media;
using pr = dorvatra.Properties.Settings;
using System.Media;
using Microsoft.Win32;
using ZedGraph;
using dorvatra.models;
using System.Drawing;

namespace dorvatra.forms {
    public partial class Gaussian3DAdvanced_Form : Window {
        public Gaussian3DAdvanced_Form(List<double[,]> field, double stride,double x0, double y0, Func<double, System.Drawing.Color> colorPicker) {
            InitializeComponent();
            Prepare();
            
            // With an empty list the window still opens, showing only the camera and light.
            if (field.Count == 0) return;

            // The grid size is read from the first layer and used for every layer.
            int w = field[0].GetLength(0);
            int h = field[0].GetLength(1);
            for (int q = 0; q < field.Count; q++) {
                // Layers go downward from zero in steps of stride; with stride 2, layer 1 starts
                // at -2 and spans -2..0.
                double z = 0 - stride * q;
                for (int i = 0; i < w; i++) {
                    double x = x0 + stride * i;
                    for (int j = 0; j < h; j++) {
                        double y = y0 + stride * j;
                        // The y and z arguments are swapped on purpose. The layer depth becomes
                        // the vertical (Y) axis and grid index j becomes Z.
                        ModelVisual3D cube = CreateCube(x, z, y, field[q][i,j], stride,colorPicker);
                        viewport.Children.Add(cube);
                    }
                }
            }
        }

        private void Prepare() {
            Viewport3D viewport = this.viewport;
            // From (-10,10,-10) the camera looks along (1,-1,1), so it views the grid diagonally
            // from above.
            viewport.Camera = new PerspectiveCamera {
                Position = new Point3D(-10, 10, -10),
                LookDirection = new Vector3D(1, -1, 1),
                FieldOfView = 90
            };

            // This is the only light in the scene, so cube faces turned away from it render dark.
            DirectionalLight light = new DirectionalLight {
                Color = Colors.White,
                Direction = new Vector3D(-0.61, -0.5, -0.61)
            };

            ModelVisual3D model = new ModelVisual3D();
            Model3DGroup group = new Model3DGroup();
            model.Content = group;

            group.Children.Add(light);

            viewport.Children.Add(model);
            // Makes the viewport the window's entire content.
            this.Content = viewport;
        }
        public Model3DGroup CreateTriangle(Point3D p0, Point3D p1, Point3D p2,System.Windows.Media.Color color) {
            MeshGeometry3D triangleMesh = new MeshGeometry3D();

            triangleMesh.Positions.Add(p0);
            triangleMesh.Positions.Add(p1);
            triangleMesh.Positions.Add(p2);
            triangleMesh.TriangleIndices.Add(0);
            triangleMesh.TriangleIndices.Add(1);
            triangleMesh.TriangleIndices.Add(2);
            // With the counter-clockwise vertex order used by CreateCube, the cross product points
            // out of the cube. Giving all three vertices this one normal makes the triangle
            // flat-shaded.
            Vector3D normal = Vector3D.CrossProduct(p1 - p0, p2 - p0);
            normal.Normalize();
            triangleMesh.Normals.Add(normal);
            triangleMesh.Normals.Add(normal);
            triangleMesh.Normals.Add(normal);

            Material material = new DiffuseMaterial(new SolidColorBrush(color));
            GeometryModel3D model3D = new GeometryModel3D(triangleMesh, material); 
            Model3DGroup model = new Model3DGroup { Children = { model3D } };
            
            return model;

        }

        /// <summary>
        /// Corners pnt0..pnt3 form the lower face and pnt4..pnt7 the upper face, offset by size on
        /// the second axis. Each pair of triangles covers one of the six faces.
        /// </summary>
        public ModelVisual3D CreateCube(double x, double y, double z, double value, double size, Func<double, System.Drawing.Color> colorPicker) {
            Model3DGroup group = new Model3DGroup();

            double sizex = 1 * size;
            double sizey = 1 * size;
            double sizez = 1 * size;
            Point3D pnt0 = new Point3D(0+x, 0+y, 0+z);
            Point3D pnt1 = new Point3D(sizex+x, 0+y, 0+z);
            Point3D pnt2 = new Point3D(sizex+x, 0+y, sizez+z);
            Point3D pnt3 = new Point3D(0+x, 0+y, sizez+z);
            Point3D pnt4 = new Point3D(0+x, sizey+y, 0+z);
            Point3D pnt5 = new Point3D(sizex+x, sizey+y, 0+z);
            Point3D pnt6 = new Point3D(sizex+x, sizey+y, sizez+z);
            Point3D pnt7 = new Point3D(0+x, sizey+y, sizez+z);

            var uncoloredResult = colorPicker(value);
            // Only R, G and B are copied, so every cube is opaque whatever alpha the colour
            // function returns.
            var resultColor = System.Windows.Media.Color.FromRgb(uncoloredResult.R, uncoloredResult.G, uncoloredResult.B);

            group.Children.Add(CreateTriangle(pnt3, pnt2, pnt6, resultColor));
            group.Children.Add(CreateTriangle(pnt3, pnt6, pnt7, resultColor));
            group.Children.Add(CreateTriangle(pnt2, pnt1, pnt5, resultColor));
            group.Children.Add(CreateTriangle(pnt2, pnt5, pnt6, resultColor));
            group.Children.Add(CreateTriangle(pnt1, pnt0, pnt4, resultColor));
            group.Children.Add(CreateTriangle(pnt1, pnt4, pnt5, resultColor));
            group.Children.Add(CreateTriangle(pnt0, pnt3, pnt7, resultColor));
            group.Children.Add(CreateTriangle(pnt0, pnt7, pnt4, resultColor));
            // This is the top face. Tracing pnt7, pnt6, pnt5 gives a normal of (0, size², 0),
            // which points outward.
            group.Children.Add(CreateTriangle(pnt7, pnt6, pnt5, resultColor));
            group.Children.Add(CreateTriangle(pnt7, pnt5, pnt4, resultColor));
            group.Children.Add(CreateTriangle(pnt2, pnt3, pnt0, resultColor));
            group.Children.Add(CreateTriangle(pnt2, pnt0, pnt1, resultColor));

            ModelVisual3D model = new ModelVisual3D { Content = group };
            return model;
        }
        
    }
}
