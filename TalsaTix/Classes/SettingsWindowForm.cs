/*
 * Holds a window's saved position, size, state and target screen, and reads and writes them as
 * attributes of a WINDOW XML node. LoadFromXml takes each value from an attribute or, if it is
 * missing, from the shared default instance. It then checks the values against the stored screen
 * and falls back to the defaults when they are out of range. SaveToXml writes the fields back
 * under a new child node. The defaults come from Init: position 0,0, size 640×480, Normal state,
 * primary screen and an empty device name.
 */
using System;
using System.Windows.Forms;
using System.Windows;
using TalsaTix.Xml;
using TalsaTix.Interfaces;

namespace TalsaTix.Classes
{
public class SettingsWindowForm : IXmlStore
{
    public const string XML_NODE_NAME = "WINDOW";
    #region privates
    private string _name = "";
    /// <summary>
    /// Shared default instance, built once in the static constructor. LoadFromXml uses its values
    /// both as fallbacks for missing attributes and as the target when it resets values.
    /// </summary>
    private static SettingsWindowForm _alap;
    private int _Left;
    private int _Top;
    private int _Width;
    private int _Height;
    private FormWindowState _State;
    private bool _isPrimary;
    private string _deviceName;
    #endregion
    #region static constructor
    static SettingsWindowForm()
    {
        _alap = new SettingsWindowForm();
        _alap.Init();
    } 
    #endregion 
    #region constructors

    public SettingsWindowForm()
    {
        Init();
    }

    /// <summary>
    /// Resets the geometry, state, primary flag and device name but leaves Name unchanged.
    /// LoadFromXml also calls it as a full reset when the stored state is Minimized or the stored
    /// screen is not found.
    /// </summary>
    public void Init()
    {
        this._Left = 0;
        this._Top = 0;
        this._Width = 640;
        this._Height = 480;
        this._State = FormWindowState.Normal;
        this._isPrimary = true;
        this._deviceName = "";
    }

    public SettingsWindowForm(XmlExtendedElement element)
    {
        this.LoadFromXml(element);
    }
    #endregion
    #region properties
    /// <summary>
    /// Returns a fresh copy of the default geometry and state with an empty device name, so
    /// changing the result never changes the shared _alap instance.
    /// </summary>
    private static SettingsWindowForm Alap
    {
        get
        {
            SettingsWindowForm swf = new SettingsWindowForm();

            swf.Left = _alap.Left;
            swf.Top = _alap.Top;
            swf.Width = _alap.Width;
            swf.Height = _alap.Height;
            swf.State = _alap.State;
            swf.DeviceName = "";

            return swf;
        }
    }
    
    public string Name
    {
        get
        {
            return _name;
        }
        set
        {
            _name = value;
        }
    }

    public int Left
    {
        get
        {
            return _Left;
        }

        set
        {
            _Left = value;
        }
    }

    public int Top
    {
        get
        {
            return _Top;
        }

        set
        {
            _Top = value;
        }
    }

    public int Width
    {
        get
        {
            return _Width;
        }
        set
        {
            _Width = value;
        }
    }

    public int Height
    {
        get
        {
            return _Height;
        }
        set
        {
            _Height = value;
        }
    }

    public FormWindowState State
    {
        get
        {
            return _State;
        }

        set
        {
            _State = value;
        }
    }

    public bool IsPrimary
    {
        get
        {
            return _isPrimary;
        }

        set
        {
            _isPrimary = value;
        }
    }

    public string DeviceName
    {
        get
        {
            return _deviceName;
        }

        set
        {
            _deviceName = value;
        }
    }

    #endregion
    #region methods
    /// <summary>
    /// A missing attribute falls back to the matching default. A non-numeric value makes int.Parse
    /// throw, and an unknown state name makes Enum.Parse throw; fields assigned before the failure
    /// keep their new values.
    /// </summary>
    public void LoadFromXml(XmlExtendedElement element)
    {
        Name = XmlExtendedDocument.CheckAttribute(element, "NAME", "");
        this._Left = int.Parse(XmlExtendedDocument.CheckAttribute(element, "LEFT", _alap.Left.ToString()));
        this._Top = int.Parse(XmlExtendedDocument.CheckAttribute(element, "TOP", _alap.Top.ToString()));
        this._Width = int.Parse(XmlExtendedDocument.CheckAttribute(element, "WIDTH", _alap.Width.ToString()));
        this._Height = int.Parse(XmlExtendedDocument.CheckAttribute(element, "HEIGHT", _alap.Height.ToString()));
        this._State = (FormWindowState)Enum.Parse(typeof(FormWindowState), XmlExtendedDocument.CheckAttribute(element, "STATE", _alap.State.ToString()));
        DeviceName = XmlExtendedDocument.CheckAttribute(element, "DEVICE_NAME", _alap.DeviceName);
        // Elsődleges képernyő beállítások ellenőrzése.
        if( string.IsNullOrEmpty(DeviceName) || DeviceName == System.Windows.Forms.Screen.PrimaryScreen.DeviceName)
        {
            // The limits come from WPF SystemParameters. Example on a 1920×1080 primary screen:
            // Left 1910 exceeds 1900, so all four geometry values revert to 0,0,640,480. A width
            // under 200 or a height under 100 triggers the same reset.
            if( Left  >  System.Windows.SystemParameters.PrimaryScreenWidth - 20 || Left < 0 || 
                Top > System.Windows.SystemParameters.PrimaryScreenHeight - 20 || Top < 0 ||
                Width > System.Windows.SystemParameters.PrimaryScreenWidth || Width < 200 ||
                Height > System.Windows.SystemParameters.PrimaryScreenHeight || Height < 100)
            {
                this._Left = _alap.Left;
                this._Top = _alap.Top;
                this._Width = _alap.Width;
                this._Height = _alap.Height;
                // A Maximized state survives the reset; any other state becomes the default
                // Normal.
                if (this._State != FormWindowState.Maximized) // nem állítjuk minimalizáltra az ablakot, mert a program nem fog elindulni.
                {
                    this._State = _alap.State;
                }
            }
            // A Minimized window is not restored as stored: Init replaces every value with the
            // defaults, including an otherwise valid geometry and the device name.
            if (this._State == FormWindowState.Minimized)
            {
                Init();
            }
        }
        else // nem elsődleges képernyő beállítások ellenőrzése
        {
            // For a non-primary screen only the size is checked, against the working area of the
            // attached screen whose device name matches; the stored position is kept as it is.
            Screen checkScreen = null;
            foreach (Screen screen in Screen.AllScreens)
            {
                if (screen.DeviceName == DeviceName)
                {
                    checkScreen = screen;
                    break;
                }
            }
            if (checkScreen != null)
            {
                if (Width > checkScreen.WorkingArea.Width || Width < 200 ||
                                    Height > checkScreen.WorkingArea.Height || Height < 100)
                {
                    this._Left = _alap.Left;
                    this._Top = _alap.Top;
                    this._Width = _alap.Width;
                    this._Height = _alap.Height;
                    if (this._State != FormWindowState.Maximized) // nem állítjuk minimalizáltra az ablakot, mert a program nem fog elindulni.
                    {
                        this._State = _alap.State;
                    }
                }
                if (this._State == FormWindowState.Minimized)
                {
                    Init();
                }
            }
            else
            {
                // No attached screen has the stored device name, so all values fall back to the
                // defaults and the device name is cleared.
                Init();
            }
        }
    }

    /// <summary>
    /// Each call adds a new WINDOW child under parent, and NAME is written only when it is set. The
    /// state is written twice, as STATE and FORM_STATE; LoadFromXml reads only STATE.
    /// </summary>
    public void SaveToXml(XmlExtendedElement parent)
    {
        XmlExtendedElement newNode = parent.AddNodeWithPath(XML_NODE_NAME) as XmlExtendedElement;
        if (!String.IsNullOrEmpty(Name)) newNode.AddNodeWithPath("@NAME", Name);
        newNode.AddNodeWithPath("@LEFT", this._Left);
        newNode.AddNodeWithPath("@TOP", this._Top);
        newNode.AddNodeWithPath("@WIDTH", this._Width);
        newNode.AddNodeWithPath("@HEIGHT", this._Height);
        newNode.AddNodeWithPath("@STATE", _State);
        newNode.AddNodeWithPath("@FORM_STATE", State);
        newNode.AddNodeWithPath("@DEVICE_NAME", DeviceName);
        
    }
    #endregion
}
}
