/*
 * A WPF user control for one EszkozTelepites item. The entity is passed in as DataContext and
 * copied by reference into _deviceInformation on the first Loaded event only.
 */
using System.Windows;
using System.Windows.Controls;
using System.Net.NetworkInformation;
using System.Windows.Resources;
using TalsaTix.DatabaseManager.Entities;

namespace Babilon.Display
{
    /// <summary>
    /// Interaction logic for UCEszkozTelepitesInfoItem.xaml
    /// </summary>
    public partial class UCEszkozTelepitesInfoItem : UserControl
    {
        private EszkozTelepites _deviceInformation;

        public UCEszkozTelepitesInfoItem()
        {
            InitializeComponent(); 
            Loaded += new RoutedEventHandler(InfoItem_Loaded);
        }
        public UCEszkozTelepitesInfoItem(EszkozTelepites et)
            : this()
        {
            DataContext = et;
        }
        void InfoItem_Loaded(object sender,RoutedEventArgs e)
        {
            // The handler removes itself, so a later reload does not repeat the assignment.
            Loaded -= new RoutedEventHandler(InfoItem_Loaded);
            // The result is null if DataContext was never set to an EszkozTelepites.
            EszkozTelepites eszkozTelepites = DataContext as EszkozTelepites;
            _deviceInformation = eszkozTelepites;
        }
    }
}
