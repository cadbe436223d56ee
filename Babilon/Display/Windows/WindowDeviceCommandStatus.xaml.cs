/*
 * Shows the progress of one command's execution in a window that hosts the uccs element.
 * StartCommandStatus passes the command text and the isValasz flag on to uccs.Start. The
 * background, OK and cancel handlers all just close the window. Closing returns focus to the
 * owner. Closed stops uccs, detaches the three handlers from it and removes itself from the
 * window, so uccs is stopped whichever of these ways the window ends.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TalsaTix;
using TalsaTix.Classes;
using TalsaTix.WPF.Windows;
using Microsoft.Win32;
using System.ComponentModel;
using FirebirdSql.Data.FirebirdClient;
using Babilon.Display.Controls;
using TalsaTix.Interfaces;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;

namespace Babilon.Display.Windows
{
    /// <summary>
    /// Egy parancs végrehajtásának állapotát megjelenítő ablak
    /// </summary>
    public partial class WindowDeviceCommandStatus : TalsaTix.WPF.Controls.MyToolScaleWindow, INotifyPropertyChanged
    {        
        public WindowDeviceCommandStatus()
        {
            DesiredWidth = 460;
            DesiredHeight = 320;
            InitSize();

            InitializeComponent();
            // Closing only moves focus, while the cleanup of uccs waits for Closed, which comes
            // after the close can no longer be cancelled.
            Closing += WindowDeviceCommand_Closing;
            Closed += WindowDeviceCommand_Closed;
            DataContext = this;
        }

        //Change notify---------------------------------------------------
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Jelzi egy tulajdonság értékének változását.
        /// </summary>
        /// <param name="name">A megváltozott tulajdonság neve</param>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        private void WindowDeviceCommand_Loaded(object sender, RoutedEventArgs e)
        {
        }

        void WindowDeviceCommand_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Closing -= WindowDeviceCommand_Closing;
            if (Owner != null) Owner.Focus();
        }

        void WindowDeviceCommand_Closed(object sender, EventArgs e)
        {
            uccs.Stop();
            uccs.BackgroundEvent -= bBackground_Event;
            uccs.OkEvent -= bOk_Event;
            uccs.CancelEvent -= bCancel_Event;
            Closed -= WindowDeviceCommand_Closed;
        }

        private void bBackground_Event(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void bOk_Event(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void bCancel_Event(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Called on an already constructed window; isValasz defaults to false when only the
        /// command text is given.
        /// </summary>
        public void StartCommandStatus(string parancs, bool isValasz = false)        
        {
            uccs.Start(parancs, isValasz);
        }
    }
}
