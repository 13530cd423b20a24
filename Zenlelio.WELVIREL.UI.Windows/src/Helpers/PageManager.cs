/*
 * Splits a list of items into pages and tracks the current page. UpdatePageInformation recomputes
 * the page start indices from the item count and page size, keeps the current page by matching its
 * old start index, and raises PageInformationUpdated. The GoTo methods move only within
 * ActualPageCount and raise the same event. Counts passed as null keep their earlier values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal sealed class PageManager
    {
        public event EventHandler<PageEventArgs> PageInformationUpdated;

        private readonly List<int> _PageStartIndices = new List<int>();

        /// <summary>
        /// MaxItemsPerPage stays 0 here, so no pages are built until UpdatePageInformation is given
        /// one.
        /// </summary>
        public PageManager()
        {
        }

        public PageManager(int maxItemsPerPage)
        {
            MaxItemsPerPage = maxItemsPerPage;
        }

        public void UpdatePageInformation(int? itemCount = null, int? visibleItemCount = null,
            int? maxItemsPerPage = null)
        {
            ItemCount = itemCount ?? ItemCount;
            VisibleItemCount = visibleItemCount ?? VisibleItemCount;
            MaxItemsPerPage = maxItemsPerPage ?? MaxItemsPerPage;

            // Page size is the smaller of the visible count and the maximum, and completePages is
            // the ceiling of ItemCount over it; 23 items at size 10 give 3 pages.
            var usedPageSize = Math.Min(VisibleItemCount, MaxItemsPerPage);
            var completePages = usedPageSize <= 0 ? 0 : ItemCount / usedPageSize;
            var rest = usedPageSize <= 0 ? ItemCount : ItemCount % usedPageSize;
            if (usedPageSize > 0 && ItemCount > 0 && rest != 0)
            {
                completePages++;
            }
            
            var lastPageForStartIndex = -1;
            var lastVisitedPage = CurrentPageIndex;
            // The start index is remembered only for pages after the first; page 0 leaves -1 here.
            if (_PageStartIndices.Any() && CurrentPageIndex > 0 && CurrentPageIndex < _PageStartIndices.Count)
            {
                lastPageForStartIndex = _PageStartIndices[CurrentPageIndex];
            }

            _PageStartIndices.Clear();

            if (ItemCount > 0)
            {
                for (var i = 0; i < completePages; i++)
                {
                    var startIndex = i * usedPageSize;
                    // A short last page is shifted back to end at the final item, so 23 items at
                    // size 10 get starts 0, 10 and 13, and the last two pages overlap.
                    if (ItemCount - startIndex < usedPageSize)
                    {
                        startIndex = Math.Max(0, ItemCount - usedPageSize);
                    }

                    if (startIndex == lastPageForStartIndex)
                    {
                        CurrentPageIndex = i;
                    }

                    _PageStartIndices.Add(startIndex);
                }
            }

            if (CurrentPageIndex >= completePages)
            {
                CurrentPageIndex = Math.Max(0, completePages - 1);
            }

            // This becomes PageStartItemIndex. A remembered start beyond ItemCount is capped to
            // ItemCount - 1; if nothing was remembered, the current page's new start is used. With
            // no items the value is -1.
            if (lastPageForStartIndex > ItemCount)
            {
                lastPageForStartIndex = ItemCount - 1;
            }
            else if (lastPageForStartIndex < 0 && _PageStartIndices.Count > 0)
            {
                lastPageForStartIndex = _PageStartIndices[CurrentPageIndex];
            }

            ActualPageCount = completePages;

            RaisePageInformationUpdated(new PageEventArgs(lastPageForStartIndex, ActualPageCount,
                lastVisitedPage, CurrentPageIndex));
        }

        /// <summary>
        /// Divides by VisibleItemCount rather than using the stored starts, so with starts 0, 10
        /// and 13, index 15 maps to page 1.
        /// </summary>
        public int GetPageForIndex(int index)
        {
            if (index < 0)
            {
                return 0;
            }

            return index / Math.Max(VisibleItemCount, 1);
        }

        public bool GoToNextPage()
        {
            return GoToPage(CurrentPageIndex + 1);
        }

        public bool GoToPreviousPage()
        {
            return GoToPage(CurrentPageIndex - 1);
        }

        public bool GoToPage(int desiredPage)
        {
            if (!CanGoToPage(desiredPage))
            {
                return false;
            }

            var pageStartItemIndex = _PageStartIndices[desiredPage];
            var pageEndItemIndex = pageStartItemIndex;
            // Moving forward, the event carries the target page's last item index instead of its
            // start. From page 0 to 1, with 10 visible and starts 0, 10 and 13, it sends 19;
            // moving back sends the start.
            if (CurrentPageIndex < desiredPage)
            {
                var usablePageSize = VisibleItemCount;
                pageEndItemIndex = Math.Min(pageStartItemIndex + (usablePageSize - 1), ItemCount - 1);
            }

            var lastVisitedPage = CurrentPageIndex;
            CurrentPageIndex = desiredPage;

            RaisePageInformationUpdated(new PageEventArgs(pageEndItemIndex, ActualPageCount,
                lastVisitedPage, CurrentPageIndex));
            return true;
        }

        public bool CanGoToNextPage()
        {
            return CanGoToPage(CurrentPageIndex + 1);
        }

        public bool CanGoToPreviousPage()
        {
            return CanGoToPage(CurrentPageIndex - 1);
        }

        /// <summary>
        /// The current page is not a valid target, so GoToPage on it returns false without raising
        /// the event.
        /// </summary>
        public bool CanGoToPage(int desiredPage)
        {
            return desiredPage >= 0
                   && desiredPage < ActualPageCount
                   && desiredPage != CurrentPageIndex;
        }

        private void RaisePageInformationUpdated(PageEventArgs args)
        {
            PageInformationUpdated?.Invoke(this, args);
        }

        public int MaxItemsPerPage { get; private set; }

        public int ItemCount { get; private set; }

        public int VisibleItemCount { get; private set; }

        public int CurrentPageIndex { get; private set; }

        public int ActualPageCount { get; private set;}

        public class PageEventArgs : EventArgs
        {
            public PageEventArgs(int pageStartItemIndex, int pageCount, int lastPageIndex, int currentPageIndex)
            {
                PageStartItemIndex = pageStartItemIndex;
                ActualPageCount = pageCount;
                LastVisitedPageIndex = lastPageIndex;
                CurrentPageIndex = currentPageIndex;
            }

            public int PageStartItemIndex { get; }

            public int CurrentPageIndex { get; }

            public int LastVisitedPageIndex { get; }

            public int ActualPageCount { get; }
        }
    }
}
