// Stand-in for Android.Views.ViewGroup (Mono.Android): a view holding child views in order.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
	public class ViewGroup : View
	{
		readonly List<View> _children = new List<View>();

		public ViewGroup(Context context) : base(context) { }
		public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
		protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public int ChildCount => _children.Count;

		public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

		public virtual void AddView(View child)
		{
			// Android reports this case as Java.Lang.IllegalStateException rather than
			// InvalidOperationException.
			if (child.Parent != null) throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
			_children.Add(child);
			child.Parent = this;
		}

		public virtual void RemoveView(View view)
		{
			if (_children.Remove(view)) view.Parent = null;
		}

		public virtual void RemoveAllViews()
		{
			foreach (var child in _children) child.Parent = null;
			_children.Clear();
		}

		public override View FindFocus()
		{
			if (IsFocused) return this;
			foreach (var child in _children)
			{
				var focused = child.FindFocus();
				if (focused != null) return focused;
			}
			return null;
		}

		internal override View FindViewTraversal(int id)
		{
			if (Id == id) return this;
			foreach (var child in _children)
			{
				var found = child.FindViewTraversal(id);
				if (found != null) return found;
			}
			return null;
		}

		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int WrapContent = -2;

			public LayoutParams(int width, int height) { Width = width; Height = height; }

			public int Width { get; set; }
			public int Height { get; set; }
		}
	}
}
