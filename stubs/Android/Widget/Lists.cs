// Stand-in for Android.Widget list views and adapters (Mono.Android). A list or grid draws every row through its
// adapter, as child views in order: when the adapter is set or reports a change, it posts to the UI thread a redraw
// that calls adapter.GetView(position, null, list) for each position and adds the results as its children.
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public interface IListAdapter
	{
		int Count { get; }
		long GetItemId(int position);
		View GetView(int position, View convertView, ViewGroup parent);
		bool IsEnabled(int position);
	}

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
	{
		internal event EventHandler DataSetChanged;

		public abstract int Count { get; }
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);
		public virtual bool IsEnabled(int position) => true;
		public virtual int ViewTypeCount => 1;
		public virtual int GetItemViewType(int position) => 0;

		public void NotifyDataSetChanged() { DataSetChanged?.Invoke(this, EventArgs.Empty); }
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		public abstract T this[int position] { get; }
	}

	public class AdapterView : ViewGroup
	{
		IListAdapter _adapter;
		bool _redrawPosted;

		public AdapterView(Context context) : base(context) { }
		public AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public AdapterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		public AdapterView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
		protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public IListAdapter Adapter
		{
			get => _adapter;
			set
			{
				if (_adapter is BaseAdapter old) old.DataSetChanged -= OnDataSetChanged;
				_adapter = value;
				if (value is BaseAdapter current) current.DataSetChanged += OnDataSetChanged;
				OnDataSetChanged(this, EventArgs.Empty);
			}
		}

		public event EventHandler<ItemClickEventArgs> ItemClick;

		// What tapping a row does; returns whether an ItemClick handler ran.
		public bool PerformItemClick(View view, int position, long id)
		{
			ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, id));
			return ItemClick != null;
		}

		void OnDataSetChanged(object sender, EventArgs e)
		{
			if (_redrawPosted) return;
			_redrawPosted = true;
			Device.Post(DrawRows);
		}

		void DrawRows()
		{
			_redrawPosted = false;
			RemoveAllViews();
			var adapter = _adapter;
			if (adapter == null) return;
			var count = adapter.Count;
			// Every row is built up front with convertView always null, so views are never
			// recycled and ViewTypeCount is not consulted; Android's ListView builds only the rows
			// on screen and passes recycled views back.
			for (int position = 0; position < count; position++)
				AddView(adapter.GetView(position, null, this));
		}

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
			{
				Parent = parent;
				View = view;
				Position = position;
				Id = id;
			}

			public AdapterView Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
		}
	}

	public class AbsListView : AdapterView
	{
		public AbsListView(Context context) : base(context) { }
		public AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public AbsListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		public AbsListView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
		protected AbsListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public new class LayoutParams : ViewGroup.LayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
		}
	}

	public class ListView : AbsListView
	{
		public ListView(Context context) : base(context) { }
		public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		public ListView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
		protected ListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public class GridView : AbsListView
	{
		public GridView(Context context) : base(context) { }
		public GridView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public GridView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		public GridView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
		protected GridView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public int NumColumns { get; set; } = 1;

		internal override void ApplyAttributes(LayoutAttributes attrs)
		{
			base.ApplyAttributes(attrs);
			// The value "auto_fit", which Android accepts, fails to parse here and leaves
			// NumColumns at 1.
			if (int.TryParse(attrs["numColumns"], out var columns) && columns > 0) NumColumns = columns;
		}
	}
}
