/*
 * Asks the Google Directions service for a driving route between two points and turns its JSON
 * answer into a DistanceResponse. The answer's routes hold legs, and each leg gives its distance
 * and its duration both as text and as a number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace Babilon.Display.Utils
{
    /// <summary>
    /// Road distance between two GPS points from the Google Directions web service (JSON).
    /// </summary>
    public static class GoogleMaps
    {
        public const string DIRECTIONS_URL = "https://maps.googleapis.com/maps/api/directions/json?origin={0},{1}&destination={2},{3}&mode=driving";

        public static DistanceResponse GetDisatnceOnRoad(double szelesseg1, double hosszusag1, double szelesseg2, double hosszusag2)
        {
            // InvariantCulture keeps the decimal point a dot whatever the user's culture. So 47.5,
            // 19.04 to 46.25, 20.15 gives origin=47.5,19.04&destination=46.25,20.15, rather than
            // commas that would break the coordinate pairs.
            string url = string.Format(CultureInfo.InvariantCulture, DIRECTIONS_URL, szelesseg1, hosszusag1, szelesseg2, hosszusag2);
            using (WebClient wc = new WebClient())
            {
                wc.Encoding = Encoding.UTF8;
                // A failed download throws from DownloadString. An answer with a failing status
                // still deserializes, so callers read Status before Routes.
                return JsonConvert.DeserializeObject<DistanceResponse>(wc.DownloadString(url));
            }
        }
    }

    /// <summary>
    /// The parts of the Directions answer that are read: status, error message and each leg's
    /// distance ("12.3 km").
    /// </summary>
    public class DistanceResponse
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("error_message")]
        public string ErrorMessage { get; set; }

        [JsonProperty("routes")]
        public List<Route> Routes { get; set; } = new List<Route>();

        public class Route
        {
            [JsonProperty("legs")]
            public List<Leg> Legs { get; set; } = new List<Leg>();
        }

        public class Leg
        {
            [JsonProperty("distance")]
            public TextValue Distance { get; set; }

            [JsonProperty("duration")]
            public TextValue Duration { get; set; }
        }

        public class TextValue
        {
            [JsonProperty("text")]
            public string Text { get; set; }

            [JsonProperty("value")]
            public long Value { get; set; }
        }
    }
}
