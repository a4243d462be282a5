/*
 * A grid view that, when IsExpanded is true, measures itself tall enough for all its items rather
 * than the height its parent offers, so it can sit inside a scrolling parent; otherwise it
 * measures exactly like a plain GridView.
 */
using System;

using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace FenviTra.Android.CustomViews
{
	[Register("fenvitra.fenvitra.android.customviews.ExpandableHeightGridView")]
	public class ExpandableHeightGridView : GridView
	{
		bool _isExpanded;
		public bool IsExpanded
		{
			get
			{
				return _isExpanded;
			}
			set
			{
				_isExpanded = value;
			}
		}

		public ExpandableHeightGridView(Context context) : base(context) { }
		public ExpandableHeightGridView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ExpandableHeightGridView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		public ExpandableHeightGridView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
		protected ExpandableHeightGridView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }


		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			if (IsExpanded)
			{
				// HACK! TAKE THAT ANDROID!
				var expandSpec = View.MeasureSpec.MakeMeasureSpec(MeasuredSizeMask, MeasureSpecMode.AtMost);
				// MeasuredSizeMask is the largest size a measure spec can carry, so AtMost with it
				// lets the grid grow to its full content height.
				base.OnMeasure(widthMeasureSpec, expandSpec);

				// Writing the measured height into the layout params fixes the view at that height
				// when its parent lays it out.
				this.LayoutParameters.Height = this.MeasuredHeight;
			}
			else
			{
				base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
			}
		}
	}
}
