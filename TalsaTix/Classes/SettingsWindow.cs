/*
 * Holds a window's position, size, state, monitor device name and optional name, and stores them
 * as attributes of a WINDOW element. On load, each missing attribute falls back to the shared
 * defaults in _alap: 640 by 480 at 0,0, Normal. The loaded geometry is then checked against its
 * monitor. Out-of-range values are replaced by the defaults, and a minimized state or a monitor
 * that is no longer present resets everything through Init.
 */
using System;
using System.Windows;
using System.Xml.Serialization;
using TalsaTix.Interfaces;
using TalsaTix.Xml;

namespace TalsaTix.Classes
{
    public class SettingsWindow : IXmlStore
    {
        public const string XML_NODE_NAME = "WINDOW";

        #region #### NAME ####################################

        /// <summary>
        /// Init never touches this field, so a window keeps its name when its geometry is reset.
        /// </summary>
        private string _name = "";

        #endregion ################################################# NAME #

        #region #### CONSTRUCTORS ##############################################
        public SettingsWindow()
        {
            Init();
        }

        /// <summary>
        /// Also sets DeviceName to empty, and an empty DeviceName makes LoadFromXml check the
        /// window against the primary screen.
        /// </summary>
        public void Init()
        {
            _Left = 0;
            _Top = 0;
            _Width = 640;
            _Height = 480;
            _State = WindowState.Normal;
            _isPrimary = true;
            _deviceName = "";
        }

        /// <summary>
        /// Only LoadFromXml sets the fields here; Init is not called first.
        /// </summary>
        public SettingsWindow(XmlExtendedElement element)
        {
            LoadFromXml(element);
        }

        /// <summary>
        /// Runs before any instance member is used, so _alap exists whenever LoadFromXml reads it.
        /// The default constructor already calls Init, so the second call changes nothing.
        /// </summary>
        static SettingsWindow()
        {
            _alap = new SettingsWindow();
            _alap.Init();
        }

        #endregion ################################################# CONSTRUCTORS #

        #region #### PUBLIC PROPERTIES ##########################################

        public string Name { get { return _name; } set { _name = value; } }

        private int _Left;		            public int Left {		    get { return _Left; }		    set { _Left = value; } }
        private int _Top;		            public int Top {		    get { return _Top; }		    set { _Top = value; } }
        private int _Width;					public int Width {			get { return _Width; }		    set { _Width = value; } }
        private int _Height;				public int Height {			get { return _Height; }		    set { _Height = value; } }
        private System.Windows.WindowState _State;	public System.Windows.WindowState State { get { return _State; } set { _State = value; } }
        private bool _isPrimary;	        public bool IsPrimary {		get { return _isPrimary; }	    set { _isPrimary = value; } }
        private string _deviceName;			public string DeviceName {  get { return _deviceName; } set { _deviceName = value; } }

        #endregion ############################################# PUBLIC PROPERTIES #

        #region #### XML OBJECT ####################################
        public void LoadFromXml(XmlExtendedElement element)
        {
            Name = XmlExtendedDocument.CheckAttribute(
                element,
                "NAME",
                ""
            );

            // A missing attribute takes the default's value as text; text that is present but not
            // an integer makes int.Parse throw.
            _Left = int.Parse(XmlExtendedDocument.CheckAttribute(
                element, 
                "LEFT", 
                _alap.Left.ToString()
            ));
            _Top = int.Parse(XmlExtendedDocument.CheckAttribute(
                element,
                "TOP", 
                _alap.Top.ToString()
            ));
            _Width = int.Parse(XmlExtendedDocument.CheckAttribute(
                element, 
                "WIDTH", 
                _alap.Width.ToString()
            ));
            _Height = int.Parse(XmlExtendedDocument.CheckAttribute(
                element, 
                "HEIGHT", 
                _alap.Height.ToString()
            ));
            // Enum.Parse accepts a WindowState name or number and throws on anything else.
            _State = (WindowState)Enum.Parse(
                typeof(WindowState),
                XmlExtendedDocument.CheckAttribute(
                    element,
                    "STATE", 
                    _alap.State.ToString()
                )
            );
            DeviceName = XmlExtendedDocument.CheckAttribute(
                element,
                "DEVICE_NAME",
                _alap.DeviceName
                );
            // With an empty or primary device name, the window is checked against the primary
            // screen size from SystemParameters, which WPF reports in device-independent units.
            if (string.IsNullOrEmpty(DeviceName) || DeviceName == System.Windows.Forms.Screen.PrimaryScreen.DeviceName)
            {
                // Left and Top must stay within 20 units of the right and bottom edges, and the
                // size must be between 200 by 100 and the screen size. Example: a screen 1920 wide
                // and Left 1910 exceeds 1900, so the geometry resets to 0, 0, 640, 480.
                if (
                    (Left > SystemParameters.PrimaryScreenWidth - 20 ||
                    Left < 0 ||
                    Top > SystemParameters.PrimaryScreenHeight - 20 ||
                    Top < 0 ||
                    Width > SystemParameters.PrimaryScreenWidth ||
                    Width < 200 ||
                    Height > SystemParameters.PrimaryScreenHeight ||
                    Height < 100
                ))
                {
                    Left = _alap.Left;
                    Top = _alap.Top;
                    Width = _alap.Width;
                    Height = _alap.Height;
                    // A maximized state is kept even when the restore geometry is reset.
                    if (_State != WindowState.Maximized)
                    {
                        _State = _alap.State;
                    }
                }
                // A window is never restored minimized; Init also clears DeviceName.
                if (_State == System.Windows.WindowState.Minimized)
                {
                    Init();
                }
            }
            else
            {
                // Finds the monitor whose device name matches; the first match wins.
                System.Windows.Forms.Screen screen = null;
                foreach (var item in System.Windows.Forms.Screen.AllScreens)
                {
                    if (item.DeviceName == DeviceName)
                    {
                        screen = item;
                        break;
                    }
                }
                //A kijelzőn kívülre nem tesszük szélességben
                if (screen != null)
                {
                    // On another monitor only the size is checked, against that monitor's
                    // WorkingArea in pixels; the position is kept as saved.
                    if (
                        Width > screen.WorkingArea.Width ||
                        Width < 200 ||
                        Height > screen.WorkingArea.Height ||
                        Height < 100
                    )
                    {
                        Left = _alap.Left;
                        Top = _alap.Top;
                        Width = _alap.Width;
                        Height = _alap.Height;
                        if (_State != WindowState.Maximized)
                        {
                            _State = _alap.State;
                        }
                    }
                    if (_State == System.Windows.WindowState.Minimized)
                    {
                        Init();
                    }
                }
                else
                {
                    // The saved monitor is absent, so everything returns to the defaults for the
                    // primary screen.
                    Init();
                }
            }
        }
        public void SaveToXml(XmlExtendedElement parent)
        {
            // NAME is written only when non-empty, and LoadFromXml reads a missing NAME back as an
            // empty string.
            XmlExtendedElement element = (XmlExtendedElement)parent.AddNodeWithPath(
                string.Format("{0}[new()]", XML_NODE_NAME)
            );
            if (!string.IsNullOrEmpty(Name))
                element.AddNodeWithPath("@NAME", Name);
            element.AddNodeWithPath("@LEFT", _Left);
            element.AddNodeWithPath("@TOP", _Top);
            element.AddNodeWithPath("@WIDTH", _Width);
            element.AddNodeWithPath("@HEIGHT", _Height);
            element.AddNodeWithPath("@STATE", _State);
            element.AddNodeWithPath("@DEVICE_NAME", DeviceName);
        }
        #endregion ################################################## XML OBJECT #

        #region #### XML OBJECT ALABI BEÁLLÍTÁSAI ####################################
        private static SettingsWindow _alap;
        private static SettingsWindow Alap
        {
            // Each read builds a separate instance from _alap with an empty DeviceName, so changes
            // to the result never reach the shared defaults.
            get
            {
                SettingsWindow ret = new SettingsWindow();
                ret.Left = _alap.Left;
                ret.Top = _alap.Top;
                ret.Width = _alap.Width;
                ret.Height = _alap.Height;
                ret.State = _alap.State;
                ret.DeviceName = "";
                return ret;
            }
        }
        #endregion ########################## XML OBJECT ALABI BEÁLLÍTÁSAI #
    }
}
