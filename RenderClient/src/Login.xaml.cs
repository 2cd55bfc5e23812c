using RenderClient.com;
using RenderClient.Module;
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows;

namespace RenderClient
{
    /// <summary>
    /// 登录
    /// </summary>
    public partial class Login : Window
    {
        /// <summary>
        /// 记录最后一次登录用户, a file beside the program holding the bare user name.
        /// </summary>
        private RecordLastUser lastUser = new RecordLastUser(AppDomain.CurrentDomain.BaseDirectory + "lastuser.txt");

        public Login()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the last user, or the user of the four start arguments, with the options saved in
        /// that user's database. Logs in at once when started with those arguments or when
        /// 自动登陆 was saved.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string userName = lastUser.GetFileContent();
            // 带四个启动参数时，使用参数中的用户
            if (!string.IsNullOrEmpty(constValue.epm.username))
            {
                userName = constValue.epm.username;
            }
            if (string.IsNullOrEmpty(userName))
            {
                return;
            }
            txtUserName.Text = userName;
            SysSetting saved = ReadSetting(userName);
            if (saved != null)
            {
                cbAutoPass.IsChecked = saved.UserSetting.autoPass;
                cbAutoLogin.IsChecked = saved.UserSetting.autoLogin;
                // 记住密码, or 自动登陆, which logs in with the saved password
                if (saved.UserSetting.autoPass || saved.UserSetting.autoLogin)
                {
                    txtPassword.Password = saved.UserSetting.passwd;
                }
            }
            if (!string.IsNullOrEmpty(constValue.epm.username))
            {
                txtPassword.Password = constValue.epm.password;
                UserLogin();
            }
            else if (cbAutoLogin.IsChecked == true)
            {
                UserLogin();
            }
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            UserLogin();
        }

        /// <summary>
        /// Gets a token for the name and password in the boxes. With a token it loads the user's
        /// data, opens the main window and closes the login.
        /// </summary>
        private void UserLogin()
        {
            string userName = txtUserName.Text.Trim();
            string passWord = txtPassword.Password;
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(passWord))
            {
                MessageBox.Show("请输入用户名和密码！");
                return;
            }
            UserMcs.userId = userName;
            UserMcs.pwd = passWord;
            Billing bill = new Billing();
            // CreateToken leaves the token null or empty when the login is refused.
            bill.CreateToken();
            if (string.IsNullOrEmpty(UserMcs.token))
            {
                MessageBox.Show("登录失败，请检查用户名和密码！");
                return;
            }
            if (!LoadUser(userName, passWord, cbAutoPass.IsChecked == true, cbAutoLogin.IsChecked == true))
            {
                MessageBox.Show("创建用户数据库失败！");
                return;
            }
            bill.GetUserInfo();
            SocketServer.Start();
            SocketServer.Queue(constValue.epm.type, constValue.epm.filepath);

            MainWindow main = new MainWindow();
            Application.Current.MainWindow = main;
            main.Show();
            this.Close();
        }

        /// <summary>
        /// The work after a token is got: the user's database (created when missing), the
        /// PluginContent table, the reset of rows left in progress, the saved settings into
        /// constValue.globalSetting with Plug_select / Plug_content, the login options saved back, and
        /// the last user recorded. False when the database cannot be created.
        /// </summary>
        private bool LoadUser(string userName, string passWord, bool autoPass, bool autoLogin)
        {
            // 选择当前用户的数据库 Db\<user>\db.sql3; models read it when they are constructed.
            BaseModel.username = userName;
            loginM lm = new loginM();
            if (!lm.CreateDataBase())
            {
                return false;
            }
            new SysSetting().CreateTable();
            lm.UpdateStart();

            SysSetting saved = ReadSetting(userName);
            if (saved != null)
            {
                constValue.globalSetting = saved;
                // 保存过的缓存和下载路径 take the place of Config.ini's.
                if (!string.IsNullOrEmpty(saved.TempPath))
                {
                    constValue.TempPath = saved.TempPath;
                }
                if (!string.IsNullOrEmpty(saved.DownloadPath))
                {
                    constValue.DownloadPath = saved.DownloadPath;
                }
            }
            // "0" or empty is the local plugin environment, "maya" the one kept in PluginContent.
            constValue.Plug_select = constValue.globalSetting.UserSetting.pluginSelect ?? string.Empty;
            if (constValue.Plug_select == "maya")
            {
                string isUpdate = string.Empty;
                constValue.Plug_content = new SysSetting().GetPluginContent(constValue.Plug_select, ref isUpdate);
            }

            // The password is kept only when 记住密码 or 自动登陆 is ticked.
            constValue.globalSetting.UserSetting.autoPass = autoPass;
            constValue.globalSetting.UserSetting.autoLogin = autoLogin;
            constValue.globalSetting.UserSetting.username = userName;
            constValue.globalSetting.UserSetting.passwd = autoPass || autoLogin ? passWord : string.Empty;
            new SysSetting().Insert(constValue.userKey, new ComMethods().ScriptSerialize<SysSetting>(constValue.globalSetting));

            lastUser.ReWriteFile(userName);
            return true;
        }

        /// <summary>
        /// The settings saved in the user's database (SysSetting row userKey), or null when the
        /// database or the row does not exist. Selects the user's database through
        /// BaseModel.username.
        /// </summary>
        private SysSetting ReadSetting(string userName)
        {
            BaseModel.username = userName;
            if (!File.Exists(AppDomain.CurrentDomain.BaseDirectory + @"Db\" + userName + @"\db.sql3"))
            {
                return null;
            }
            DataTable dt = new SysSetting().Select(constValue.userKey);
            if (dt.Rows.Count == 0)
            {
                return null;
            }
            return new ComMethods().ScriptDeserialize<SysSetting>(Convert.ToString(dt.Rows[0]["Value"]));
        }

        private void btnRegister_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(constValue.LoginLink);
        }

        private void btnForgotPassword_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(constValue.ForgotPassword);
        }
    }
}
