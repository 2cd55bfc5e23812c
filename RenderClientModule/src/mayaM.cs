/*
 * Bindable entry for one plugins-table row of type 0, with name, ischeck, path and type strings.
 * Each starts empty and raises PropertyChanged under its own name when set. PluginsM.SelectList
 * creates these entries and adds them to its maya list.
 */
namespace RenderClient.Module
{
    public class mayaM : System.ComponentModel.INotifyPropertyChanged
    {
        private string _name = "";
        public string name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("name");
            }
        }




        /// <summary>
        /// Text flag from the table; SelectIsCheck treats 'True' as checked.
        /// </summary>
        private string _ischeck = "";
        public string ischeck
        {
            get { return _ischeck; }
            set
            {
                _ischeck = value;
                OnPropertyChanged("ischeck");
            }
        }


        

        private string _path = "";
        public string path
        {
            get { return _path; }
            set
            {
                _path = value;
                OnPropertyChanged("path");
            }
        }



        /// <summary>
        /// SelectList does not set this, so the entries it builds keep the empty default.
        /// </summary>
        private string _type = "";
        public string type
        {
            get { return _type; }
            set
            {
                _type = value;
                OnPropertyChanged("type");
            }
        }


       



        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }

        }

    }
}
