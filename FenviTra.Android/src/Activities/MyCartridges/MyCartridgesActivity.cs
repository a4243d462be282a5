/*
 * Lists the cartridge calibers the user has purchased and lets them pick one to return to the
 * calling activity. OnCreate binds the views, then GetData fetches the purchased calibers and
 * feeds them to a list adapter whose rows GetView builds. Tapping a row sets an Ok result carrying
 * that caliber's Id under the "CaliberId" extra and closes the activity. The back button closes it
 * without setting a result.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using FenviTra.Android.Activities.SelectWeight;
using FenviTra.Poco.Models;
using FenviTra.Shared.Service;
using Mobile.Extensions.Android.Adapters;
using Mobile.Extensions.Android.Extensions;
using Mobile.Extensions.Android.Interfaces;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace FenviTra.Android.Activities.MyCartridges
{
    [Activity(Label = "MyCartridgesActivity")]
    public class MyCartridgesActivity : BaseActivity
    {
        #region Views

        private ImageButton btnBack { get; set; }

        private ListView lvMyCartridges { get; set; }

        #endregion

        private CustomListAdapter<CaliberMobileViewModel> _adapter;

        #region Events

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_my_cartridges);
            // The click handlers wired below dereference btnBack and lvMyCartridges, so those
            // properties have to be assigned by this point.
            this.PopulateViewProperties();

            AddBackClickEvent();
            GetData();
            AddListClickEvent();
        }

        #endregion

        #region Init

        private void GetData()
        {
            ShowProgressDialog();
            var taskCalibers = new ServiceApi(false).GetPurchasedCalibers();
            taskCalibers.HandleError(this);
            taskCalibers.OnSucess(this, (response) =>
            {
                // The adapter is built only on the first response. Later loads reuse it and just
                // replace its items, keeping the row builder and the empty-list text.
                if (_adapter == null)
                {
                    _adapter = new CustomListAdapter<CaliberMobileViewModel>(response.Result, GetView);
                    _adapter.NoContentText = "You haven't purchased any cartridges yet.";
                }

                lvMyCartridges.Adapter = _adapter;
                _adapter.Items = response.Result;
                HideProgressDialog();
            });
        }

        #endregion

        #region List Methods

        private View GetView(CaliberMobileViewModel item, int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                view = this.LayoutInflater.Inflate(Resource.Layout.view_cartridge, null);
                (view as ViewGroup).SetViewFont();
            }

            view.FindViewById<TextView>(Resource.Id.lblCaliberName).Text = item.Name;
            view.FindViewById<TextView>(Resource.Id.lblCaliberEdition).Text = item.EditionName;
            // The check is set both ways because rows are recycled; a row reused from a purchased
            // item would otherwise keep its visible check.
            view.FindViewById<ImageView>(Resource.Id.imgCheck).Visibility = item.Purchased ? ViewStates.Visible : ViewStates.Gone;

            return view;
        }

        private void AddListClickEvent()
        {
            lvMyCartridges.ItemClick += (sender, e) =>
            {
                Intent returnIntent = new Intent();
                // e.Position indexes the adapter's current Items, so the Id returned belongs to
                // the caliber in the tapped row.
                returnIntent.PutExtra("CaliberId", _adapter.Items[e.Position].Id);
                SetResult(Result.Ok, returnIntent);
                Finish();
            };
        }

        private void AddBackClickEvent()
        {
            btnBack.Click += (sender, e) =>
            {
                this.Finish();
            };
        }

        #endregion
    }
}
