/*
 * Lets the user pick a rectangular area on a Google map hosted in a WebBrowser, as two corner
 * points stored as latitude/longitude strings. On load, the map HTML is built from a resource
 * template with a generated script and written to disk. That script routes map clicks to
 * ScriptInterfaceTerulet.start. IsStarted tells start whether the click sets the first or the
 * second corner. The delete button resets the corners and the flag.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Runtime.InteropServices;
using Babilon.Display.Properties;
namespace Babilon.Display
{
    public partial class UCTeruletfigyeles : UserControl
    {
        private ScriptInterfaceTerulet _si;
        /// <summary>
        /// True once a first corner exists. start reads it to choose between the first and the
        /// second point.
        /// </summary>
        public bool IsStarted = false;
        private string _gpsSz1;
        private string _gpsH1;
        private string _gpsSz2 ;
        private string _gpsH2;
        public UCTeruletfigyeles()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(UC_Loaded);
        }

        /// <summary>
        /// _initMap runs only here, so Init must be called before the control loads for stored
        /// corners to appear.
        /// </summary>
        void UC_Loaded(object sender, RoutedEventArgs e)
        {
            _initMap();
            Loaded -= new RoutedEventHandler(UC_Loaded);
        }

        public string GPSSz1
        {
            get { return _gpsSz1; }
            set { _gpsSz1 = value; }
        }
        public string GPSH1
        {
            get { return _gpsH1; }
            set { _gpsH1 = value; }
        }
        public string GPSSz2
        {
            get { return _gpsSz2; }
            set { _gpsSz2 = value; }
        }
        public string GPSH2
        {
            get { return _gpsH2; }
            set { _gpsH2 = value; }
        }
        /// <summary>
        /// Inicializálja a google online térképet
        /// </summary>
        private void _initMap()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // event.latLng reaches ScriptInterfaceTerulet.start through window.external, which
                // is the ObjectForScripting set below.
                sb.AppendLine(@"google.maps.event.addListener(map, 'click', function(event) {
            window.external.start(event.latLng);});");
                // With four valid corners, the area is shown, a marker marks the first corner and
                // the map centres there. IsStarted is then true, so the next click edits the
                // second corner. These corners go to showTerulet in their stored order, unsorted.
                if (_checkKoordinata(GPSSz1, GPSH1, GPSSz2, GPSH2))
                {
                    sb.AppendLine(string.Format("showTerulet('{0}','{1}','{2}','{3}');", GPSSz1, GPSH1, GPSSz2, GPSH2));
                    sb.AppendLine(string.Format("drawMarkerWithLabel('{0}','{1}','{2}','{3}', '{4}');", "0", GPSSz1, GPSH1, "imageOnline", ""));
                    sb.AppendLine(string.Format("setCenter('{0}','{1}');", GPSSz1, GPSH1));
                    IsStarted = true;
                }
                string mapsstring = Properties.Resources.map;
                // The template's [SCRIPT] placeholder receives the generated script.
                mapsstring = mapsstring.Replace("[SCRIPT]", sb.ToString());
                Program.CheckAndCreateDirecory(Program.MapDirectoryPath);
                // The page is written to a file and loaded by its URI rather than passed in as a
                // string.
                StreamWriter sw = File.CreateText(Program.OnlineMapPath);
                sw.Write(mapsstring);
                sw.Close();
                Uri handleUri = new Uri(Program.OnlineMapPath);
                webBrowser1.Navigate(handleUri);

                _si = new ScriptInterfaceTerulet(this);
                webBrowser1.ObjectForScripting = _si;
            }
            catch (Exception ex)
            {
                // On any failure the error is logged and the map may stay blank.
                Program.LogException(ex, "UCTeruletfigyeles >> _initMap", "Hiba a térkép inicializálásakor!");
            }
        }
        /// <summary>
        /// Only stores the values and draws nothing. They take effect at the next _initMap, which
        /// runs on load.
        /// </summary>
        public void Init(string gpsSz1, string gpsH1, string gpsSz2, string gpsH2)
        {
            _gpsSz1 = gpsSz1;
            _gpsH1 = gpsH1;
            _gpsSz2 = gpsSz2;
            _gpsH2 = gpsH2; 
        }
        /// <summary>
        /// Returns true only when all four strings are non-empty, parse, and are not all equal.
        /// Dots become commas before Double.Parse, which uses the current culture. A parse error is
        /// logged and gives false.
        /// </summary>
        private bool _checkKoordinata(string k1sz, string k1h,string k2sz, string k2h)
        {
            try
            {
                if (!string.IsNullOrEmpty(k1sz) && !string.IsNullOrEmpty(k1h) && !string.IsNullOrEmpty(k2sz) && !string.IsNullOrEmpty(k2h))
                {
                    double pos1x = Double.Parse(k1sz.Replace('.', ',')); //szélesség
                    double pos1y = Double.Parse(k1h.Replace('.', ',')); // hosszúság
                    double pos1x2 = Double.Parse(k2sz.Replace('.', ',')); //szélesség 2
                    double pos1y2 = Double.Parse(k2h.Replace('.', ',')); // hosszúság 2
                    // The delete button's Init("0.0","0.0","0.0","0.0") leaves four equal zeros,
                    // so a reset area is rejected here and never drawn.
                    if (pos1x == pos1y && pos1y == pos1x2 && pos1x2 == pos1y2)
                        return false;
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "UCTeruletfigyeles >> _checkKoordinata", "Hiba a _checkKoordinata eljárásban!");
                return false;
            }
        }

        //Terület rajzolása a térképre
        public bool _drawTeruletOnMap(string k1sz, string k1h, string k2sz, string k2h) 
        {
            if (_checkKoordinata(k1sz, k1h, k2sz, k2h))
            {
                double pos1x = Double.Parse(k1sz.Replace('.', ',')); //szélesség
                double pos1y = Double.Parse(k1h.Replace('.', ',')); // hosszúság
                double pos1x2 = Double.Parse(k2sz.Replace('.', ',')); //szélesség 2
                double pos1y2 = Double.Parse(k2h.Replace('.', ',')); // hosszúság 2
                // The swaps reorder the original strings, not the parsed numbers, so the script
                // gets the text exactly as it was entered. Example: (47.6,19.2) and (47.4,19.0)
                // are sent as 47.4, 19.0, 47.6, 19.2.
                string temp = "" ;
                //pos1x a kisebb szélesség
                if (pos1x2 < pos1x)
                {
                    temp = k1sz; k1sz = k2sz; k2sz = temp;
                }
                //pos1y a kisebb hosszúság
                if (pos1y2 < pos1y)
                {
                    temp = k1h; k1h = k2h; k2h = temp;
                }
                 webBrowser1.InvokeScript("showTerulet", new object[] { k1sz, k1h, k2sz, k2h });
                return true;
            }
            else
                return false;
        }

        //terület törlése gomb
        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The zeros fail _checkKoordinata. With IsStarted false, the next map click starts
                // a new first corner.
                Init("0.0", "0.0", "0.0", "0.0");
                IsStarted = false;
                webBrowser1.InvokeScript("deleteMarkers");
                webBrowser1.InvokeScript("removeTerulet");
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "UCTeruletfigyeles >> bDelete_Click", "Hiba a bDelete_Click eljárásban!");
            }

        }
    }
    // Providing access of c# code to javascript and control the navigation
    [ComVisible(true)]
    public class ScriptInterfaceTerulet
    {
        UCTeruletfigyeles _uc;
        /// <summary>
        /// ComVisible lets the WebBrowser expose this object to page script as window.external.
        /// </summary>
        public ScriptInterfaceTerulet(UCTeruletfigyeles uc)
        {
            _uc = uc;
        }

        public void start(string latLng)
        {
            try
            {
                // The code expects the "(lat, lng)" text of a Google LatLng. For "(47.5, 19.04)"
                // the split gives "(47.5" and " 19.04)". Substring then drops the "(" and, in the
                // second part, the leading space and the ")".
                string[] koordinaták = latLng.Split(',');
                //első pont hozzáadása
                if (!_uc.IsStarted)
                {
                    _uc.GPSSz1 = koordinaták[0].Substring(1, koordinaták[0].Length - 1);
                    _uc.GPSH1 = koordinaták[1].Substring(1, koordinaták[1].Length - 2);
                    _uc.webBrowser1.InvokeScript("drawMarkerWithLabel", new string[] { "0", _uc.GPSSz1, _uc.GPSH1, "imageOnline", "" });
                    _uc.IsStarted = true;
                }
                //második pont hozzáadása
                else
                {
                    // Every later click replaces only the second corner, because IsStarted stays
                    // true. The old shapes are cleared, and the first-corner marker and the sorted
                    // rectangle are redrawn.
                    _uc.GPSSz2 = koordinaták[0].Substring(1, koordinaták[0].Length - 1);
                    _uc.GPSH2 = koordinaták[1].Substring(1, koordinaták[1].Length - 2);
                    _uc.webBrowser1.InvokeScript("deleteMarkers");
                    _uc.webBrowser1.InvokeScript("removeTerulet");
                    _uc.webBrowser1.InvokeScript("drawMarkerWithLabel", new string[] { "0", _uc.GPSSz1, _uc.GPSH1, "imageOnline", "" });
                    _uc._drawTeruletOnMap(_uc.GPSSz1, _uc.GPSH1, _uc.GPSSz2, _uc.GPSH2);
                }
            }
            catch (Exception ex)
            {
                // Unexpected text, such as a missing comma that makes koordinaták[1] out of range,
                // is logged here and not thrown into the page.
                Program.LogException(ex, "ScriptInterfaceTerulet >> start", "Hiba a start függvényben!");
            }
        }
    }

}
