/*
 * A dialog bound to a MessageM that records in resultValue whether OK or Cancel was pressed, for
 * the caller to read after it closes. When autoClose is set, a thread-pool timer ticks every
 * second, lowers timerCount and closes the window on the UI thread once the count reaches zero.
 * The Closed handler disposes that timer.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using RenderClient.Module;

namespace RenderClient.Views
{
    /// <summary>
    /// SkipSceneAnalysis.xaml 的交互逻辑
    /// </summary>
    public partial class SkipSceneAnalysis
    {
        private bool _resultValue;
        private Timer timer;
        public SkipSceneAnalysis(MessageM mm)
        {
            InitializeComponent();
            messagLbl = mm;
            this.DataContext = messagLbl;
            if (mm.autoClose)
            {
                // The due time is 0, so the first tick runs at once. With timerCount 5, the ticks
                // at 0 to 4 seconds give 4, 3, 2, 1, 0, and the window closes after about four
                // seconds.
                this.timer = new Timer(this.Execute, null, 0, 1000);
                this.Closed += (s, e) => this.timer.Dispose();
            }
        }

        public bool resultValue { get => _resultValue; set => _resultValue = value; }
        public MessageM messagLbl { get => _messagLbl; set => _messagLbl = value; }

        private void Execute(object obj)
        {
            int count = --messagLbl.timerCount;
            // The timer callback runs off the UI thread, so Close has to go through the
            // Dispatcher.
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
            // The result is set before Close, so it is ready when the caller resumes.
            this._resultValue = false;
            this.Close();
            if (messagLbl.autoClose)
            { this.timer.Dispose(); }
        }

        private MessageM _messagLbl = new MessageM();

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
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
