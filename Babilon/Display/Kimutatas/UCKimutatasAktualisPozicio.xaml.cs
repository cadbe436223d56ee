/*
 * Shows one device's current position as a labelled marker on a map page hosted in a WebBrowser
 * control. The constructor that takes a DeviceInformation builds the page, centres and zooms it,
 * and starts a one-second timer. Each tick, while the control is visible and a redraw is due,
 * clears the page's markers and draws the device's marker through script calls. Redraws come about
 * every 10 seconds, or 5 seconds after a failure. The marker icon reflects whether the device's
 * database connection is online and whether its status packet reports an error.
 */
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.Devices;
using TalsaTix.WPF;
using TalsaTix.WPF.Controls;
using System;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Web.UI.WebControls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DataTable = System.Data.DataTable;
using Timer = System.Windows.Forms.Timer;

namespace Babilon.Display.Kimutatas
{
	/// <summary>
	/// Interaction logic for UCKimutatasAktualisPozicio.xaml
	/// </summary>
	public partial class UCKimutatasAktualisPozicio : UserControl
	{
        private SynchronizationContext _context;

        private DeviceInformation _deviceInformation;
        private string _script;
        private Timer _timerTerkep; // Terkép
        /// <summary>
        /// Earliest time of the next redraw; its default, DateTime.MinValue, makes the first
        /// visible tick draw at once.
        /// </summary>
        private DateTime _dtRefresh;
        
        protected string _ucName = "";

		public UCKimutatasAktualisPozicio()
		{
			this.InitializeComponent();
            _ucName = "aktuális pozíció";
            _context = SynchronizationContext.Current;
            // A Windows Forms timer raises Tick on the thread that created it, so the handler can
            // call the WebBrowser directly; the 1-second interval only checks whether a redraw is
            // due.
            _timerTerkep = new Timer() { Interval = 1000 };
            _timerTerkep.Tick += new EventHandler(_timer_Tick);
		}

        public UCKimutatasAktualisPozicio(DeviceInformation di)
            : this()
        {
            _deviceInformation = di;
            _createMap(_deviceInformation);
            _timerTerkep.Start();
		}

        public void Init()
        {
        }

        public virtual void Dispose()
        {
            // The timer is stopped here, so no further tick calls into the page.
            webBrowser1.Dispose();

            _timerTerkep.Stop();
            _timerTerkep.Dispose();
		}

        private void _timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // A hidden control skips the redraw but keeps the timer running, so drawing
                // resumes within a second of becoming visible.
                if (this.IsVisible)
                {
                    // Example: a draw at 12:00:00 sets the next due time to 12:00:10, so the next
                    // draw happens on the first tick after that, roughly every 10 to 11 seconds.
                    if (_dtRefresh < DateTime.Now)
                    {
                        webBrowser1.InvokeScript("deleteMarkers");
                        _drawMarker();
                        _dtRefresh = DateTime.Now.AddSeconds(10);
                    }
                }
            }
            catch (Exception ex)
            {
                Program.LogException(ex, "UCKimutatasTerkepOLD >> _timer_Tick", "Hiba a timerben!");
                // This path also catches InvokeScript failing while the navigated page is still
                // loading; the next attempt then waits 5 seconds instead of 10.
                _dtRefresh = DateTime.Now.AddSeconds(5);
            }
        }

        /// <summary>
        /// Replaces the [SCRIPT] token of the map resource with generated JavaScript (a centring
        /// call when a position is known, then zoom level 14) and loads the result as an HTML
        /// string.
        /// </summary>
        private void _createMap(DeviceInformation di)
        {
            var template = "";
            var sbMarkers = new StringBuilder();
            var sbScript = new StringBuilder();

            // This expects StatusBasePacket to implement IGPS. With the "as" cast, any other
            // packet type gives null and the map is then not centred.
            var status = di.AllapotPacket.StatusBasePacket as IGPS;
            if (status != null)
                sbScript.AppendLine(string.Format("map.setCenter(new google.maps.LatLng({0},{1}));", status.GPSSzelessegStringJS, status.GPSHosszusagStringJS));
            sbScript.AppendLine(string.Format("map.setZoom(14);"));
            template = sbScript.ToString();

            var webContent = Properties.Resources.map;
            _script = template;
            webContent = webContent.Replace("[SCRIPT]", template);
            this.webBrowser1.NavigateToString(webContent);
        }

        /// <summary>
        /// Sends the device Id, coordinates, icon name and device name to the page's
        /// drawMarkerWithLabel function; a status packet without IGPS draws nothing.
        /// </summary>
        private void _drawMarker()
        {
            var image = "imageOffline";
            if (this._deviceInformation.AllapotPacket.StatusBasePacket is IGPS)
            {
                var status = this._deviceInformation.AllapotPacket.StatusBasePacket as IGPS;
                if (this._deviceInformation.DBCsatlakozas.IsOnline)
                {
                    image = "imageOnline";
                }
                else
                {
                    image = "imageOffline";
                }

                // An error code takes precedence over the online state: for example, an online
                // device whose GetError() returns 3 gets imageError.
                if (this._deviceInformation.AllapotPacket.StatusBasePacket.GetError() != 0)
                {
                    image = "imageError";
                }
                // All script arguments are strings; String.Format turns a null Nev into an empty
                // label.
                this.webBrowser1.InvokeScript("drawMarkerWithLabel", new[] { this._deviceInformation.DBDevice.Id.ToString(), status.GPSSzelessegStringJS, status.GPSHosszusagStringJS, image, String.Format("{0}",this._deviceInformation.DBDevice.Nev) });
            }
        }

        #region Events
        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tc = sender as TabControl;
            if (tc == null) return;
            // Every tab item must be a MyImageTabItem, because the foreach casts each item and
            // throws on any other type.
            foreach (MyImageTabItem tabItem in tc.Items)
            {
                _changeTabItemIcon(tabItem);
            }
        }
#endregion

		#region Methods
        /// <summary>
        /// Az aktuális fül ikonjainak csere
        /// </summary>
        /// <param name="ti"></param>
        private void _changeTabItemIcon(TabItem ti)
        {
            var tab = ti as MyImageTabItem;
            tab.ChangeImage();
        }
		#endregion
	}
}
