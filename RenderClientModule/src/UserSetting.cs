/*
 * Holds the user's login preferences (auto login, remember password, user name, password and a
 * selected plugin string) as bindable properties. Each setter stores the value and then raises
 * PropertyChanged with the property's own name.
 */
using System.ComponentModel;

namespace RenderClient.Module
{
    /// <summary>
    /// 用户设置
    /// </summary>
    public class UserSetting:INotifyPropertyChanged
    {
        #region 数据属性变更通知
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Notifies only when handlers are attached; otherwise setting a property just stores the
        /// value.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));

            }
        }
        #endregion

        #region 字段和属性
        bool _autoLogin;
        bool _autoPass;
        string _username;
        string _passwd;
        string _pluginSelect;
        /// <summary>
        /// 自动登陆
        /// </summary>
        public bool autoLogin
        {
            get { return _autoLogin; }
            set
            {
                _autoLogin = value;
                OnPropertyChanged("autoLogin");
            }
        }
        /// <summary>
        /// 记住密码
        /// </summary>
        public bool autoPass
        {
            get { return _autoPass; }
            set
            {
                _autoPass = value;
                OnPropertyChanged("autoPass");
            }
        }
        /// <summary>
        /// 用户名
        /// </summary>
        public string username
        {
            get { return _username; }
            set
            {
                _username = value;
                OnPropertyChanged("username");
            }
        }
        /// <summary>
        /// 密码
        /// </summary>
        public string passwd
        {
            get { return _passwd; }
            // The password is kept as given in a string field and is reported through change
            // notification like any other property.
            set 
            {
                _passwd = value;
                OnPropertyChanged("passwd");
            }
        }

        public string pluginSelect
        {
            get { return _pluginSelect; }
            // Like the other setters, this raises the notification on every assignment without
            // comparing against the old value.
            set
            {
                _pluginSelect = value;
                OnPropertyChanged("pluginSelect");
            }
        }


        #endregion 

    }

}
