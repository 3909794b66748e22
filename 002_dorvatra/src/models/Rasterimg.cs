/*
 * Loads a raster image and its placement from the rasterimg data and turns it into a WPF Image
 * positioned on a Canvas. PrepareImg does the main work: it reads the row through the v_rasterimg
 * view and decodes the stored bytes into both a WPF BitmapImage and a GDI+ Bitmap. It then
 * converts the world x/y into canvas coordinates and applies rotation and scale. The id-taking
 * constructor, AddFromFile and UpdateFile all end by calling PrepareImg, while Select only
 * refreshes the metadata and Save writes the placement values back.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Data;
using System.IO;
using System.Drawing;

namespace dorvatra.models
{
    public class Rasterimg
    {
        public int id { get; set; }
        public string filename { get; set; }
        public int layer { get; set; }
        public double x { get; set; }
        public double y { get; set; }

        /// <summary>
        /// Canvas position derived from x and y in PrepareImg; cy is afterwards moved up by the
        /// scaled image height.
        /// </summary>
        private double cx { get; set; }
        private double cy { get; set; }
        
        public double angle { get; set; }
        public double scale { get; set; }
        /// <summary>
        /// Factor from image units to canvas units, computed in PrepareImg from scale and
        /// App.RasterRes.
        /// </summary>
        public double imgscale { get; set; }

        public Bitmap bmpimg { get; set; }
        public System.Windows.Controls.Image img { get; set; }

        /// <summary>
        /// Defaults used before any row is loaded: scale 100 and layer 100, and the layer also
        /// becomes the Z-index.
        /// </summary>
        public Rasterimg()
        {
            this.x = 0;
            this.y = 0;
            this.angle = 0;
            this.scale = 100;
            this.layer = 100;
        }

        /// <summary>
        /// Reads only the metadata columns. filedata is fetched but not decoded, so img and bmpimg
        /// are untouched. With no matching row nothing changes, id included.
        /// </summary>
        public void Select(int pid)
        {
            DBUtil.ResultData rslt;
            rslt = App.db.OpenSQLP("select i.id, i.filename, i.filedata, i.layer, i.x, i.y, i.angle,i.scale from v_rasterimg i where i.id = @p1", new string[] { pid.ToString() }, false, true);
            foreach (DataRow row in rslt.Data.Rows)
            {
                this.id = pid;
                this.filename = row["filename"].ToString();
                this.layer = int.Parse(row["layer"].ToString());
                this.x = DBUtil.Helper.getDbl(row["x"].ToString());
                this.y = DBUtil.Helper.getDbl(row["y"].ToString());
                this.angle = DBUtil.Helper.getDbl(row["angle"].ToString());
                this.scale = DBUtil.Helper.getDbl(row["scale"].ToString());
            }
        }
        /// <summary>
        /// Persists layer and placement only; the filename and file data change through UpdateFile.
        /// </summary>
        public void Save()
        {
            App.db.ExecSQLP("update rasterimg set layer = @p1, x = @p2, y = @p3, angle = @p4, scale = @p5 where id = @p6", new object[] { layer, x, y, angle, scale, id }, true, true);
        }

        public void Delete(int pid)
        {
            App.db.ExecSQLP("delete from rasterimg where id = @p1", new string[] { pid.ToString() }, true, true);
        }

        /// <summary>
        /// Rows whose filedata is null are skipped, which leaves img, bmpimg and the metadata as
        /// they were.
        /// </summary>
        private void PrepareImg()
        {
            DBUtil.ResultData rslt;
            rslt = App.db.OpenSQLP("select i.id, i.filename, i.filedata, i.layer, i.x, i.y, i.angle,i.scale from v_rasterimg i where i.id = @p1", new string[] { id.ToString() }, false, true);
            foreach (DataRow row in rslt.Data.Rows)
            {
                if (row["filedata"] != DBNull.Value)
                {
                    this.filename = row["filename"].ToString();
                    this.layer = int.Parse(row["layer"].ToString());
                    this.x = DBUtil.Helper.getDbl(row["x"].ToString());
                    this.y = DBUtil.Helper.getDbl(row["y"].ToString());
                    this.angle = DBUtil.Helper.getDbl(row["angle"].ToString());
                    this.scale = DBUtil.Helper.getDbl(row["scale"].ToString());

                    byte[] fileContent = (byte[])row["filedata"];
                    MemoryStream ms = new MemoryStream(fileContent);
                    ms.Position = 0;

                    BitmapImage newImage = new BitmapImage();
                    Coordinates cor = new Coordinates(this.x, this.y, "L");
                    cx = cor.CanvX;
                    cy = cor.CanvY;
                    newImage.BeginInit();
                    newImage.StreamSource = ms;
                    newImage.CacheOption = BitmapCacheOption.OnLoad;
                    newImage.EndInit();

                    // The same stream is reused for the GDI+ bitmap after WPF has read it to the
                    // end, so it is rewound first.
                    ms.Position = 0;
                    bmpimg = new Bitmap(ms);
                    img = new System.Windows.Controls.Image();
                    img.Source = newImage;
                    img.Stretch = System.Windows.Media.Stretch.None;

                    // Example: with scale 100, an image 1000 units wide and App.RasterRes of 0.1,
                    // imgscale is 100 / (1000 * 0.1) = 1.
                    imgscale = scale / (newImage.Width * App.RasterRes);
                    // The canvas point from x/y is treated as the image's bottom-left corner, so
                    // Top is raised by the scaled height.
                    cy = cy - (newImage.Height * imgscale);
                    img.SetValue(Canvas.TopProperty, cy);
                    img.SetValue(Canvas.LeftProperty, cx);
                    img.SetValue(Panel.ZIndexProperty, layer);

                    TransformGroup myTransformGroup = new TransformGroup();
                    // The rotation pivots on the bottom-left corner in unscaled image coordinates
                    // and is applied before the scale. The scale then maps that pivot to (0,
                    // Height * imgscale), the same corner the Top offset assumes.
                    RotateTransform myRotateTransform = new RotateTransform(angle,0, newImage.Height);
                    ScaleTransform myScaleTransform = new ScaleTransform(imgscale, imgscale);
                    myTransformGroup.Children.Add(myRotateTransform);
                    myTransformGroup.Children.Add(myScaleTransform);
                    img.RenderTransform = myTransformGroup;
                }
            }
        }
        /// <summary>
        /// Loads the row for pid and builds the image in one step.
        /// </summary>
        public Rasterimg(int pid)
        {
            id = pid;
            PrepareImg();
        }

        /// <summary>
        /// Reserves a new id through App.db.GetId before inserting, so the same id serves both the
        /// insert and PrepareImg. The full path is passed as the first parameter, and only its
        /// file-name part goes to the filename column. Layer, x, y, angle and scale are not
        /// supplied here.
        /// </summary>
        public void AddFromFile(int prjid, string filename)
        {
            string res = "";
            int num = App.db.GetId("rasterimg", false, true);
            res = num.ToString();
            this.id = int.Parse(res);
            App.db.PutFileToBlob("insert into rasterimg (filedata, id, link_projects, filename) values (@p1, @p2, @p3, @p4)", new string[] { filename, res, prjid.ToString(), Path.GetFileName(filename) }, true, true);
            PrepareImg();
        }
        /// <summary>
        /// Replaces the stored file for the current id, then rebuilds the image from the database.
        /// </summary>
        public void UpdateFile(string pfilename)
        {
            App.db.PutFileToBlob("update rasterimg set filedata = @p1, filename = @p2 where id = @p3", new string[] { pfilename, Path.GetFileName(pfilename), id.ToString() }, true, true);
            PrepareImg();
        }
    }

}
