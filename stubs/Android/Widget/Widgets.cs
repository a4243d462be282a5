// Stand-in for Android.Widget images, progress bars, layouts and toasts (Mono.Android). ImageView keeps the image
// it was given (a resource id, or the url Picasso loaded into it); Toast.Show adds its text to Device.Toasts.
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public class ImageView : View
	{
		public ImageView(Context context) : base(context) { }
		public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public int ImageResource { get; private set; }
		public string ImageUrl { get; private set; }

		public void SetImageResource(int resId) { ImageResource = resId; ImageUrl = null; }

		// Where Picasso puts an image it loaded from a url.
		internal void SetImageUrl(string url) { ImageUrl = url; ImageResource = 0; }
	}

	public class ImageButton : ImageView
	{
		public ImageButton(Context context) : base(context) { }
		public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class ProgressBar : View
	{
		public ProgressBar(Context context) : base(context) { }
		public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public bool Indeterminate { get; set; }
	}

	public enum Orientation
	{
		Horizontal = 0,
		Vertical = 1,
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context) { }
		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

		/// <summary>
		/// android:orientation in a layout is not read, so inflated layouts stay Horizontal;
		/// Android applies that attribute.
		/// </summary>
		public Orientation Orientation { get; set; }
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context) : base(context) { }
		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) { }
		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class ScrollView : FrameLayout
	{
		public ScrollView(Context context) : base(context) { }
		public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public enum ToastLength
	{
		Short = 0,
		Long = 1,
	}

	public class Toast : Java.Lang.Object
	{
		readonly string _text;

		Toast(string text) { _text = text; }

		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

		public void Show() { Device.Toasts.Add(_text); }
	}
}
