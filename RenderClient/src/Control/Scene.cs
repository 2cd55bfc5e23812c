/*
 * Holds an image path and a selection flag for a list item, raising PropertyChanged for IsSelected
 * so bound views can follow selection changes.
 */
using System.ComponentModel;

namespace RenderClient.Control
{
    public class Scene : INotifyPropertyChanged
    {
        //描述项目是否被选中
        private bool m_isselected;
        public string ImagePath { get; set; }
        //为了解决列表项被选中后，若全部文件视图，其他项要清空选中状态
        //实现接口INotifyPropertyChanged，进行编程
        public bool IsSelected
        {
            get { return m_isselected; }
            // The event is raised on every assignment, even when the value is unchanged.
            set
            {
                m_isselected = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsSelected"));
                }
            }
        }
        public Scene(string imagepath)
        {
            ImagePath = imagepath;
            // No handler can be attached yet, so this assignment notifies nobody.
            IsSelected = false;
        }

        //原样需要实现这个接口
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
