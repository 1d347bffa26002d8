// Stand-in for the host UI's base class of its bindable models and view models.
using System.ComponentModel;

namespace Ixtelin.Synapse3.Common
{
    public class ObservableObjectModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
