/*
 * List adapter that draws each item through a caller-supplied view callback. It adds a single
 * placeholder row when the list is empty, and two optional paging modes. Lazy loading asks for the
 * next page when the last loaded row is drawn. Infinite scroll calls a load-more action when the
 * last item is drawn. Both paging modes can show a spinner in place of the row that set them off.
 * Items is the only list read for counts and rows.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace Mobile.Extensions.Android.Adapters
{
    public class CustomListAdapter<T> : BaseAdapter<T>
    {
        #region Properties
        /// <summary>
        /// The constructor sets this to the same list instance as Items, and this adapter never
        /// reads it.
        /// </summary>
        public List<T> AllItems;

        public List<T> Items;

        /// <summary>
        /// ViewTypeCount returns this value, and the default of 1 matches GetItemViewType returning
        /// 0 when no GetViewType callback is set.
        /// </summary>
        private int ViewTypesCount = 1;

        public string NoContentText;

        public Color NoContentColor;

        public bool NoContentEnabled;

        public Typeface NoContentTypeface;

        private Func<T, int, View, ViewGroup, View> GetViewCallback;

        private Func<T, int, int> GetViewType;

        // lazy loading

        public bool LazyLoadingEnabled;

        private int _pageSize = 0;

        /// <summary>
        /// This is the row count at which the next page is requested. With pageSize 20 it starts at
        /// 20, so drawing row 19 raises it to 40, moves _pageNum to 2 and calls the loader with (2,
        /// 20).
        /// </summary>
        private int _itemsLoaded = 0;

        private int _pageNum = 1;

        /// <summary>
        /// The loader receives the new page number and the page size.
        /// </summary>
        private Action<int, int> _lazyLoad;

        // infinite scrolling

        public bool InfiniteScroll;

        public bool SpinnerEnabled;

        private Action _loadMore;

        /// <summary>
        /// The item count at which load-more last fired, so drawing the last row again before new
        /// items arrive does not ask again.
        /// </summary>
        private int _loadMoreCount = -1;
        #endregion

        #region Constructor
        public CustomListAdapter(List<T> items, Func<T, int, View, ViewGroup, View> getViewCallback) : base()
        {
            if (items == null) { throw new ArgumentNullException("items", "items parameter must not be null"); }
            if (getViewCallback == null) { throw new ArgumentNullException("getViewCallback", "getViewCallback parameter must not be null"); }

            Items = items;
            AllItems = items;
            GetViewCallback = getViewCallback;
            NoContentColor = new Color(180, 180, 180);
            NoContentText = "No content yet";
            NoContentEnabled = true;
        }

        /// <summary>
        /// _itemsLoaded starts at pageSize, so the first request fires at row pageSize-1 and asks
        /// for page 2.
        /// </summary>
        public CustomListAdapter(List<T> items, Func<T, int, View, ViewGroup, View> getViewCallback, bool lazyLoadingEnabled, int pageSize, Action<int, int> loadAction) : this(items, getViewCallback)
        {
            LazyLoadingEnabled = lazyLoadingEnabled;
            _pageSize = pageSize;
            _itemsLoaded = pageSize;
            _lazyLoad = loadAction;
        }

        public CustomListAdapter(List<T> items, Func<T, int, View, ViewGroup, View> getViewCallback, bool infiniteScroll, bool spinnerEnabled, Action loadMore) : this(items, getViewCallback)
        {
            InfiniteScroll = infiniteScroll;
            SpinnerEnabled = spinnerEnabled;
            _loadMore = loadMore;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Android reuses views by type index, so numberOfViewTypes must be greater than every
        /// value getViewType returns.
        /// </summary>
        public void SetViewTypes(Func<T, int, int> getViewType, int numberOfViewTypes)
        {
            GetViewType = getViewType;
            ViewTypesCount = numberOfViewTypes;
        }

        /// <summary>
        /// Ids are positions, so they shift when items are inserted or removed.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public T GetItemAtPosition(int position)
        {
            return Items[position];
        }
        #endregion

        #region Overrides
        public override T this[int position]
        {
            get {
                return Items[position];
            }
        }

        /// <summary>
        /// An empty list reports one row so the placeholder can be drawn. With NoContentEnabled
        /// false, an empty list has no rows and the placeholder is never requested.
        /// </summary>
        public override int Count
        {
            get
            {
                if (Items.Count == 0 && NoContentEnabled)
                {
                    return 1;
                }
                else
                {
                    return Items.Count;
                }
            }
        }

        public override int ViewTypeCount 
        { 
            get 
            { 
                return ViewTypesCount; 
            } 
        }

        /// <summary>
        /// Only the placeholder row is disabled. Every item row can be clicked, including one drawn
        /// as a spinner.
        /// </summary>
        public override bool IsEnabled(int position)
        {
            if (Items.Count == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public override int GetItemViewType(int position)
        {
            if (Items.Count == 0)
            {
                return 0;
            }
            else
            {
                if (GetViewType != null)
                {
                    return GetViewType(Items[position], position);
                }
                else
                {
                    return 0;
                }
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // lazy loading
            if (LazyLoadingEnabled)
            {
                // The triggering row shows a spinner instead of its item on this draw. Because
                // _itemsLoaded has already moved on, a later redraw of that position shows the
                // item.
                if (position == _itemsLoaded - 1)
                {
                    _itemsLoaded += _pageSize;
                    _pageNum++;
                    _lazyLoad?.Invoke(_pageNum, _pageSize);
                    // spinner
                    ProgressBar progressBar = new ProgressBar(Application.Context) { Indeterminate = true };
                    progressBar.SetBackgroundColor(new Color(0, 0, 0, 0));
                    int newHeight = (int)(60 * Application.Context.Resources.DisplayMetrics.Density);
                    progressBar.LayoutParameters = new AbsListView.LayoutParams(AbsListView.LayoutParams.MatchParent, newHeight);
                    return progressBar;
                }
            }
            // infinite scroll
            if (InfiniteScroll && position == (Items.Count - 1))
            {
                // This fires once per item count. With 30 items, redrawing row 29 calls _loadMore
                // only the first time. After growth to 50, row 49 fires again. If a load adds
                // nothing, it does not fire again.
                if (_loadMoreCount != Items.Count)
                {
                    _loadMoreCount = Items.Count;
                    _loadMore?.Invoke();
                }
                // While it stays last, the final item's row is always drawn as a spinner and never
                // as its content.
                if (SpinnerEnabled)
                {
                    // spinner
                    ProgressBar progressBar = new ProgressBar(Application.Context) { Indeterminate = true };
                    progressBar.SetBackgroundColor(new Color(0, 0, 0, 0));
                    int newHeight = (int)(60 * Application.Context.Resources.DisplayMetrics.Density);
                    progressBar.LayoutParameters = new AbsListView.LayoutParams(AbsListView.LayoutParams.MatchParent, newHeight);
                    return progressBar;
                }
            }
            if (Items.Count == 0)
            {
                TextView noContentTextView = new TextView(Application.Context);
                noContentTextView.SetTextColor(NoContentColor);
                noContentTextView.Text = NoContentText;
                noContentTextView.TextSize = 15;
                noContentTextView.Gravity = GravityFlags.Center;
                if (NoContentTypeface != null)
                {
                    noContentTextView.SetTypeface(NoContentTypeface, TypefaceStyle.Italic);
                }
                noContentTextView.SetBackgroundColor(new Color(0, 0, 0, 0));
                // 40 dp is converted to pixels, so a density of 2 gives a height of 80 px.
                int newHeight = (int)(40 * Application.Context.Resources.DisplayMetrics.Density);
                noContentTextView.LayoutParameters = new AbsListView.LayoutParams(AbsListView.LayoutParams.MatchParent, newHeight);
                return noContentTextView;
            }
            else
            {
                // A recycled ProgressBar or TextView, from a spinner or placeholder row, is passed
                // as null so the callback builds a fresh view. Rows the callback itself builds as
                // TextViews are therefore never handed back for reuse.
                if ((convertView is ProgressBar) || (convertView is TextView))
                {
                    convertView = null;
                }

                return GetViewCallback(Items[position], position, convertView, parent);
            }
        }
        #endregion
    }
}
