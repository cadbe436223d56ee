/*
 * This check box asks the shared DataSources singleton whether FunctionId is permitted and
 * collapses itself when it is not. The check runs again when FunctionId is set and whenever the
 * bound user changes. The constructor binds User to the singleton's Felhasznalo. Because of that,
 * a change of user fires GroupId_OnPropertyChanged, which rechecks with the current FunctionId.
 */
using TalsaTix.DatabaseManager.Entities;
using System.Windows;

namespace TalsaTix.WPF.Controls
{
    /// <summary>
    /// Check box shown only when the data source allows the function for the current user (as
    /// MyFunctionContentControl).
    /// </summary>
    public class MyFunctionCheckBox : MyCheckBox, IFunctionControl
    {
        private int _functionId;

        public MyFunctionCheckBox()
        {
            // The binding is made here, so User follows the singleton's Felhasznalo from
            // construction on.
            var bind = new System.Windows.Data.Binding("Felhasznalo");
            bind.Source = Babilon.Display.DataSources.Instance;
            SetBinding(GroupIdProperty, bind);
        }

        /// <summary>
        /// FunctionId is a plain CLR property, not a dependency property, so it cannot be a binding
        /// target. Setting it rechecks visibility at once.
        /// </summary>
        public int FunctionId
        {
            get { return _functionId; }
            set
            {
                _functionId = value;
                setVisibility(FunctionId);
            }
        }

        //Prepare our custom dependency property
        public static readonly DependencyProperty GroupIdProperty =
        DependencyProperty.Register("User", typeof(DBFelhasznalo),
          typeof(MyFunctionCheckBox), new PropertyMetadata(null, GroupId_OnPropertyChanged));

        /// <summary>
        /// User wraps GroupIdProperty, which is registered under the name "User".
        /// </summary>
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
            var myButton = d as MyFunctionCheckBox;

            // The new user value in e is not used. CheckControl decides from the singleton's own
            // state.
            myButton.setVisibility(myButton.FunctionId);
        }

        private void setVisibility(int functionId)
        {
            // Collapsed also frees the layout space. This assignment replaces any Visibility value
            // set before it.
            Visibility = Babilon.Display.DataSources.Instance.CheckControl(functionId) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
