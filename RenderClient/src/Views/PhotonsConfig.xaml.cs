/*
 * A WPF window that shows an output size and a photon size derived from it by an integer divisor.
 * The caller sets the four string properties and then calls Assignmenttextbox, which fills and
 * locks the text boxes and highlights the divisor button matching the current ratio. Clicking a
 * divisor button recomputes the photon size, and saving copies it back into the properties for the
 * caller to read after the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenderClient.Views
{
    public partial class PhotonsConfig : Window
    {
        public PhotonsConfig()
        {
            InitializeComponent();
        }

        public string outheight { get; set; }
        public string outwidth { get; set; }
        public string photonsheight { get; set; }
        public string photonswidth { get; set; }

        public void Assignmenttextbox()
        {
            // Integer division, so 1920x1080 over 960x540 gives 2 for both, and the button tagged
            // 2 is highlighted; a zero photon value throws.
            var heightRatio = Convert.ToInt32(outheight) / Convert.ToInt32(photonsheight);
            var widthRatio = Convert.ToInt32(outwidth) / Convert.ToInt32(photonswidth);
            // When the two ratios differ, the button styles are left as they are.
            if (heightRatio == widthRatio)
            {
                foreach (var i in gdsetting.Children)
                {
                    var btn = i as Button;
                    // btnSave sits in the same grid but carries no divisor, so it is skipped.
                    if (btn != null && btn.Name != "btnSave")
                    {
                        if (Convert.ToInt32(btn.Tag) == heightRatio)
                        {
                            btn.Style = FindResource("btnPhotonsisSelect") as System.Windows.Style;
                        }
                        else
                        {
                            btn.Style = FindResource("btnphotonsdefault") as System.Windows.Style;
                        }
                    }
                }
            }
            originalheight.Text = outheight;
            originalwidth.Text = outwidth;
            originalheight.IsEnabled = false;
            originalwidth.IsEnabled = false;
            tbxphotonswidth.Text = photonswidth;
            tbxphotonsheight.Text = photonsheight;
            tbxphotonswidth.IsEnabled = false;
            tbxphotonsheight.IsEnabled = false;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Lets the window be moved by dragging it with the left button.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Only empty text is rejected here, and the text boxes are disabled, so they hold
            // values set by this class.
            if (string.IsNullOrEmpty(tbxphotonsheight.Text) || string.IsNullOrEmpty(tbxphotonswidth.Text))
            {
                MessageBox.Show("光子宽高必须为有效数字");
                return;
            }
            // Properties change only on save; closing through btnClose keeps the old values.
            photonsheight = tbxphotonsheight.Text;
            photonswidth = tbxphotonswidth.Text;
            Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            foreach (var r in gdsetting.Children)
            {
                var btn = r as Button;
                if (btn != null && btn.Name != "btnSave")
                {
                    // Every divisor button is reset first, so only the clicked one ends up
                    // selected.
                    btn.Style = FindResource("btnphotonsdefault") as System.Windows.Style;
                }
            }
            button.Style = FindResource("btnPhotonsisSelect") as System.Windows.Style;
            // Tag is the divisor, so a width of 1920 with Tag 4 gives 480, truncated toward zero.
            tbxphotonswidth.Text = (Convert.ToInt32(originalwidth.Text)/Convert.ToInt32(button.Tag)).ToString();
            tbxphotonsheight.Text = (Convert.ToInt32(originalheight.Text) / Convert.ToInt32(button.Tag)).ToString();
        }
    }
}
