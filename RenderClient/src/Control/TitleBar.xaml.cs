/*
 * A WPF title bar whose buttons minimize the application's first window, open a popup, open web
 * addresses, show a settings dialog, and exit the application. Exiting goes through ShutDownForm,
 * which shows a modal WarningWin centred on the host window and returns the user's choice. On
 * confirmation, the shared client socket and SocketServer are stopped, then the process ends.
 */
using RenderClient.Module;
using RenderClient.Views;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RenderClient.Control
{
    /// <summary>
    /// TitleBar.xaml 的交互逻辑
    /// </summary>
    public partial class TitleBar : UserControl
    {
        private WindowState ws;
        private System.Windows.Forms.NotifyIcon notifyIcon;
        public TitleBar()
        {
            InitializeComponent();
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Closebtn_Click(object sender, RoutedEventArgs e)
        {
            if (ShutDownForm("确定退出系统吗?"))
            {
                if (constValue.clientSocket != null)
                {
                    // Shutdown on both directions comes before Close, so pending sends and
                    // receives are ended before the socket is released.
                    constValue.clientSocket.Shutdown(System.Net.Sockets.SocketShutdown.Both);
                    constValue.clientSocket.Close();
                }
                SocketServer.Stop();
                // Every process whose name is RenderClient is killed, not only other instances.
                Process[] runProcess = Process.GetProcessesByName("RenderClient");
                if (runProcess.Length > 0)
                {
                    foreach (Process p in runProcess)
                    {
                        p.Kill();
                    }
                }
                Environment.Exit(0);
            }
        }

        private void icon()
        {
            notifyIcon = new System.Windows.Forms.NotifyIcon();
            notifyIcon.BalloonTipText = "Hello, 文件监视器";
            notifyIcon.Text = "文件监视器";
            notifyIcon.Visible = true;
            notifyIcon.MouseDoubleClick += OnNotifyIconDoubleClick;
            notifyIcon.ShowBalloonTip(1000);
        }

        private void OnNotifyIconDoubleClick(object sender, EventArgs e)
        {

        }

        internal void Window_StateChanged(object sender, EventArgs e)
        {
            ws = WindowState.Normal;
        }

        private void Minbtn_Click(object sender, RoutedEventArgs e)
        {
            // Windows[0] is the first window the application opened, which need not be the window
            // that hosts this control.
            Application.Current.Windows[0].WindowState = WindowState.Minimized;
        }

        private void Settingbtn_Click(object sender, RoutedEventArgs e)
        {
            pop1.IsOpen = true;
        }
        /// <summary>
        /// Shows a confirmation dialog and returns its resultValue once the dialog closes.
        /// </summary>
        private bool ShutDownForm(string message)
        {

            Window window = Window.GetWindow(this);
            Point mainPoint = spl.TransformToAncestor(window).Transform(new Point());
            MessageM messageM = new MessageM
            {
                messagLbl = message,
                timerCount = constValue.timerClose,
                autoClose = false
            };
            WarningWin warningWin = new WarningWin(messageM);
            // This centres the dialog on the host window. For example, with the window at Left 100
            // and Width 800 and the dialog 300 wide, the dialog's Left is 100 + 250 = 350.
            warningWin.Left = window.Left + (window.Width - warningWin.Width) / 2;
            warningWin.Top = window.Top + (window.Height - warningWin.Height) / 2;
            // ShowDialog blocks until the dialog closes, so resultValue is read only after the
            // user has answered.
            warningWin.ShowDialog();
            return warningWin.resultValue;
        }

        private void btnMessage_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(constValue.LoginLinkWeb + "/myMsg.html");
        }

        private void btnHelper_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(constValue.Help);
        }

        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);
            Point mainPoint = spl.TransformToAncestor(window).Transform(new Point());


            SysUserSet sysUserSet = new SysUserSet
            {
                Left = window.Left + mainPoint.X + 27,
                Top = window.Top + mainPoint.Y + 70
            };
            sysUserSet.ShowDialog();
        }

       

        private void btnhelp_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
