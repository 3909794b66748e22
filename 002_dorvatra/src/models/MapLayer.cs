/*
 * Builds a tiled background map for the current project from static map images. The constructor
 * reads the provider, map type and size settings. LoadMap first deletes the project's existing
 * raster images. For each zoom entry in the width setting, it computes a grid of tiles covering
 * the requested area and sets lat and lon to each tile's center. It then asks getUrl for the
 * provider's image URL, downloads the image and stores it as a new Rasterimg. getUrl depends on
 * lat, lon and iScale, which LoadMap sets just before each call.
 */
using System;
using DBUtil;
using System.IO;
using System.Drawing;

namespace dorvatra.models
{
    public class MapLayer
    {

        private int iMapProv { get; set; }
        private int iMapType { get; set; }
        private string sMapType { get; set; }
        private int iWpx { get; set; }
        private int iHpx { get; set; }
        private int iScale { get; set; }

        private string sSetMapSize = "";
        private string sSetMapWidth = "";
        private string lat = "";
        private string lon = "";

        public MapLayer() {
            this.iMapProv = Int32.Parse(Settings.Read(Define.SET_MAPPROV).ToString());
            this.iMapType = Int32.Parse(Settings.Read(Define.SET_MAPTYPE).ToString());
            this.sMapType = "";
            
            // Provider 1 uses the Google settings and type names, and 0 uses the Yandex ones. Any
            // other value leaves sSetMapSize empty, so the split below throws.
            switch (iMapProv)
            {
                case 1:
                    sSetMapSize = Settings.Read(Define.SET_GOOGLE_MAPSIZE).ToString();
                    sSetMapWidth = Settings.Read(Define.SET_GOOGLE_MAPWIDTH).ToString();
                     // Map type 0 selects the road map and 1 a hybrid view; any other value
                     // selects satellite imagery.
                     if (iMapType == 0) {
                        sMapType = "roadmap";
                     } else if (iMapType == 1) {
                        sMapType = "hybrid";
                     } else {
                        sMapType = "satellite";
                    }
                    break;
                case 0:
                    sSetMapSize = Settings.Read(Define.SET_YANDEX_MAPSIZE).ToString();
                    sSetMapWidth = Settings.Read(Define.SET_YANDEX_MAPWIDTH).ToString();
                     if (iMapType == 0) {
                        sMapType = "map";
                     } else if (iMapType == 1) {
                        sMapType = "sat,skl";
                     } else {
                        sMapType = "sat";
                    }
                    break;
            }
  
            // The size setting is width:height in pixels, so "600:450" gives iWpx 600 and iHpx
            // 450.
            iWpx = Int32.Parse(sSetMapSize.Split(':')[0]);
            iHpx = Int32.Parse(sSetMapSize.Split(':')[1]);

        }

        /// <summary>
        /// For a provider other than 0 or 1, no case matches and an empty URL is logged and
        /// returned.
        /// </summary>
        public string getUrl() {
            string url = "";
            YandexAPI.Maps.GeoCode geo;
            switch (iMapProv)
            {
               
                case 1:                
                    Google.Api.Maps.Service.StaticMaps.StaticMap staticMap = new Google.Api.Maps.Service.StaticMaps.StaticMap();
                    staticMap.Size = iWpx + "x" + iHpx;
                    staticMap.MapType = this.sMapType;
                    staticMap.Zoom = this.iScale.ToString();
                    // lat and lon already use a dot decimal separator, as prepared in LoadMap.
                    staticMap.Center = lat+ "," + lon;
                    url = staticMap.ToUri().ToString();
                    break;
                case 0:
                     geo = new YandexAPI.Maps.GeoCode();
                    url = geo.GetUrlMapImage(lat, lon, this.iScale, iWpx, iHpx, this.sMapType);
                    break;                
            }
            SYSTEM_Logging.Log("Url To Download image: " + url);
            return url;
        }

        public void LoadMap(int iWMapM, int iHMapM)
        {
           
            // Existing rasters are deleted and the list cleared before any download, so a failed
            // download leaves only the tiles fetched before it.
            foreach (Rasterimg r in App.prj.Rasterimgs)
            {
                r.Delete(r.id);
            }
            App.prj.Rasterimgs.Clear();
            //read zoom level and scale 

            string[] sizes = sSetMapWidth.Split(';');
            // The width setting is a semicolon-separated list of zoom:width pairs; each pair
            // overwrites iScale and produces its own grid of tiles.
            foreach (var satt in sizes)
            {
                bool wasError = false;
                iScale = Int32.Parse(satt.Split(':')[0]);
                double dblWMean = DBUtil.Helper.getDbl(satt.Split(':')[1]);
                // wMap is one tile's ground width from get_width_m plus 20, and hMap keeps the
                // pixel aspect ratio: wMap 520 with 600 by 450 pixels gives hMap 390.
                double wMap = dorvatra.models.Coordinates.get_width_m(App.prj.latitude, dblWMean) + 20;
                double hMap = (wMap * iHpx) / iWpx;

                // The counts round up so the grid covers the whole area; a width of 1200 with wMap
                // 520 needs 3 columns.
                int horCount = (int)Math.Ceiling((iWMapM) / wMap);
                int vertCount = (int)Math.Ceiling((iHMapM) / hMap);               

                // The project's own coordinates are the grid origin; i steps along PlanX and j
                // along PlanY.
                Coordinates cfirst = new Coordinates(App.prj.latitude, App.prj.longitude);
                for (int i = 1; i <= horCount; i++)
                {
                    for (int j = 1; j <= vertCount; j++)
                    {
                        //Get center of map layer
                        double x = cfirst.PlanX + ((i - 1) * wMap) + (wMap / 2);
                        double y = cfirst.PlanY + ((j - 1) * hMap) + (hMap / 2);

                        Coordinates c = new Coordinates(x, y, "L");
                        //Get left top corner                 
                        double pdblPlanX = cfirst.PlanX + ((i - 1) * wMap);
                        double pdblPlanY = cfirst.PlanY + ((j - 1) * hMap);
                        Coordinates cLeftTop = new Coordinates(pdblPlanX, pdblPlanY, "L");
                        //Set lat and lon for download map image
                        lat = System.Math.Round(c.Latitude, 6).ToString().Replace(',', '.');
                        lon = System.Math.Round(c.Longitude, 6).ToString().Replace(',', '.');
                        
                        System.Drawing.Image img = DBUtil.DownloadMapImage.Download(this.getUrl());
                        // A failed download ends the inner loop, and wasError then ends the outer
                        // loop, but the next zoom entry in sizes is still attempted.
                        if (img == null)
                        {
                            wasError = true;
                            break;
                        }
                        // GetTempFileName creates an empty temporary file, and the image is saved
                        // to a second path with .jpg appended.
                        string fileName = Path.GetTempFileName() + ".jpg";
                        img.Save(fileName);
                        Rasterimg r = new Rasterimg();
                        r.AddFromFile(App.prj.id, fileName);
                        // Each raster is placed at its tile's corner cLeftTop, and its scale is
                        // set to the tile width wMap before saving.
                        r.x = cLeftTop.PlanX;
                        r.y = cLeftTop.PlanY;

                        r.scale = wMap;
                        r.Save();
                        App.prj.Rasterimgs.Add(r);
                    }
                    if (wasError)
                    {
                        break;
                    }
                }
                
            }
        }
    }
}
