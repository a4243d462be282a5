// Stand-in for Android.Support.V4.View (Xamarin.Android.Support.Core.UI): a ViewPager whose adapter, once set,
// is asked on the UI thread to instantiate every page into the pager.
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.View
{
	public abstract class PagerAdapter : Java.Lang.Object
	{
		public abstract int Count { get; }
		public abstract bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object);
		public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => throw new System.NotSupportedException("Required method instantiateItem was not overridden");
		public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) => throw new System.NotSupportedException("Required method destroyItem was not overridden");
	}

	[Register("android/support/v4/view/ViewPager")]
	public class ViewPager : ViewGroup
	{
		PagerAdapter _adapter, _shown;
		readonly List<Java.Lang.Object> _pages = new List<Java.Lang.Object>();

		public ViewPager(Context context) : base(context) { }
		public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public int CurrentItem { get; set; }

		public PagerAdapter Adapter
		{
			get => _adapter;
			set
			{
				_adapter = value;
				CurrentItem = 0;
				Device.Post(ShowPages);
			}
		}

		void ShowPages()
		{
			for (int i = 0; i < _pages.Count; i++) _shown.DestroyItem(this, i, _pages[i]);
			_pages.Clear();
			_shown = _adapter;
			// Every page is instantiated at once here; Android's ViewPager builds only the current
			// page and its offscreen neighbours, one on each side by default.
			for (int i = 0; i < (_shown?.Count ?? 0); i++) _pages.Add(_shown.InstantiateItem(this, i));
		}
	}
}
