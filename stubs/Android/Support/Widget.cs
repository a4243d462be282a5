// Stand-in for Android.Support.V4.Widget (Xamarin.Android.Support.Core.UI): a DrawerLayout that remembers which
// drawers are open, and a SwipeRefreshLayout whose pull (PerformRefresh) raises Refresh.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.Widget
{
	using View = Android.Views.View;

	[Register("android/support/v4/widget/DrawerLayout")]
	public class DrawerLayout : ViewGroup
	{
		readonly HashSet<View> _open = new HashSet<View>();

		public DrawerLayout(Context context) : base(context) { }
		public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public void OpenDrawer(View drawerView) { _open.Add(drawerView); }
		public void CloseDrawer(View drawerView) { _open.Remove(drawerView); }
		public bool IsDrawerOpen(View drawer) => _open.Contains(drawer);
	}

	[Register("android/support/v4/widget/SwipeRefreshLayout")]
	public class SwipeRefreshLayout : ViewGroup
	{
		public SwipeRefreshLayout(Context context) : base(context) { }
		public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public bool Refreshing { get; set; }

		public event EventHandler Refresh;

		// What the user's pull-down does: show the spinner and ask for a refresh.
		public void PerformRefresh()
		{
			Refreshing = true;
			Refresh?.Invoke(this, EventArgs.Empty);
		}
	}
}
