/*
 * Activity base that builds one progress dialog with a "Loading" message in OnCreate and lets
 * callers show or hide it through IActivityProgresDialog.
 */
using System;
using Android.App;
using Android.OS;
using Mobile.Extensions.Android.Extensions;
using Mobile.Extensions.Android.Interfaces;

namespace Mobile.Extensions.Android.Activities
{
    [Activity(Label = "ExtensionsBaseActivity")]
    public class ExtensionsBaseActivity : Activity, IActivityProgresDialog
    {
        ProgressDialog pd;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // pd is null until OnCreate has run, so an earlier show or hide throws inside its try
            // and does nothing.
            pd = new ProgressDialog(this);
            pd.SetMessage("Loading");
        }

        /// <summary>
        /// Any exception from setting cancelable or showing the dialog is caught and dropped.
        /// </summary>
        public void ShowProgressDialog(bool cancelable = true)
        {
            try
            {
                pd.SetCancelable(cancelable);
                pd.Show();
            }
            catch { }
        }

        public void PopulateViewProperties()
        {
            ActivityExtensions.PopulateViewProperties(this);
        }

        public void HideProgressDialog()
        {
            try
            {
                pd.Dismiss();
            }
            catch { }
        }

        /// <summary>
        /// The explicit interface member forwards to Activity.RunOnUiThread.
        /// </summary>
        void IActivityProgresDialog.RunOnUiThread(Action action)
        {
            base.RunOnUiThread(action);
        }
    }
}
