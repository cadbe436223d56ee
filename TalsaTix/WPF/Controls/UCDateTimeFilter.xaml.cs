using System.Windows.Controls;

namespace TalsaTix.WPF.Controls
{
    /// <summary>
    /// Date and time range filter of a grid column; its DataContext is the column's
    /// FilterDateTime (IsEnabled, MettolDatum/MettolIdo, MeddigDatum/MeddigIdo).
    /// </summary>
    public partial class UCDateTimeFilter : UserControl
    {
        public UCDateTimeFilter()
        {
            InitializeComponent();
        }
    }
}
