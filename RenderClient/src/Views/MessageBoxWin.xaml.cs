/*
 * Shows a MessageM as the window's data context. When its autoClose flag is set, a thread-pool
 * timer counts timerCount down once per second and closes the window on the UI thread when the
 * count reaches zero.
 */
using RenderClient.Module;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenderClient.Views
{
    /// <summary>
    /// MessageBoxWin.xaml 的交互逻辑
    /// </summary>
    public partial class MessageBoxWin : System.Windows.Window
    {
        public MessageBoxWin(MessageM mm)
        {
            this.InitializeComponent();
            this.messagLbl = mm;
            this.DataContext = this.messagLbl;
            if (mm.autoClose)
            {
                // A due time of 0 fires the first tick at once, so a timerCount of 3 reaches zero
                // and closes the window about two seconds after opening.
                this.timer = new System.Threading.Timer(new System.Threading.TimerCallback(this.Execute), null, 0, 1000);
            }
        }

        public string resultValue
        {
            get { return _resultValue; }
            set { _resultValue = value; }
        }

        public RenderClient.Module.MessageM messagLbl
        {
            get { return _messagLbl; }
            set { _messagLbl = value; }
        }
        private void Execute(object obj)
        {
            this.messagLbl.timerCount--;
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
            () =>
            {
                // Close must run on the dispatcher thread, so the check is marshalled there; only
                // the tick that leaves the count at exactly zero closes the window and disposes
                // the timer.
                if (this.messagLbl.timerCount == 0)
                {
                    this.Close();
                    this.timer.Dispose();
                }
            }
            ));
        }

        private string _resultValue = "";

        private RenderClient.Module.MessageM _messagLbl = new RenderClient.Module.MessageM();
        private System.Threading.Timer timer;
    }
}
