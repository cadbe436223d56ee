/*
 * One step indicator inside UCCommandStatus. It binds its own XAML to itself through DataContext =
 * this. It exposes IsActual, Index, Text and Value as change-notifying properties. UCCommandStatus
 * sets Value to 0 for a step not yet reached, 1 for the current step and 2 for a passed step, and
 * sets IsActual only on the current one.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Babilon.Display.Controls
{
    /// <summary>
    /// Interaction logic for UCCommandStatusItem.xaml
    /// </summary>
    public partial class UCCommandStatusItem : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        #region INTERFACE
        public UCCommandStatusItem()
        {
            InitializeComponent();
            DataContext = this;
        }

        bool _isActual;
        int _index;
        string _text;
        int _value;
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Like the setters below, this raises PropertyChanged only when the new value differs,
        /// which avoids needless binding updates on every status change.
        /// </summary>
        public bool IsActual
        {
            get => _isActual;
            set
            {
                if (_isActual != value)
                {
                    _isActual = value;
                    OnPropertyChanged(nameof(IsActual));
                }
            }
        }

        public int Index
        {
            get => _index;
            set
            {
                if (_index != value)
                {
                    _index = value;
                    OnPropertyChanged(nameof(Index));
                }
            }
        }

        public string Text
        {
            get => _text;
            set
            {
                if (_text != value)
                {
                    _text = value;
                    OnPropertyChanged(nameof(Text));
                }
            }
        }

        public int Value
        {
            get => _value;
            set
            {
                if (_value != value)
                {
                    _value = value;
                    OnPropertyChanged(nameof(Value));
                }
            }
        }
        #endregion

        #region PROPERTY CHANGED
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The event is raised only when there is a subscriber, with this control as sender.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }
        #endregion
    }
}
