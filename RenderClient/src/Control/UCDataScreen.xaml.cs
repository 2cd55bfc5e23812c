/*
 * Shows a caller-supplied collection of CkJgFkM rows in a grid and pages the Details list of the
 * selected row through a DataPager. The collection reference is shared with the caller, so changes
 * made there appear in the grid. On each page change the page size is fixed to
 * constValue.RequestPagCount, Details is sliced with Skip/Take, and the total page count is
 * computed again.
 */
using RenderClient.Module;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using CustomControlLibrary;


namespace RenderClient.Control
{
    /// <summary>
    /// UCDataScreen.xaml 的交互逻辑
    /// </summary>
    public partial class UCDataScreen : UserControl
    {
        private ObservableCollection<CkJgFkM> ckjgFm = new ObservableCollection<CkJgFkM>();
        public UCDataScreen(ObservableCollection<CkJgFkM> itemsSource)
        {
            InitializeComponent();
            ckjgFm = itemsSource;
            dgCheckRetroaction.ItemsSource = ckjgFm;
        }

        private void dataPager_PageChanged(object sender, CustomControlLibrary.PageChangedEventArgs args)
        {
            // The page size sent by the pager is always replaced by RequestPagCount before querying.
            args.PageSize = constValue.RequestPagCount;
            Query(args.PageSize, args.PageIndex, sender);
        }

        public void Query(int size, int pageIndex, object sender)
        {
            ((DataPager)sender).PageSize = constValue.RequestPagCount;
            // The grid's selected row decides which entry's Details are paged.
            int index = dgCheckRetroaction.SelectedIndex;


            // Pages are 1-based. With pageIndex 3 and size 10, 20 items are skipped and items
            // 21–30 are taken.
            List<CkJgFkMDetails> pageDetails = ckjgFm[index].Details.Skip((pageIndex - 1) * size).Take(size).ToList();
            // An empty slice hides the pager.
            if (pageDetails == null || pageDetails.Count == 0)
            {
                ((DataPager)sender).Visibility = Visibility.Hidden;
            }

            ((DataPager)sender).ItemsSource = ckjgFm[index]?.Details.Skip((pageIndex - 1) * size).Take(size).ToList();
            int pageTotal = 0;
            int allcount = ckjgFm[index].Details.Count;
            // This is ceiling division. With 25 details and a page size of 10, the remainder 5
            // gives 2 + 1 = 3 pages. With 20 details it gives 2 pages, and with none it gives 0.
            if ((allcount % constValue.RequestPagCount) != 0)
            {
                pageTotal = (allcount / constValue.RequestPagCount) + 1;
            }
            else
            {
                pageTotal = (allcount / constValue.RequestPagCount);
            }
            ((DataPager)sender).Total = pageTotal;
        }
    }
}
