/*
 * An immutable triangle of a terrain mesh: the nine corner coordinates and a source flag are fixed
 * at construction, together with the triangle's slope from the horizontal. The slope is computed
 * once in the constructor from the face normal, so reading Angle costs nothing.
 */
using DBUtil;
using System;
using System.Data.SqlClient;
using dorvatra.common;
using System.Windows.Media.Media3D;

namespace dorvatra.models
{
    public class TINFace
    {
        public double X1
        {
            get;
            private set;
        }

        public double Y1
        {
            get;
            private set;
        }

        public double Z1
        {
            get;
            private set;
        }

        public double X2
        {
            get;
            private set;
        }

        public double Y2
        {
            get;
            private set;
        }

        public double Z2
        {
            get;
            private set;
        }

        public double X3
        {
            get;
            private set;
        }

        public double Y3
        {
            get;
            private set;
        }

        public double Z3
        {
            get;
            private set;
        }


        /// <summary>
        /// Создано из БД (true, false)
        /// </summary>
        public Boolean FromDB
        {
            get;
            private set;
        }

        /// <summary>
        /// Угол отклонения плоскости полигона от горизонтали
        /// </summary>
        public double Angle
        {
            get;
            private set;
        }
      

        public TINFace(double pX1, double pY1, double pZ1, double pX2, double pY2, double pZ2, double pX3, double pY3, double pZ3, Boolean pFromDB)
        {
            this.X1 = pX1;
            this.Y1 = pY1;
            this.Z1 = pZ1;
            this.X2 = pX2;
            this.Y2 = pY2;
            this.Z2 = pZ2;
            this.X3 = pX3;
            this.Y3 = pY3;
            this.Z3 = pZ3;
            this.FromDB = pFromDB;

            // рассчитать угол отклонения от горизонтали
            var v1 = new Vector3D(X2 - X1, Y2 - Y1, Z2 - Z1);
            // Two edge vectors from the first corner. Their cross product is the face normal.
            var v2 = new Vector3D(X3 - X1, Y3 - Y1, Z3 - Z1);

            // The normal's sign depends on the corner order, so a clockwise and a
            // counter-clockwise triangle give opposite normals.
            var v3 = Vector3D.CrossProduct(v1, v2);
            var vz = new Vector3D(0, 0, 1);


            // Vector3D.AngleBetween returns degrees. For example, corners (0,0,0), (1,0,0),
            // (0,1,1) give the normal (0,-1,1) and an angle of 45. A horizontal face gives 0 or
            // 180, which the fold below turns into 0.
            this.Angle = Vector3D.AngleBetween(v3, vz);
            // приводим угол к диапазону 0..90
            if (this.Angle > 90)
                this.Angle = 180 - this.Angle;
        }
    }
}
