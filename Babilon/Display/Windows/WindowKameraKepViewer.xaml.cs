using System;
using System.Windows;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;

namespace Babilon.Display.Windows
{
    /// <summary>
    /// Shows the camera images of a transaction event; the viewer pages to earlier and later
    /// images of the same device.
    /// </summary>
    public partial class WindowKameraKepViewer : MyWindow
    {
        private readonly DBTranzakcioEsemeny _tranzakcioEsemeny;

        public WindowKameraKepViewer(DBTranzakcioEsemeny tranzakcioEsemeny)
        {
            InitializeComponent();
            _tranzakcioEsemeny = tranzakcioEsemeny;
            Loaded += WindowKameraKepViewer_Loaded;
        }

        private void WindowKameraKepViewer_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= WindowKameraKepViewer_Loaded;
            try
            {
                ucKameraKepViewer.Owner = this;
                ucKameraKepViewer.SetTranzakcioEsemeny(_tranzakcioEsemeny);
            }
            catch (Exception ex)
            {
                Program.LogExceptionAndMessageBox(ex, "WindowKameraKepViewer_Loaded", "Hiba a kamera képek betöltésekor!");
            }
        }
    }
}
