/*
 * Lays a square grid over a canvas and keeps the cells that touch a building outline. BuildingMesh
 * walks cell origins column by column. Each DoubleRectangle maps its four corners through the
 * building's scale, shift and rotation, and MeshPolygon tests those corners against a polygon made
 * from the building's lines. Center and Area then measure a kept cell in the mapped coordinates.
 */
using System;
using System.Collections.Generic;
using dorvatra.common;

namespace dorvatra.models
{
    /// <summary>
    /// класс для сетки квадратов на плане
    /// </summary>
    public class Mesh
    {
        /// <summary>
        /// определяет координаты для квадратов сетки
        /// </summary>
        public static List<DoubleRectangle> BuildingMesh(Building bld2, double canvwidth, double pwidth)
        {
            List<DoubleRectangle> res = new List<DoubleRectangle>();

            // Converts bld2.step to canvas units by the ratio pwidth / bld2.length: pwidth 400,
            // length 100 and step 5 give 20. A zero length with positive pwidth and step makes
            // step infinite, so the loops add nothing.
            double step = pwidth / bld2.length * bld2.step;
            double x = 0;
            double y = 0;
            // A column starts only while a whole cell still fits, so every cell ends before
            // canvwidth.
            while (x < (canvwidth - step))
            {
                y = 0;
                // The row bound is a fixed 230, independent of the arguments, and the last row may
                // reach past it.
                while (y < 230)
                {
                    DoubleRectangle rr = new DoubleRectangle(x, y, step, bld2.angle, bld2.xShift, bld2.yShift, bld2.sc);
                    // The else-if chain adds each cell at most once, on the first corner found
                    // inside. A cell whose corners all lie outside is dropped even if the outline
                    // crosses it.
                    if (MeshPolygon(rr.X1, rr.Y1, bld2))
                    {
                        res.Add(rr);
                    }
                    else if (MeshPolygon(rr.X2, rr.Y2, bld2))
                    {
                        res.Add(rr);
                    }
                    else if (MeshPolygon(rr.X3, rr.Y3, bld2))
                    {
                        res.Add(rr);
                    }
                    else if (MeshPolygon(rr.X4, rr.Y4, bld2))
                    {
                        res.Add(rr);
                    }
                    y = y + step;
                }
                x = x + step;
            }
            return res;
        }


        public struct DoubleRectangle
        {
            public double X1;
            public double X2;
            public double X3;
            public double X4;
            public double Y1;
            public double Y2;
            public double Y3;
            public double Y4;

            /// <summary>
            /// Corners run round the cell as (x,y), (x+step,y), (x+step,y+step), (x,y+step), each
            /// scaled by sc, shifted and y-negated before rotation, so corners 1 and 3 are
            /// opposite.
            /// </summary>
            public DoubleRectangle(double x, double y, double step, double angle, double xShift, double yShift, double sc)
            {
                double nx = x * sc + xShift;
                double ny = - (y * sc) + yShift;

                var np = GeoUtils.ConvertFromAngle(nx, ny, angle);
                this.X1 = np.X;
                this.Y1 = np.Y;

                nx = (x + step) * sc + xShift;
                np = GeoUtils.ConvertFromAngle(nx, ny, angle);
                this.X2 = np.X;
                this.Y2 = np.Y;

                ny = ny = - ((y + step) * sc) + yShift;
                np = GeoUtils.ConvertFromAngle(nx, ny, angle);
                this.X3 = np.X;
                this.Y3 = np.Y;

                nx = x * sc + xShift;
                np = GeoUtils.ConvertFromAngle(nx, ny, angle);
                this.X4 = np.X;
                this.Y4 = np.Y;

            }

            /// <summary>
            /// Метод определения центра квадрата
            /// </summary>
            public System.Windows.Point Center()
            {
                return new System.Windows.Point((X1+X3)/2, (Y1+Y3)/2);
            }

            /// <summary>
            /// Метод определения площади квадрата
            /// </summary>
            public double Area()
            {
                double side1 = GeoUtils.PointToPointDist(X1, Y1, X2, Y2);
                double side2 = GeoUtils.PointToPointDist(X2, Y2, X3, Y3);
                double side3 = GeoUtils.PointToPointDist(X3, Y3, X4, Y4);
                double side4 = GeoUtils.PointToPointDist(X4, Y4, X1, Y1);
                // Brahmagupta's formula with semiperimeter p. With four sides of 20, p = 40 and
                // the result is sqrt(20^4) = 400, the square's area.
                double p = (side1 + side2 + side3 + side4) / 2;
                return Math.Sqrt((p - side1) * (p - side2) * (p - side3) * (p - side4));
            }
        }

        public static bool MeshPolygon(double X, double Y, Building bld)
        {
            // The polygon vertices are the start points (x1, y1) of the lines, in list order; end
            // points are not read.
            System.Windows.Point[] pnts = new System.Windows.Point[bld.Lines.Count];
            for (int ii = 0; ii < bld.Lines.Count; ii++)
            {
                pnts[ii] = new System.Windows.Point(bld.Lines[ii].x1, bld.Lines[ii].y1);
            }
            GeoPolygon gp = new GeoPolygon(pnts);
            return gp.PointInPolygon(X, Y);
        }
    }
}
