/*
 * Binds a multi-choice picker to a text view. It follows the single-choice worker's flow: data is
 * loaded asynchronously with an optional progress bar, a tap opens activity T, and chained setters
 * return the worker. The selection is a list of strings that is handed to the activity as JSON. It
 * raises no data event. The text stays unchanged until the item list has loaded.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Views;
using Android.Widget;
using Mobile.Extensions.Android.Activities;
using Mobile.Extensions.Android.Extensions;
using Newtonsoft.Json;

namespace Mobile.Extensions.Android.Dropdown
{
    public class MultiSelectListWorker<T, TDropDownItem> where T : BaseMultiSelectActivity<TDropDownItem>
    {
        ExtensionsBaseActivity _activity;
        TextView _textView;
        ProgressBar _progress;
        Func<List<string>, string> _getDisplayNames;

        public List<string> SelectedValues { get; private set; }
        public List<TDropDownItem> Data { get; private set; }

        public MultiSelectListWorker(ExtensionsBaseActivity activity, TextView textView, ProgressBar progress, Func<List<string>, string> getDisplayNames)
        {
            _activity = activity;
            _textView = textView;
            _progress = progress;
            _getDisplayNames = getDisplayNames;
        }

        public MultiSelectListWorker<T, TDropDownItem> SetSelectedValues(List<string> selectedValues)
        {
            SelectedValues = selectedValues;
            TrySetDisplayedName();
            return this;
        }

        public MultiSelectListWorker<T, TDropDownItem> HasData(Task<List<TDropDownItem>> task)
        {
            if (_progress != null) _progress.Visibility = ViewStates.Visible;

            task.HandleError(_activity);
            task.OnSucess(_activity, response =>
            {
                Data = response.Result;
                if (_progress != null) _progress.Visibility = ViewStates.Gone;
                TrySetDisplayedName();
            });
            return this;
        }

        public MultiSelectListWorker<T, TDropDownItem> AddClickableArea(ViewGroup view, bool searchEnabled, int requestCode)
        {
            view.Click += (sender, e) => {
                if (Data == null) return;
                var intent = new Intent(_activity, typeof(T));
                intent.PutExtra("SearchEnabled", searchEnabled);
                intent.PutExtra("Items", JsonConvert.SerializeObject(Data));
                // The selection list travels as a JSON string, not a native extra, so the activity
                // must deserialize it; a null list serializes as JSON null.
                intent.PutExtra("InitialSelection", JsonConvert.SerializeObject(SelectedValues));
                _activity.StartActivityForResult(intent, requestCode);
            };
            return this;
        }

        void TrySetDisplayedName()
        {
            // Selections set before loading finishes are not drawn here; HasData's success
            // callback calls this again once Data is set, and the text appears then.
            if (Data == null) return;
          _textView.Text = _getDisplayNames?.Invoke(SelectedValues);
        }
    }
}
