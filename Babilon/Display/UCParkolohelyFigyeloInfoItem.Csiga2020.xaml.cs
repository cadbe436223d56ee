/*
 * A WPF control that shows one device's information and, on first load, points its command counter
 * at the shared command collection stored for that device's database id.
 */
using TalsaTix.DatabaseManager;
using TalsaTix.DatabaseManager.Entities;
using System.Windows;
using System.Windows.Controls;

namespace Babilon.Display
{
    /// <summary>
    /// Interaction logic for UCParkolohelyFigyeloInfoItem.xaml
    /// </summary>
    public partial class UCParkolohelyFigyeloInfoItem : DeviceInfoItem2
    {
        public UCParkolohelyFigyeloInfoItem()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(UCParkolohelyFigyeloInfoItem_Loaded);
        }
        public UCParkolohelyFigyeloInfoItem(DeviceInformation di) : this()
        {
            this.DataContext = di;
        }
        void UCParkolohelyFigyeloInfoItem_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching first makes this setup run once, since WPF can raise Loaded again whenever
            // the control re-enters the visual tree.
            this.Loaded -= new RoutedEventHandler(UCParkolohelyFigyeloInfoItem_Loaded);
            var di = this.DataContext as DeviceInformation;
            _deviceInformation = di;
            lParancsCount.DataContext = DataSources.Instance.DictParancsList[(di.DBDevice).Id].OC;
        }
    }
}
