using System;
using System.Drawing;
using System.IO;
using System.Net;

namespace DBUtil
{
    /// <summary>
    /// Fetches a map tile.
    /// </summary>
    public static class DownloadMapImage
    {
        /// <summary>
        /// The picture at the URL, or null when it can't be fetched or read.
        /// </summary>
        public static Image Download(string s_Url)
        {
            try
            {
                using (WebClient wc = new WebClient())
                {
                    byte[] data = wc.DownloadData(s_Url);
                    using (MemoryStream ms = new MemoryStream(data))
                    {
                        return new Bitmap(Image.FromStream(ms));
                    }
                }
            }
            catch (Exception e)
            {
                SYSTEM_Logging.ErrorLog("DownloadMapImage: " + s_Url + " " + e.Message);
                return null;
            }
        }
    }
}
