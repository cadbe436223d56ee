/*
 * Shows or collapses a content control based on whether the shared DataSources instance allows a
 * function id. Unlike the other variants, FunctionId is a plain property backed by a field, while
 * User remains a dependency property bound in the constructor. Both the setter and the User
 * callback call setVisibility.
 */
using TalsaTix.DatabaseManager.Entities;
using System.Windows;

namespace TalsaTix.WPF.Controls
{
    public class MyFunctionContentControl : MyContentControl, IFunctionControl
    {
        private int _functionId;

        public MyFunctionContentControl()
        {
            var bind = new System.Windows.Data.Binding("Felhasznalo");
            bind.Source = Babilon.Display.DataSources.Instance;
            SetBinding(GroupIdProperty, bind);
        }

        /// <summary>
        /// Being a plain CLR property, it cannot be the target of a WPF binding, only of direct
        /// assignment.
        /// </summary>
        public int FunctionId
        {
            get { return _functionId; }
            set
            {
                _functionId = value;
                // Unlike a dependency-property callback, this runs on every assignment, even when
                // the value is unchanged.
                setVisibility(FunctionId);
            }
        }

        //Prepare our custom dependency property
        public static readonly DependencyProperty GroupIdProperty =
        DependencyProperty.Register("User", typeof(DBFelhasznalo),
          typeof(MyFunctionContentControl), new PropertyMetadata(null, GroupId_OnPropertyChanged));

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
            // The User value is unused; the change only triggers a fresh check with the stored
            // _functionId.
            var myButton = d as MyFunctionContentControl;

            myButton.setVisibility(myButton.FunctionId);
        }

        private void setVisibility(int functionId)
        {
            // CheckControl's answer maps directly: true gives Visible, and false gives Collapsed
            // with no layout space.
            Visibility = Babilon.Display.DataSources.Instance.CheckControl(functionId) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
