/*
 * A message dialog bound to a MessageM that reports through resultValue whether the user chose OK
 * (true) or Cancel (false). If the window closes by countdown, the value stays false. With
 * autoClose, a timer fires each second from creation, decrements timerCount and closes the window
 * through the Dispatcher at zero. Disposal of the timer is tied to the Closed event.
 */
using RenderClient.Module;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace RenderClient.Views
{
    /// <summary>
    /// WarningWin.xaml 的交互逻辑
    /// </summary>
    public partial class WarningWin
    {
        private bool _resultValue;
        private Timer timer;
        public WarningWin(MessageM mm)
        {
            InitializeComponent();
            messagLbl = mm;
            this.DataContext = messagLbl;
            if (mm.autoClose)
            {
                // The first tick fires immediately, so a timerCount of 3 yields 2, 1, 0 and the
                // window closes after about two seconds.
                this.timer = new Timer(this.Execute, null, 0, 1000);
                this.Closed += (s, e) => this.timer.Dispose();
            }
        }

        public bool resultValue { get => _resultValue; set => _resultValue = value; }
        public MessageM messagLbl { get => _messagLbl; set => _messagLbl = value; }

        private void Execute(object obj)
        {
            int count = --messagLbl.timerCount;
            // Execute runs on a thread-pool thread, and window calls must be marshalled to the UI
            // thread.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                if (count == 0)
                {
                    this.Close();
                    if (messagLbl.autoClose)
                    { this.timer.Dispose(); }
                }
            }));
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this._resultValue = false;
            this.Close();
            if (messagLbl.autoClose)
            { this.timer.Dispose(); }
        }

        private MessageM _messagLbl = new MessageM();

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The result is assigned before closing so a caller waiting on the dialog sees true.
            this._resultValue = true;
            this.Close();
            if (messagLbl.autoClose)
            { this.timer.Dispose(); }
        }

        private void wpWarningtop_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
