/*
 * Shows or collapses a button according to whether the shared DataSources instance allows its
 * function id. FunctionId (default 0) and User are dependency properties, and the constructor
 * binds User to the source's Felhasznalo path. Whenever either value changes, setVisibility asks
 * CheckControl and writes the result to Visibility.
 */
using TalsaTix.DatabaseManager.Entities;
using System.Windows;

namespace TalsaTix.WPF.Controls
{
    public class MyFunctionButton : MyButton, IFunctionControl
    {
        public MyFunctionButton()
        {
            // Because User is bound to the shared instance, swapping the user there re-evaluates
            // every such button automatically.
            var bind = new System.Windows.Data.Binding("Felhasznalo");
            bind.Source = Babilon.Display.DataSources.Instance;
            SetBinding(GroupIdProperty, bind);
        }

        //Prepare our custom dependency property
        public static readonly DependencyProperty FunctionIdProperty =
        DependencyProperty.Register("FunctionId", typeof(int),
          typeof(MyFunctionButton), new PropertyMetadata(0, FunctionId_OnPropertyChanged));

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
            // WPF runs this only on a real change of the effective value, so setting 0 on a new
            // control triggers no check.
            var myButton = d as MyFunctionButton;

            myButton.setVisibility(myButton.FunctionId);
        }

        //Prepare our custom dependency property
        public static readonly DependencyProperty GroupIdProperty =
        DependencyProperty.Register("User", typeof(DBFelhasznalo),
          typeof(MyFunctionButton), new PropertyMetadata(null, GroupId_OnPropertyChanged));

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
            // The incoming User is ignored; only FunctionId is passed on, so the user change acts
            // purely as a refresh signal.
            var myButton = d as MyFunctionButton;

            myButton.setVisibility(myButton.FunctionId);
        }

        private void setVisibility(int functionId)
        {
            // Collapsed rather than Hidden removes the button from layout; CheckControl(7)
            // returning true, for example, makes it Visible.
            Visibility = Babilon.Display.DataSources.Instance.CheckControl(functionId) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
