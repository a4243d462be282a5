/*
 * Reads a typed item from a list view whose adapter is CustomListAdapter<T>.
 */
using Mobile.Extensions.Android.Adapters;

namespace Mobile.Extensions.Android.Extensions
{
    public static class ListViewExtensions
    {
        public static T GetItemAtPosition<T>(this global::Android.Widget.ListView listView, int position)
        {
            var adapter = listView.Adapter as CustomListAdapter<T>;
            // Any other adapter type, or no adapter, gives default(T) rather than throwing.
            if (adapter == null)
                return default(T);

            // Position is not range-checked here.
            return adapter.Items[position];
        }
    }
}
