/*
 * Fetches the error messages for one task's job from the server while the window is being built,
 * and lists them as numbered rows with alternating shading. The request goes through
 * HttpRequest.GetQueryList with the current user's token and id. An empty reply leaves the list
 * blank. The window closes from its cancel button and can be dragged by its top area.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RenderClient.Views
{
    /// <summary>
    /// ErrorLogInfo.xaml 的交互逻辑
    /// </summary>
    public partial class ErrorLogInfo
    {
        public ErrorLogInfo(model.TaskModel.TaskDataModel taskmodel)
        {
            InitializeComponent();
            var httpclient = new HttpRequest();
            var url = constValue.DedLine + "qtask/errorInfo/";
            // The job id is added as a path segment after the errorInfo URL, not as a query
            // string.
            var param = "jobid/" + taskmodel.r_jobid;
            var content = httpclient.GetQueryList(url, RestSharp.Method.GET, param, RenderClient.Module.UserMcs.token, RenderClient.Module.UserMcs.userId);
            // On a null or empty reply, parsing is skipped and the window opens with no rows.
            if (string.IsNullOrEmpty(content))
            {
                return;
            }
            // The reply must be a JSON array of strings, with one message per row.
            var data = JsonConvert.DeserializeObject<List<string>>(content);
            int number = 1;
            foreach (string error in data)
            {
                DockPanel dockPanel = new DockPanel();
                dockPanel.Height = 30;
                // Odd rows are white and even rows grey, so row 1 is white, row 2 grey, row 3
                // white.
                if (number % 2 != 0)
                {
                    dockPanel.Background = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                }
                else
                {
                    dockPanel.Background = new SolidColorBrush(Color.FromRgb(221, 221, 221));
                }
                TextBlock textBlock = new TextBlock();
                textBlock.Margin = new Thickness(10, 0, 0, 0);
                textBlock.TextWrapping = TextWrapping.Wrap;
                textBlock.TextTrimming = TextTrimming.WordEllipsis;
                textBlock.VerticalAlignment = VerticalAlignment.Center;
                textBlock.Foreground = new SolidColorBrush(Color.FromRgb(85, 85, 85));
                textBlock.Text = string.Format("错误{0} : {1}", number, error);
                // Each row is fixed at 30 high and trims with an ellipsis, so the tooltip holds
                // the full message.
                textBlock.ToolTip = string.Format("错误{0} : {1}", number, error);
                dockPanel.Children.Add(textBlock);

                // splErrInfo is the panel declared in the XAML that stacks the rows.
                splErrInfo.Children.Add(dockPanel);
                number++;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void wpWarningtop_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
