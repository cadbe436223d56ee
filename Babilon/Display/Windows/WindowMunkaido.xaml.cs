/*
 * Shows a DBMunkaido record in a window. It creates a UCSav control, initializes it with the
 * record and adds it to the gMain panel.
 */
using System.Windows;
using System.Windows.Controls;
using Babilon.Display.Controls;
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;

namespace Babilon.Display.Windows
{
    /// <summary>
    /// Interaction logic for WindowMunkaido.xaml
    /// </summary>
    public partial class WindowMunkaido : MyWindow
    {
        public WindowMunkaido(DBMunkaido munkaido)
        {
            InitializeComponent();

            
            UCSav uc = new UCSav();
            uc.Init(munkaido);

            // gMain exists only after InitializeComponent, so the control is added last.
            gMain.Children.Add(uc);
        }

    }
}
