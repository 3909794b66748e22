// Stand-in for the GeoCode class of the "YandexAPI" maps wrapper (YandexAPI.Maps), which is not
// served here. It builds the URL of one static map tile from the caller's arguments. The tile
// server is no fixed public host: its address is read from the app setting "YandexStaticMapsUrl"
// (ConfigurationManager.AppSettings) and defaults to a server on this machine,
// http://127.0.0.1:8080/yandex/staticmap.
using System;
using System.Configuration;
using System.Globalization;

namespace YandexAPI.Maps
{
    /// <summary>
    /// Builds Yandex-style static map requests.
    /// </summary>
    public class GeoCode
    {
        /// <summary>
        /// App setting that holds the address of the static map service.
        /// </summary>
        public const string UrlSettingKey = "YandexStaticMapsUrl";

        /// <summary>
        /// Address used when the app setting is missing: a server on this machine.
        /// </summary>
        public const string DefaultUrl = "http://127.0.0.1:8080/yandex/staticmap";

        /// <summary>
        /// The URL of a map image centred on (lat, lon): ll=lon,lat (longitude first), z=zoom,
        /// size=w,h in pixels and l=mapType (e.g. "map", "sat", "sat,skl").
        /// </summary>
        public string GetUrlMapImage(string lat, string lon, int zoom, int w, int h, string mapType)
        {
            var baseUrl = ConfigurationManager.AppSettings[UrlSettingKey];
            if (string.IsNullOrWhiteSpace(baseUrl))
            {
                baseUrl = DefaultUrl;
            }
            baseUrl = baseUrl.Trim();
            string separator = baseUrl.Contains("?") ? "&" : "?";
            return baseUrl + separator
                + "ll=" + Escape(lon) + "," + Escape(lat)
                + "&z=" + zoom.ToString(CultureInfo.InvariantCulture)
                + "&size=" + w.ToString(CultureInfo.InvariantCulture) + "," + h.ToString(CultureInfo.InvariantCulture)
                + "&l=" + Escape(mapType);
        }

        /// <summary>
        /// URL-escapes a value but keeps commas, which separate list items.
        /// </summary>
        private static string Escape(string value)
        {
            return Uri.EscapeDataString(value ?? "").Replace("%2C", ",");
        }
    }
}
