/*
 * Sets up a window whose constructor builds the XAML-defined content and then calls the private
 * _init method.
 */
using TalsaTix.DatabaseManager;
using System.Windows;
using System.Windows.Controls;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.WPF.Controls;
using TalsaTix.WPF.Windows;

namespace Babilon.Display.Windows
{
    /// <summary>
    /// Interaction logic for WindowTeszt.xaml
    /// </summary>
    public partial class WindowTeszt
    {
        public WindowTeszt()
        {
            InitializeComponent();

            // _init runs after InitializeComponent, so named elements already exist when it is
            // called.
            _init();
        }

        private void _init()
        {
        }
    }
}
