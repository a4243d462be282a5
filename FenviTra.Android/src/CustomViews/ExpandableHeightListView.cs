/*
 * A list view that, when IsExpanded is true, measures every row and takes their full height
 * instead of the parent's limit, so it can sit inside a scrolling parent; otherwise it measures
 * like a plain ListView.
 */
using System;

using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace FenviTra.Android.CustomViews
{
	[Register("fenvitra.fenvitra.android.customviews.ExpandableHeightListView")]
	public class ExpandableHeightListView : ListView
	{
		bool _IsExpanded;
		public bool IsExpanded
		{
			get
			{
				return _IsExpanded;
			}
			set
			{
				_IsExpanded = value;
			}
		}

		public ExpandableHeightListView(Context context) : base(context) { }
		public ExpandableHeightListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ExpandableHeightListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		public ExpandableHeightListView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
		protected ExpandableHeightListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			if (IsExpanded)
			{
                // HACK! TAKE THAT ANDROID!
                var expandSpec = View.MeasureSpec.MakeMeasureSpec(MeasuredSizeMask, MeasureSpecMode.AtMost);
				// MeasuredSizeMask is the largest size a measure spec can hold, so AtMost with it
				// leaves the list free to measure all of its rows.
				base.OnMeasure(widthMeasureSpec, expandSpec);

				// Storing the measured height in the layout params keeps the parent from squeezing
				// the list back down.
				LayoutParameters.Height = MeasuredHeight;
			}
			else
			{
				base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
			}
		}
	}
}
