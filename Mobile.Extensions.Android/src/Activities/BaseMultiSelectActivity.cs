using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Mobile.Extensions.Android.Extensions;

namespace Mobile.Extensions.Android.Activities
{
    [Activity(Label = "BaseMultiSelectActivity")]
    public class BaseMultiSelectActivity<TDropDownItem> : ExtensionsBaseActivity
    {
        List<TDropDownItem> _items;

        List<string> _selectedValues;

        bool _searchEnabled;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // MultiSelectListWorker sends InitialSelection as a JSON list, "null" before anything was chosen.
            _items = Intent.GetObject<List<TDropDownItem>>("Items");
            _selectedValues = Intent.GetObject<List<string>>("InitialSelection") ?? new List<string>();
            _searchEnabled = Intent.GetBooleanExtra("SearchEnabled", false);

            // Done returns the chosen Ids as a JSON list, as InitialSelection came; Back sets no result,
            // so the caller sees Canceled.
            var btnDone = new Button(this) { Text = "Done" };
            btnDone.Click += (sender, e) =>
            {
                var data = new Intent();
                data.PutExtra("SelectedValues", _selectedValues);
                SetResult(Result.Ok, data);
                Finish();
            };

            // A tap toggles the item in or out of the selection.
            this.ShowSelectionList(btnDone, _items, _searchEnabled, item => _selectedValues.Contains(SelectionListExtensions.GetId(item)), item =>
            {
                var id = SelectionListExtensions.GetId(item);
                if (!_selectedValues.Remove(id)) _selectedValues.Add(id);
            });
        }
    }
}
