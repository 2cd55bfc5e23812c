using System;

namespace CustomControlLibrary
{
    /// <summary>
    /// Handler of DataPager.PageChanged.
    /// </summary>
    public delegate void PageChangedEventHandler(object sender, PageChangedEventArgs args);

    /// <summary>
    /// The page that DataPager asks for: its 1-based number and the pager's page size.
    /// </summary>
    public class PageChangedEventArgs : EventArgs
    {
        public PageChangedEventArgs(int pageIndex, int pageSize)
        {
            PageIndex = pageIndex;
            PageSize = pageSize;
        }

        /// <summary>
        /// 1-based page number.
        /// </summary>
        public int PageIndex { get; private set; }

        /// <summary>
        /// Starts as DataPager.PageSize; a handler may replace it for its own query.
        /// </summary>
        public int PageSize { get; set; }
    }
}
