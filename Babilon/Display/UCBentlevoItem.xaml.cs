/*
 * WPF control that shows one DBBentlevo entity; the entity constructor runs the default one first,
 * so the XAML exists before the entity becomes its binding source.
 */
using System.Windows;
using System.Windows.Controls;
using TalsaTix.DatabaseManager.Entities;
using TalsaTix.DatabaseManager;
using TalsaTix.Classes;

namespace Babilon.Display
{
    /// <summary>
    /// Interaction logic for UCBentlevoItem.xaml
    /// </summary>
    public partial class UCBentlevoItem : UserControl
    {
        public UCBentlevoItem()
        {
            InitializeComponent();
        }

        public UCBentlevoItem(DBBentlevo di) : this()
        {
            this.DataContext = di;
        }
    }
}
