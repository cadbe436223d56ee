/*
 * Shows or collapses a stack panel depending on whether the shared DataSources instance permits a
 * function id. FunctionId (default 0) and User are dependency properties, and the constructor
 * binds User to the source's Felhasznalo path. Changes to either one call setVisibility, which
 * turns CheckControl's answer into Visibility.
 */
using TalsaTix.DatabaseManager.Entities;
using System.Windows;

namespace TalsaTix.WPF.Controls
{
    public class MyFunctionStackPanel : MyStackPanel, IFunctionControl
    {
        public MyFunctionStackPanel()
        {
            // Binding User to the shared instance means a user change there re-evaluates every
            // stack panel of this type without markup.
            var bind = new System.Windows.Data.Binding("Felhasznalo");
            bind.Source = Babilon.Display.DataSources.Instance;
            SetBinding(GroupIdProperty, bind);
        }

        //Prepare our custom dependency property
        public static readonly DependencyProperty FunctionIdProperty =
        DependencyProperty.Register("FunctionId", typeof(int),
          typeof(MyFunctionStackPanel), new PropertyMetadata(0, FunctionId_OnPropertyChanged));

        public int FunctionId
        {
            get
            {
                return (int)GetValue(FunctionIdProperty);
            }

            set
            {
                SetValue(FunctionIdProperty, value);
            }
        }

        // Called when our property is changed
        private static void FunctionId_OnPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // This runs only when the effective value actually changes, so assigning 0, the
            // default, to a new panel runs no check.
            var myButton = d as MyFunctionStackPanel;

            myButton.setVisibility(myButton.FunctionId);
        }

        //Prepare our custom dependency property
        public static readonly DependencyProperty GroupIdProperty =
        DependencyProperty.Register("User", typeof(DBFelhasznalo),
          typeof(MyFunctionStackPanel), new PropertyMetadata(null, GroupId_OnPropertyChanged));

        public DBFelhasznalo User
        {
            get
            {
                return (DBFelhasznalo)GetValue(GroupIdProperty);
            }

            set
            {
                SetValue(GroupIdProperty, value);
            }
        }

        private static void GroupId_OnPropertyChanged(DependencyObject d,
    DependencyPropertyChangedEventArgs e)
        {
            // The changed User is ignored; the callback only re-asks CheckControl with the present
            // FunctionId.
            var myButton = d as MyFunctionStackPanel;

            myButton.setVisibility(myButton.FunctionId);
        }

        private void setVisibility(int functionId)
        {
            // A false result gives Collapsed, which hides the panel with all its children and
            // frees the space they took up.
            Visibility = Babilon.Display.DataSources.Instance.CheckControl(functionId) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
