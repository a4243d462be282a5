// Stand-in for Android.Views.Window (Mono.Android): an activity's or dialog's window; its decor view holds the
// content frame (Android.Resource.Id.Content) into which SetContentView puts the screen's view.
using Android.Content;
using Android.Graphics.Drawables;
using Android.Widget;

namespace Android
{
	public static class Resource
	{
		public static class Id
		{
			public const int Content = 16908290;
		}
	}
}

namespace Android.Views
{
	public enum SoftInput
	{
		StateUnspecified = 0,
		StateHidden = 2,
		StateAlwaysHidden = 3,
	}

	public enum WindowFeatures
	{
		NoTitle = 1,
	}

	public class Window : Java.Lang.Object
	{
		readonly FrameLayout _content;

		public Window(Context context)
		{
			Context = context;
			var decor = new FrameLayout(context);
			_content = new FrameLayout(context) { Id = Resource.Id.Content };
			decor.AddView(_content);
			DecorView = decor;
		}

		public Context Context { get; }
		public View DecorView { get; }
		public SoftInput SoftInputMode { get; private set; }
		public Drawable BackgroundDrawable { get; private set; }
		public WindowFeatures? Feature { get; private set; }

		// The one view of the content frame, or null before SetContentView.
		public View ContentView => _content.GetChildAt(0);

		public void SetContentView(View view)
		{
			_content.RemoveAllViews();
			_content.AddView(view);
		}

		public View FindViewById(int id) => DecorView.FindViewById(id);

		public void SetSoftInputMode(SoftInput mode) { SoftInputMode = mode; }

		public void SetBackgroundDrawable(Drawable drawable) { BackgroundDrawable = drawable; }

		public bool RequestFeature(WindowFeatures featureId) { Feature = featureId; return true; }
	}
}
