/*
 * Shows one upload's frame range and submits a pre-render task for it. The constructor reads
 * stored settings for the upload's name and fxbegin, splits the frame range into one to three
 * parts, and binds the upload model as DataContext. Close and render both write their outcome into
 * the static requestValue and close the window. Callers read that field after the window has
 * closed. The textBox1 handlers let the user enter only digits.
 */
using RenderClient.Module;
using RenderClient.Views;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenderClient.Control
{
    public partial class PreRender : Window
    {
        public UploadM SelectUploadM { get { return _SelectUploadM; } set { _SelectUploadM = value; } }
        private UploadM _SelectUploadM = new UploadM();
        private TaskManageBu taskBu = new TaskManageBu();
        /// <summary>
        /// Because the field is static, it holds the outcome of the last PreRender window,
        /// whichever instance set it.
        /// </summary>
        public static string requestValue = "";

        public ScenariosAnalysisM Scenariosdata { get { return _Scenariosdata; } set { _Scenariosdata = value; } }
        private ScenariosAnalysisM _Scenariosdata = new ScenariosAnalysisM();

        public PreRender(UploadM uploadM)
        {
            InitializeComponent();
            InitData(uploadM);
        }

        private void InitData(UploadM uploadM)
        {
            ScenariosAnalysisBu bu = new ScenariosAnalysisBu();
            SettingM settings = bu.DbReadSettings(uploadM.name, uploadM.fxbegin);

            // With one part, only prTop shows. Two parts show prTop and prEnd, and three show all
            // three. Any other count leaves DataContext unset and _SelectUploadM as the empty
            // UploadM from its initializer.
            string[] frameParts = bu.FrameRange(settings.frameRange);
            if (frameParts.Length == 1)
            {
                uploadM.prTop = frameParts[0];
                uploadM.prTopVisibility = "Visible";
                uploadM.prVisibility = "Collapsed";
                uploadM.prEndVisibility = "Collapsed";
                _SelectUploadM = uploadM;
                this.DataContext = _SelectUploadM;
            }
            else if (frameParts.Length == 2)
            {
                // For example, the parts "1" and "100" give prTop "1" and prEnd "100", with the
                // middle field collapsed.
                uploadM.prTop = frameParts[0];
                uploadM.prTopVisibility = "Visible";
                uploadM.prVisibility = "Collapsed";
                uploadM.prEndVisibility = "Visible";
                uploadM.prEnd = frameParts[1];
                _SelectUploadM = uploadM;
                this.DataContext = _SelectUploadM;
            }
            else if (frameParts.Length == 3)
            {
                uploadM.prTop = frameParts[0];
                uploadM.prTopVisibility = "Visible";
                uploadM.pr = frameParts[1];
                uploadM.prVisibility = "Visible";
                uploadM.prEnd = frameParts[2];
                uploadM.prEndVisibility = "Visible";
                _SelectUploadM = uploadM;
                this.DataContext = _SelectUploadM;
            }
        }
        private void btn_close_Click(object sender, RoutedEventArgs e)
        {
            requestValue = constValue.Pmanager.Close;
            this.Close();
        }
        private void btnPrDrawing_Click(object sender, RoutedEventArgs e)
        {
            if (SelectUploadM == null)
                return;
            // An empty text box blocks the submission and leaves requestValue unchanged.
            if (string.IsNullOrEmpty(textBox1.Text))
            {
                MessageBox.Show("请输入要预渲染的节点！");
                return;
            }
            try
            {
                // The value returned by PostPrTask is stored, and the no-balance result also gets
                // a warning.
                requestValue = taskBu.PostPrTask(_SelectUploadM);
                if (requestValue.Equals(constValue.Pmanager.NoBalance))
                {
                    requestValue = constValue.Pmanager.NoBalance;
                    MessageBox.Show("账户余额不足！");
                }
            }
            catch (Exception ex)
            {
                // A failed submission clears requestValue, so the caller sees an empty string.
                requestValue = "";
                MessageBox.Show("任务提交失败！" + ex.Message);
            }
            // The window closes after any submission attempt, whether it succeeded, ran out of
            // balance or failed.
            this.Close();
        }

        private void textBox1_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            // A paste goes through only if it is text made entirely of digits; any other data
            // format is cancelled.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String text = (String)e.DataObject.GetData(typeof(String));
                if (isNumeric(text) == false)
                    e.CancelCommand();
            }
            else
                e.CancelCommand();
        }

        private void textBox1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // In WPF a space does not reliably raise PreviewTextInput, so it is blocked here at
            // key level.
            if (e.Key == Key.Space)
                e.Handled = true;
        }

        private void textBox1_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!isNumeric(e.Text))
            {
                e.Handled = true;
                return;
            }
            e.Handled = false;
        }

        public static bool isNumeric(string text)
        {

            // Null or empty text counts as non-numeric. "12a" fails at 'a'. Char.IsDigit also
            // accepts Unicode decimal digits from other scripts.
            if (string.IsNullOrEmpty(text))
                return false;
            foreach (char c in text)
            {
                if (!Char.IsDigit(c))
                    return false;
            }
            return true;
        }
        private void gdHeader_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, which this handler ensures, and lets the
            // header drag the borderless window.
            this.DragMove();
        }
    }
}
