using System.ComponentModel;

namespace TalsaTix.Classes
{
    /// <summary>
    /// Base of the entities and packets: change notification for the bound views.
    /// </summary>
    public class EntityBase : INotifyPropertyChanged
    {
        #region #### INotifyPropertyChanged ###################################
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        #endregion #########################################################################
    }
}
