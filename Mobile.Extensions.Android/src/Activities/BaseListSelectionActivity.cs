using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Mobile.Extensions.Android.Extensions;

namespace Mobile.Extensions.Android.Activities
{
    [Activity(Label = "BaseListSelectionActivity")]
    public class BaseListSelectionActivity<TDropDownItem> : ExtensionsBaseActivity
    {
        List<TDropDownItem> _items;

        string _selectedValue;

        bool _searchEnabled;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // DropDownListWorker sends the items as JSON and InitialSelection as the raw Id.
            _items = Intent.GetObject<List<TDropDownItem>>("Items");
            _selectedValue = Intent.GetStringExtra("InitialSelection");
            _searchEnabled = Intent.GetBooleanExtra("SearchEnabled", false);

            // A tap returns the item's Id and closes; Back sets no result, so the caller sees Canceled.
            this.ShowSelectionList(null, _items, _searchEnabled, item => SelectionListExtensions.GetId(item) == _selectedValue, item =>
            {
                var data = new Intent();
                data.PutExtra("SelectedValue", SelectionListExtensions.GetId(item));
                SetResult(Result.Ok, data);
                Finish();
            });
        }
    }
}
