/*
 * Account menu screen whose rows each open an activity for one account area. The subscription row
 * starts hidden and is shown only after the current user's info loads and the subscription either
 * has no end date or has not yet ended. The cartridges row is the only one started for a result,
 * using request code 0. When that activity returns Ok, OnActivityResult stores the returned
 * "CaliberId" and opens a ReloadingOverviewFragment, in the same way a tap in FavoritesFragment
 * does.
 */
using System;
using Android.Widget;
using Android.OS;
using Android.Views;
using FenviTra.Android.Fragments.Base;
using FenviTra.Shared.Service;
using Mobile.Extensions.Android.Extensions;
using Android.Content;
using FenviTra.Android.Activities.MyProfile;
using FenviTra.Android.Activities.MyAddresses;
using FenviTra.Android.Activities.UpdatePassword;
using FenviTra.Android.Activities.MyCartridges;
using FenviTra.Android.Fragments.ReloadingOverview;
using FenviTra.Android.Activities.MelvalioPoints;
using FenviTra.Android.Activities.PurchaseHistory;
using FenviTra.Android.Activities.Subscription;

namespace FenviTra.Android.Fragments.MyAccount
{
    public class MyAccountFragment : BaseFragment
    {
        #region Properties
        ImageButton btnMenu { get; set; }
        RelativeLayout rlMyProfile { get; set; }
        RelativeLayout rlMyAddresses { get; set; }
        RelativeLayout rlUpdatePassword { get; set; }
        RelativeLayout rlMelvalioPoints { get; set; }
        RelativeLayout rlMyCartridges { get; set; }
        RelativeLayout rlPurchaseHistory { get; set; }
        RelativeLayout rlSubscription { get; set; }
        #endregion
        #region Initialization
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Runs before OnViewCreated, which reads every row property from this view.
            var view = inflater.Inflate(Resource.Layout.MyAccountLayout, null);
            this.PopulateViewProperties(view);
            return view;
        }
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            // Hidden up front, so the row stays hidden if the request fails or the subscription
            // has expired.
            rlSubscription.Visibility = ViewStates.Gone;
            // The request is sent before the click handlers are attached, but its success callback
            // can only set visibility, so this order does not matter.
            GetData();
            AddMenuClick();
            AddMyProfileClick();
            AddMyAddressesClick();
            AddUpdatePasswordClick();
            AddMelvalioPointsClick();
            AddMyCartridgesClick();
            AddPurchaseHistoryClick();
            AddSubscriptionClick();
        }
        #endregion
        #region Data
        private void GetData()
        {
            var data = new ServiceApi(false).GetCurrentUserInfoAsync();
            data.HandleError(ProgressDialogActivity, closeOnError: true);
            data.OnSucess(ProgressDialogActivity, (response) =>
            {
                var item = response.Result;
                // Example: a null end date shows the row, and an end date one day ago leaves it
                // hidden. An end date equal to the current instant still counts as active.
                if (item.CatalogSubscriptionEndDateUtc == null || item.CatalogSubscriptionEndDateUtc >= DateTime.UtcNow)
                {
                    rlSubscription.Visibility = ViewStates.Visible;
                }
            });
        }
        #endregion
        #region Events
        private void AddMenuClick()
        {
            // The cast assumes MainActivity hosts this fragment.
            btnMenu.Click += (sender, e) =>
            {
                (Activity as MainActivity).dlDrawer.OpenDrawer((Activity as MainActivity).flMenuContainer);
            };
        }
        private void AddMyProfileClick()
        {
            rlMyProfile.Click += (sender, e) =>
            {
                Intent intent = new Intent(Activity, typeof(MyProfileActivity));
                StartActivity(intent);
            };
        }
        private void AddMyAddressesClick()
        {
            rlMyAddresses.Click += (sender, e) =>
            {
                Intent intent = new Intent(Activity, typeof(MyAddressesActivity));
                StartActivity(intent);
            };
        }
        private void AddUpdatePasswordClick()
        {
            rlUpdatePassword.Click += (sender, e) =>
            {
                Intent intent = new Intent(Activity, typeof(UpdatePasswordActivity));
                StartActivity(intent);
            };
        }
        private void AddMelvalioPointsClick()
        {
            rlMelvalioPoints.Click += (sender, e) =>
            {
                Intent intent = new Intent(Activity, typeof(MelvalioPointsActivity));
                StartActivity(intent);
            };
        }
        private void AddMyCartridgesClick()
        {
            rlMyCartridges.Click += (sender, e) =>
            {
                Intent intent = new Intent(Activity, typeof(MyCartridgesActivity));
                // Request code 0 is the value OnActivityResult checks for; the other rows use
                // plain StartActivity and return nothing.
                StartActivityForResult(intent, 0);
            };
        }
        private void AddPurchaseHistoryClick()
        {
            rlPurchaseHistory.Click += (sender, e) =>
            {
                Intent intent = new Intent(Activity, typeof(PurchaseHistoryActivity));
                StartActivity(intent);
            };
        }
        private void AddSubscriptionClick()
        {
            // Attached even while the row is Gone, because a Gone view receives no taps until
            // GetData makes it visible.
            rlSubscription.Click += (sender, e) =>
            {
                Intent intent = new Intent(Activity, typeof(SubscriptionActivity));
                StartActivity(intent);
            };
        }
        public override void OnActivityResult(int requestCode, global::Android.App.Result resultCode, Intent data)
        {
            // Any other request code, or a result that is not Ok, is ignored.
            if (requestCode == 0 && resultCode == global::Android.App.Result.Ok)
            {
                // The id comes back as a string extra and is stored under the same settings key
                // that FavoritesFragment uses.
                string reloadingCaliberId = data.GetStringExtra("CaliberId");
                Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("CaliberId", reloadingCaliberId);
                var fragment = new ReloadingOverviewFragment();
                // Added to the back stack, so Back returns to the account menu.
                FragmentManager.BeginTransaction()
                 .AddToBackStack("ReloadingData")
                 .Replace(Resource.Id.flContainer, fragment)
                 .Commit();
            }
        }
        #endregion
    }
}
