/*
 * Lists the grain-bullet weights for one caliber and opens reloading data for a tapped weight when
 * the user has access. The caliber Id comes from the "CaliberId" intent extra, the same key
 * MyCartridgesActivity returns, or else from stored settings. OnCreate starts the caliber load and
 * the grain load side by side, and the grain callback then fetches the user's account info. A tap
 * checks the loaded caliber and user for access, stores the chosen grain as JSON under the "Grain"
 * setting and starts ReloadingBulletsActivity.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using FenviTra.Poco.Models;
using FenviTra.Shared.Service;
using Mobile.Extensions.Android.Extensions;
using System.Collections.Generic;
using Newtonsoft.Json;
using Mobile.Extensions.Android.Adapters;
using Android.Views;
using Melvalio.Poco.Models.Users;
using Melvalio.SDK.Services;

namespace FenviTra.Android.Activities.SelectWeight
{
    [Activity(Label = "SelectWeightActivity")]
    public class SelectWeightActivity : BaseActivity
    {
        #region Views

        private ListView lvWeights { get; set; }

        private ImageButton btnBack { get; set; }
        #endregion


        #region Private Properties

        private CustomListAdapter<GrainViewModel> _adapter;
        private CaliberMobileViewModel _caliber;
        MyInfoViewModel _user;
        private string _caliberId;
        #endregion

        #region Events

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_select_weight);
            this.PopulateViewProperties();
            _caliberId = Intent.GetStringExtra("CaliberId");
            // A missing or empty extra falls back to the caliber Id kept in settings under the
            // same key name.
            if(string.IsNullOrEmpty(_caliberId))
            {
                _caliberId = Plugin.Settings.CrossSettings.Current.GetValueOrDefault("CaliberId", "");
            }
            GetCaliber();
            GetData();
            AddBackClickEvent();
            AddListClickEvent();
        }

        #endregion

        #region Init

        void GetCaliber()
        {
            // GetCaliber and GetData each show and hide the progress dialog, and both requests
            // start before either completes.
            ShowProgressDialog();
            var taskCalibers = new ServiceApi(false).GetCaliber(_caliberId);
            taskCalibers.HandleError(this);
            taskCalibers.OnSucess(this, (response) =>
            {
                HideProgressDialog();
                _caliber = response.Result;
            });
        }

        private void GetData()
        {
            ShowProgressDialog();
            var taskGrains = new ServiceApi(false).GetGrains(_caliberId);
            taskGrains.HandleError(this);
            taskGrains.OnSucess(this, (response) =>
            {
                HideProgressDialog();
                var grains = response.Result;

                if (_adapter == null)
                {
                    _adapter = new CustomListAdapter<GrainViewModel>(grains, GetView);
                    _adapter.NoContentText = "No Grain Bullets";
                }

                lvWeights.Adapter = _adapter;
                _adapter.AllItems = grains;
                // User info is requested only after the grains arrive, so _user stays unset until
                // the grain load has finished and this request succeeds.
                GetUserInfo();
            });
        }

        void GetUserInfo()
        {
            Melvalio.SDK.Services.UserService userService = new Melvalio.SDK.Services.UserService(null);
            var taskInfo = userService.GetMyInfoAsync();
            taskInfo.HandleError(this);
            taskInfo.OnSucess(this, (response) =>
            {
                _user = response.Result;
            });
        }
        #endregion

        #region List Methods

        private View GetView(GrainViewModel item, int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                view = this.LayoutInflater.Inflate(Resource.Layout.view_grain, null);
                (view as ViewGroup).SetViewFont();
            }

            // For example, a grain named 150 shows as "150 Grain Bullets".
            view.FindViewById<TextView>(Resource.Id.lblGrainName).Text = item.Name + " Grain Bullets";

            return view;
        }

        private void AddListClickEvent()
        {
            lvWeights.ItemClick += (sender, e) =>
            {
                // Access needs a purchased caliber or a subscription end date no earlier than now.
                // If the caliber is not purchased and the end date is an hour past, or absent, the
                // tap does nothing.
                if (_caliber.Purchased || (_user.CatalogSubscriptionEndDateUtc != null && _user.CatalogSubscriptionEndDateUtc >= System.DateTime.UtcNow))
                {
                    GrainViewModel grain = _adapter.Items[e.Position];
                    // The grain is handed over through settings rather than as an extra on the
                    // intent that starts ReloadingBulletsActivity.
                    Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("Grain", JsonConvert.SerializeObject(grain));
                    StartActivity(typeof(ReloadingBullets.ReloadingBulletsActivity));
                }
            };
        }

        private void AddBackClickEvent()
        {
            btnBack.Click += (sender, e) =>
            {
                Finish();
            };
        }

        #endregion

    }
}
