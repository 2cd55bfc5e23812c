using System.Collections.ObjectModel;

namespace model.TaskModel
{
    /// <summary>
    /// The job list returned by TaskManageBu.GetTaskDataByPageIndex. The list starts empty, since
    /// an empty reply never assigns it and callers call ToList() on it.
    /// </summary>
    public class TaskDataModelNotify : System.ComponentModel.INotifyPropertyChanged
    {
        private ObservableCollection<TaskDataModel> _TaskDataModel = new ObservableCollection<TaskDataModel>();
        public ObservableCollection<TaskDataModel> TaskDataModel
        {
            get { return _TaskDataModel; }
            set
            {
                _TaskDataModel = value;
                OnPropertyChanged("TaskDataModel");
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
