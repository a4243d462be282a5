using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using Mobile.Extensions.Android.Adapters;
using Mobile.Extensions.Android.Models;

namespace Mobile.Extensions.Android.Extensions
{
    /// <summary>
    /// The pickers' screen, built in code: an optional header, a search box when enabled, and a
    /// list whose rows are checked where isSelected says so.
    /// </summary>
    internal static class SelectionListExtensions
    {
        /// <summary>
        /// A DropDownItem's Id; any other item stands for itself.
        /// </summary>
        public static string GetId<T>(T item) => (item as DropDownItem)?.Id ?? item?.ToString();

        static string GetDisplayName<T>(T item) => (item as DropDownItem)?.DisplayName ?? item?.ToString();

        public static void ShowSelectionList<T>(this Activity activity, View header, List<T> items, bool searchEnabled, Func<T, bool> isSelected, Action<T> itemClick)
        {
            var layout = new LinearLayout(activity) { Orientation = Orientation.Vertical };
            if (header != null) layout.AddView(header);

            var list = new ListView(activity);
            var adapter = new CustomListAdapter<T>(items, (item, position, convertView, parent) =>
            {
                // The check box leaves taps to the row, so the list's ItemClick gets them.
                var row = new LinearLayout(activity);
                row.AddView(new CheckBox(activity) { Text = GetDisplayName(item), Checked = isSelected(item), Clickable = false, Focusable = false });
                var group = (item as DropDownItem)?.Group;
                if (!string.IsNullOrEmpty(group)) row.AddView(new TextView(activity) { Text = group });
                return row;
            });
            list.Adapter = adapter;
            list.ItemClick += (sender, e) =>
            {
                itemClick(adapter.Items[e.Position]);
                adapter.NotifyDataSetChanged();
            };

            if (searchEnabled)
            {
                var search = new EditText(activity) { Hint = "Search" };
                // Case-insensitive match on the shown name; an empty search shows every item.
                search.TextChanged += (sender, e) =>
                {
                    var searchText = search.Text.ToLower();
                    adapter.Items = string.IsNullOrEmpty(searchText) ? adapter.AllItems : adapter.AllItems.Where(i => (GetDisplayName(i) ?? "").ToLower().Contains(searchText)).ToList();
                    adapter.NotifyDataSetChanged();
                };
                layout.AddView(search);
            }

            layout.AddView(list);
            activity.SetContentView(layout);
        }
    }
}
