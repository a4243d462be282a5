// Stand-in for Me.Relex.CircleIndicator (CircleIndicator binding): page dots bound to a ViewPager.
using Android.Content;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Util;
using Android.Widget;

namespace Me.Relex
{
	[Register("me/relex/circleindicator/CircleIndicator")]
	public class CircleIndicator : LinearLayout
	{
		public CircleIndicator(Context context) : base(context) { }
		public CircleIndicator(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public ViewPager ViewPager { get; private set; }

		/// <summary>
		/// Only stores the pager; draws no dots.
		/// </summary>
		public void SetViewPager(ViewPager viewPager) { ViewPager = viewPager; }
	}
}
