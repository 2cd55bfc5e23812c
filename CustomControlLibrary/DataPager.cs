using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace CustomControlLibrary
{
    /// <summary>
    /// A list with a pager below it: the rows of ItemsSource (one page, set by the owner) and
    /// the buttons 上一页 / 第 N/Total 页 / 下一页. PageChanged is raised once when the pager is
    /// first loaded (page 1) and on each page button click; the owner then loads that page.
    /// </summary>
    public class DataPager : UserControl
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(DataPager), new PropertyMetadata(null, OnItemsSourceChanged));

        public static readonly DependencyProperty PageSizeProperty =
            DependencyProperty.Register("PageSize", typeof(int), typeof(DataPager), new PropertyMetadata(10));

        public static readonly DependencyProperty TotalProperty =
            DependencyProperty.Register("Total", typeof(int), typeof(DataPager), new PropertyMetadata(0, OnTotalChanged));

        private readonly DataGrid dgItems = new DataGrid();
        private readonly Button btnPrev = new Button();
        private readonly Button btnNext = new Button();
        private readonly TextBlock tbkPage = new TextBlock();

        /// <summary>
        /// Current 1-based page number.
        /// </summary>
        private int pageIndex = 1;
        private bool isLoaded;

        public DataPager()
        {
            dgItems.AutoGenerateColumns = true;
            dgItems.IsReadOnly = true;
            dgItems.CanUserAddRows = false;
            dgItems.Visibility = Visibility.Collapsed;

            btnPrev.Content = "上一页";
            btnNext.Content = "下一页";
            btnPrev.Margin = btnNext.Margin = tbkPage.Margin = new Thickness(4);
            tbkPage.VerticalAlignment = VerticalAlignment.Center;
            btnPrev.Click += (s, e) => GoTo(pageIndex - 1);
            btnNext.Click += (s, e) => GoTo(pageIndex + 1);

            StackPanel bar = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
            bar.Children.Add(btnPrev);
            bar.Children.Add(tbkPage);
            bar.Children.Add(btnNext);
            DockPanel.SetDock(bar, Dock.Bottom);

            DockPanel root = new DockPanel();
            root.Children.Add(bar);
            root.Children.Add(dgItems);
            Content = root;

            Loaded += DataPager_Loaded;
            ShowPage();
        }

        public event PageChangedEventHandler PageChanged;

        /// <summary>
        /// Rows of the current page. The list is hidden while this is null.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Page size handed to PageChanged in PageChangedEventArgs.PageSize.
        /// </summary>
        public int PageSize
        {
            get { return (int)GetValue(PageSizeProperty); }
            set { SetValue(PageSizeProperty, value); }
        }

        /// <summary>
        /// Number of pages.
        /// </summary>
        public int Total
        {
            get { return (int)GetValue(TotalProperty); }
            set { SetValue(TotalProperty, value); }
        }

        /// <summary>
        /// Shows the current page state again after the owner has reloaded its data: the page
        /// number is kept within Total. PageChanged is not raised.
        /// </summary>
        public void PageReload()
        {
            ShowPage();
        }

        private void DataPager_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the first load asks for page 1; loading again (a tab shown again) keeps the page.
            if (isLoaded)
            {
                return;
            }
            isLoaded = true;
            GoTo(1);
        }

        private void GoTo(int index)
        {
            pageIndex = index;
            ShowPage();
            PageChanged?.Invoke(this, new PageChangedEventArgs(pageIndex, PageSize));
        }

        private void ShowPage()
        {
            if (pageIndex > Total)
            {
                pageIndex = Total;
            }
            if (pageIndex < 1)
            {
                pageIndex = 1;
            }
            tbkPage.Text = string.Format("第 {0}/{1} 页", pageIndex, Total);
            btnPrev.IsEnabled = pageIndex > 1;
            btnNext.IsEnabled = pageIndex < Total;
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataPager pager = (DataPager)d;
            pager.dgItems.ItemsSource = (IEnumerable)e.NewValue;
            pager.dgItems.Visibility = e.NewValue == null ? Visibility.Collapsed : Visibility.Visible;
        }

        private static void OnTotalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DataPager)d).ShowPage();
        }
    }
}
