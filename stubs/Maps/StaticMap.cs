// Stand-in for the static-map class of the "Google Maps API for .NET" wrapper
// (Google.Api.Maps.Service.StaticMaps), which is not served here. It builds the URL of one map tile
// from the caller's settings. The tile server is no fixed public host: its address is read from the
// app setting "GoogleStaticMapsUrl" (ConfigurationManager.AppSettings) and defaults to a server on
// this machine, http://127.0.0.1:8080/google/staticmap.
using System;
using System.Configuration;
using System.Text;

namespace Google.Api.Maps.Service.StaticMaps
{
    /// <summary>
    /// A static map image request: centre, zoom, size and map type.
    /// </summary>
    public class StaticMap
    {
        /// <summary>
        /// App setting that holds the address of the static map service.
        /// </summary>
        public const string UrlSettingKey = "GoogleStaticMapsUrl";

        /// <summary>
        /// Address used when the app setting is missing: a server on this machine.
        /// </summary>
        public const string DefaultUrl = "http://127.0.0.1:8080/google/staticmap";

        /// <summary>
        /// Image size in pixels, "widthxheight", e.g. "600x400".
        /// </summary>
        public string Size { get; set; }

        /// <summary>
        /// Map type, e.g. "roadmap", "satellite", "hybrid".
        /// </summary>
        public string MapType { get; set; }

        /// <summary>
        /// Zoom level as text, e.g. "15".
        /// </summary>
        public string Zoom { get; set; }

        /// <summary>
        /// Map centre, "latitude,longitude" with a dot as decimal separator.
        /// </summary>
        public string Center { get; set; }

        /// <summary>
        /// The request URL: the service address with center, zoom, size and maptype as query
        /// parameters (parameters that are not set are left out).
        /// </summary>
        public Uri ToUri()
        {
            var baseUrl = ConfigurationManager.AppSettings[UrlSettingKey];
            if (string.IsNullOrWhiteSpace(baseUrl))
            {
                baseUrl = DefaultUrl;
            }
            var url = new StringBuilder(baseUrl.Trim());
            char separator = baseUrl.Contains("?") ? '&' : '?';
            foreach (var parameter in new[]
            {
                new[] { "center", Center },
                new[] { "zoom", Zoom },
                new[] { "size", Size },
                new[] { "maptype", MapType }
            })
            {
                if (string.IsNullOrEmpty(parameter[1]))
                {
                    continue;
                }
                url.Append(separator).Append(parameter[0]).Append('=').Append(Escape(parameter[1]));
                separator = '&';
            }
            return new Uri(url.ToString());
        }

        /// <summary>
        /// URL-escapes a value but keeps commas, which separate coordinates.
        /// </summary>
        private static string Escape(string value)
        {
            return Uri.EscapeDataString(value).Replace("%2C", ",");
        }
    }
}
