// Stand-in for Android.Views.View (Mono.Android): a view that keeps its state (id, visibility, enabled, tag,
// layout, background) and raises Click/FocusChange when the host or code performs them.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8,
	}

	public enum MeasureSpecMode
	{
		Unspecified = 0,
		Exactly = 1073741824,
		AtMost = -2147483648,
	}

	[Flags]
	public enum GravityFlags
	{
		NoGravity = 0,
		Center = 17,
	}

	public class View : Java.Lang.Object
	{
		public const int NoId = -1;

		public View(Context context) { Context = context; }
		public View(Context context, IAttributeSet attrs) : this(context) { }
		public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }
		public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context) { }
		protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public Context Context { get; }
		public int Id { get; set; } = NoId;
		public ViewStates Visibility { get; set; }
		public bool Enabled { get; set; } = true;
		public bool Clickable { get; set; }
		public bool Focusable { get; set; }
		public float Alpha { get; set; } = 1f;
		public object Tag { get; set; }
		public ViewGroup Parent { get; internal set; }
		public ViewGroup.LayoutParams LayoutParameters { get; set; }
		public Drawable Background { get; set; }
		public int BackgroundResource { get; private set; }
		public bool IsFocused { get; private set; }
		public IBinder WindowToken => null;

		public event EventHandler Click;
		public event EventHandler<FocusChangeEventArgs> FocusChange;

		// Raises Click as a tap does (Android's performClick ignores Enabled; a host checks it before tapping).
		public virtual bool PerformClick()
		{
			Click?.Invoke(this, EventArgs.Empty);
			return Click != null;
		}

		// Takes the focus from whichever view of the same tree holds it; both raise FocusChange.
		public bool RequestFocus()
		{
			if (IsFocused) return true;
			View root = this;
			while (root.Parent != null) root = root.Parent;
			root.FindFocus()?.ClearFocus();
			IsFocused = true;
			FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
			return true;
		}

		public void ClearFocus()
		{
			if (!IsFocused) return;
			IsFocused = false;
			FocusChange?.Invoke(this, new FocusChangeEventArgs(false));
		}

		public virtual View FindFocus() => IsFocused ? this : null;

		public View FindViewById(int id) => id == NoId ? null : FindViewTraversal(id);

		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

		internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

		public void SetBackgroundColor(Color color) { Background = new ColorDrawable(color); }

		public void SetBackgroundResource(int resid) { BackgroundResource = resid; Background = null; }

		public int MeasuredWidth { get; private set; }
		public int MeasuredHeight { get; private set; }

		public void Measure(int widthMeasureSpec, int heightMeasureSpec) { OnMeasure(widthMeasureSpec, heightMeasureSpec); }

		// No layout engine: a view measures to its fixed layout size, else 0.
		protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			SetMeasuredDimension(Math.Max(LayoutParameters?.Width ?? 0, 0), Math.Max(LayoutParameters?.Height ?? 0, 0));
		}

		protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
		{
			MeasuredWidth = measuredWidth;
			MeasuredHeight = measuredHeight;
		}

		// Reads the layout attributes that the stand-in keeps; subclasses add their own.
		internal virtual void ApplyAttributes(LayoutAttributes attrs)
		{
			switch (attrs["visibility"])
			{
				case "invisible": Visibility = ViewStates.Invisible; break;
				case "gone": Visibility = ViewStates.Gone; break;
			}
			if (attrs["enabled"] == "false") Enabled = false;
		}

		public class FocusChangeEventArgs : EventArgs
		{
			public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
			public bool HasFocus { get; }
		}

		public const int MeasuredSizeMask = 0x00FFFFFF;

		public static class MeasureSpec
		{
			public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3FFFFFFF) | (int)mode;
		}
	}
}
