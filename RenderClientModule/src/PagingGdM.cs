/*
 * Bindable page of results: a Total count and a collection of DedLineRM items. Unlike the other
 * models here, both setters raise PropertyChanged only when the value differs. The raiser is
 * public, so outside code can announce a change too.
 */
using System.Collections.ObjectModel;
using model.APi;
namespace RenderClient.Module
{
    public class PagingGdM : System.ComponentModel.INotifyPropertyChanged
    {
        private int _total;
        public int Total
        {
            get { return _total; }
            set
            {
                if (_total != value)
                {
                    _total = value;
                    this.RaisePropertyChanged("Total");
                }
            }
        }

        private ObservableCollection<DedLineRM> _DedLineRM = new ObservableCollection<DedLineRM>();
        public ObservableCollection<DedLineRM> DedLineRM
        {
            get { return _DedLineRM; }
            set
            {
                // This is a reference comparison. Assigning the same collection instance raises
                // nothing, while a new collection with equal contents does raise.
                if (_DedLineRM != value)
                {
                    _DedLineRM = value;
                    this.RaisePropertyChanged("DedLineRM");
                }
            }
        }

        public void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}
