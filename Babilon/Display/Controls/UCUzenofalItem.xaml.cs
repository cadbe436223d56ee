/*
 * A row control for an UZENOFAL entry, with its layout defined in XAML. The code-behind only
 * initializes the component and holds the delete button's click handler.
 */
using TalsaTix.DatabaseManager;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;

namespace Babilon.Display.Controls
{
    /// <summary>
    /// UZENOFAL elem mutatáshoz
    /// </summary>
    public partial class UCUzenofalItem : UserControl
    {
        #region INTEFACE
        public UCUzenofalItem()
        {
            InitializeComponent();
        }
        #endregion

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
