/*
 * Binds a single-choice picker to a text view. HasData loads the items asynchronously and shows
 * the optional progress bar until the task succeeds. SetSelectedValue stores the choice and
 * redraws the text through the caller's display function. AddClickableArea opens selection
 * activity T, passing the items and the current selection. Each setup method returns the worker so
 * the calls can be chained. Data stays null until the task succeeds, and taps do nothing before
 * then.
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
    public class DropDownListWorker <T, TDropDownItem> where T : BaseListSelectionActivity<TDropDownItem>
    {
        ExtensionsBaseActivity _activity;
        TextView _textView;
        ProgressBar _progress;
        Func<string, string> _getDisplayValue;

        public string SelectedValue { get; private set; }
        public List<TDropDownItem> Data { get; private set; }
        public EventHandler DataReceived { get; set; }

        public DropDownListWorker(ExtensionsBaseActivity activity, TextView textView, ProgressBar progress, Func<string, string> getDisplayValue)
        {
            _activity = activity;
            _textView = textView;
            _progress = progress;
            _getDisplayValue = getDisplayValue;
        }

        public DropDownListWorker<T, TDropDownItem> SetSelectedValue(string selectedValue)
        {
            SelectedValue = selectedValue;
            TrySetDisplayedName();
            return this;
        }

        public DropDownListWorker<T, TDropDownItem> HasData(Task<List<TDropDownItem>> task)
        {
            if (_progress != null) _progress.Visibility = ViewStates.Visible;

            task.HandleError(_activity);
            // This callback runs on the UI thread, and only if the task completed and the activity
            // is neither finishing nor destroyed; after a failure Data stays null.
            task.OnSucess(_activity, response =>
            {
                Data = response.Result;
                if (_progress != null) _progress.Visibility = ViewStates.Gone;
                // DataReceived fires before the text is refreshed, so its handlers see the new
                // Data while the old text is still shown.
                DataReceived?.Invoke(this, EventArgs.Empty);
                TrySetDisplayedName();
            });
            return this;
        }

        public DropDownListWorker<T, TDropDownItem> AddClickableArea(ViewGroup view, bool searchEnabled, int requestCode)
        {
            view.Click += (sender, e) => {
                if (Data == null) return;
                var intent = new Intent(_activity, typeof(T));
                intent.PutExtra("SearchEnabled", searchEnabled);
                // The whole list is serialized to JSON on every tap, so items must survive a
                // Json.NET round trip into the selection activity.
                intent.PutExtra("Items", JsonConvert.SerializeObject(Data));
                intent.PutExtra("InitialSelection", SelectedValue);
                // The worker reads no result; the caller must handle requestCode itself and pass
                // the choice back through SetSelectedValue.
                _activity.StartActivityForResult(intent, requestCode);
            };
            return this;
        }

        void TrySetDisplayedName()
        {
            // This runs even before Data arrives. A null display function sets the text to null.
            _textView.Text = _getDisplayValue?.Invoke(SelectedValue);
        }
    }
}
