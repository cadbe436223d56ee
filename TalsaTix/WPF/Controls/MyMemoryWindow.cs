/*
 * Window that remembers its position, size, window state and monitor in a SettingsWindow object.
 * LoadSettings applies the stored bounds. It then looks for the monitor with the stored device
 * name, falling back to the monitor under the window, caps the maximum size to that monitor's
 * working area and restores the state. When the window closes, the Closed handler writes the
 * current values and monitor name back into the same object. Because that handler reads _settings,
 * a settings object has to be loaded, through LoadSettings or the settings constructor, before the
 * window closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using TalsaTix.Classes;

namespace TalsaTix.WPF.Controls
{
    public class MyMemoryWindow : MyWindow
    {
        /// <summary>
        /// Holds the object given to LoadSettings; the Closed handler writes into it.
        /// </summary>
        SettingsWindow _settings;

        public MyMemoryWindow()
            : base()
        {
            this.Closed += new EventHandler(MyMemoryWindow_Closed);
        }

        public MyMemoryWindow(SettingsWindow settings)
            : this()
        {
            this.LoadSettings(settings);
        }

        /// <summary>
        /// Saves the window's current bounds, state and monitor into _settings when the window
        /// closes.
        /// </summary>
        void MyMemoryWindow_Closed(object sender, EventArgs e)
        {
            // Unsubscribes at once, so this handler runs a single time for each subscription.
            this.Closed -= MyMemoryWindow_Closed;
            // Bounds are cast to int, which drops any fraction: a Left of 100.7 is stored as 100.
            this._settings.Left = (int)this.Left;
            this._settings.Top = (int)this.Top;
            this._settings.Width = (int)this.Width;
            this._settings.Height = (int)this.Height;
            this._settings.State = this.WindowState;

            // WinForms Screen.FromRectangle returns the monitor that holds the largest part of the
            // given rectangle.
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromRectangle(new System.Drawing.Rectangle((int)this.Left, (int)this.Top, (int)this.Width, (int)this.Height));
            if (screen != null)
            {
                // Keeps only the text before the first NUL character, if there is one; a name with
                // no NUL is stored as it is.
                int index = screen.DeviceName.IndexOf('\0');
                if(index > -1)
                    this._settings.DeviceName = screen.DeviceName.Remove(index);
                else
                    this._settings.DeviceName = screen.DeviceName;
            }
            else
                this._settings.DeviceName = "";
        }

        /// <summary>
        /// Virtual so derived windows can extend loading. An override still needs _settings to be
        /// set for the Closed handler.
        /// </summary>
        public virtual void LoadSettings(SettingsWindow settings)
        {
            this._settings = settings;

            this.Left = settings.Left;
            this.Top = settings.Top;
            this.Width = settings.Width;
            this.Height = settings.Height;

            Screen screen = null;
            // Compares the stored name exactly with every monitor's name; the loop does not stop
            // at a match, so if several match, the last one wins.
            foreach (Screen scr in Screen.AllScreens)
            {
                if (scr.DeviceName == settings.DeviceName)
                {
                    screen = scr;
                }
            }

            // When no name matches (for example an empty stored name), falls back to the monitor
            // under the restored window rectangle.
            if(screen == null)
                screen = System.Windows.Forms.Screen.FromRectangle(new System.Drawing.Rectangle((int)this.Left, (int)this.Top, (int)this.Width, (int)this.Height));

            if (screen != null)
            {
                // The working area leaves out taskbars and docked bars, so the window cannot grow
                // larger than that monitor's usable space.
                this.MaxHeight = screen.WorkingArea.Height;
                this.MaxWidth = screen.WorkingArea.Width;
            }

            // The state is applied last, after the bounds and size limits are in place.
            this.WindowState = settings.State;
            
        }
    }
}
