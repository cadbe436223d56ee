/*
 * A WPF user control that shows one CsatornaTelepites item. The constructor sets the entity as
 * DataContext, and the first Loaded event reads it back into _deviceInformation.
 */
using System.Windows;
using System.Windows.Controls;
using System.Net.NetworkInformation;
using System.Windows.Resources;
using TalsaTix.DatabaseManager.Entities;

namespace Babilon.Display
{
    /// <summary>
    /// Interaction logic for UCCsatornaTelepitesInfoItem.xaml
    /// </summary>
    public partial class UCCsatornaTelepitesInfoItem : UserControl
    {
        private CsatornaTelepites _deviceInformation;

        public UCCsatornaTelepitesInfoItem()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(InfoItem_Loaded);
        }
        public UCCsatornaTelepitesInfoItem(CsatornaTelepites et) : this()
        {
            DataContext = et;
        }
        void InfoItem_Loaded(object sender ,RoutedEventArgs e)
        {
            // A new delegate for the same method and target compares equal, so this unhooks the
            // handler and reloads do not run it again.
            Loaded -= new RoutedEventHandler(InfoItem_Loaded);
            // The cast yields null when DataContext is not a CsatornaTelepites, for example when
            // the parameterless constructor was used.
            CsatornaTelepites csatornaTelepites = DataContext as CsatornaTelepites;
            _deviceInformation = csatornaTelepites;
        }

    }
}
