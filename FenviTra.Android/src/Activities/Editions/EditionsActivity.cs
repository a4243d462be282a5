/*
 * Shows a list of editions, marks the ones the user has bought, and saves the edition the user
 * taps before opening the main screen. OnCreate starts the purchases request, and that request
 * leads into GetData whether it succeeds or fails. GetView reads _myCartridges to draw the owned
 * marker, so the purchases have to be set before the list renders. A separate user-info request
 * shows the extras section while the catalog subscription is active. Tapping an edition or the
 * back button closes this screen.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using FenviTra.Poco.Models;
using FenviTra.Shared.Service;
using Mobile.Extensions.Android.Adapters;
using Mobile.Extensions.Android.Extensions;
using Plugin.Settings;
using Square.Picasso;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Melvalio.Poco.Models.Users;
using Melvalio.SDK.Services;

namespace FenviTra.Android.Activities.Editions
{
    [Activity(Label = "EditionsActivity")]
    public class EditionsActivity : BaseActivity
    {
        ImageButton btnBack { get; set; }
        ListView lvEditions { get; set; }
        LinearLayout llExtras { get; set; }

        /// <summary>
        /// Rows exist only after GetData assigns this adapter to the list, so the item click
        /// handler can index its Items without a separate guard.
        /// </summary>
        CustomListAdapter<Melvalio.Poco.Models.Catalog.EditionRecord> _adapter;

        /// <summary>
        /// This stays null when the purchases request fails, and then no row shows the owned
        /// marker.
        /// </summary>
        List<CaliberMobileViewModel> _myCartridges;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_editions);
            this.PopulateViewProperties();

            // Purchases load before editions so the owned markers can be drawn on the first render
            // of the list; when they fail, the editions still load, without the markers.
            GetPurchases();
            GetCurrentUserInfo();
            AddGridItemClick();
            AddBackClick();
        }

        private void GetPurchases()
        {
            ShowProgressDialog(true);

            var task = new ServiceApi().GetPurchasedCalibers();
            task.HandleError(this, true, failed => RunOnUiThread(GetData));
            task.OnSucess(this, response =>
            {
                _myCartridges = response.Result;

                GetData();
                this.HideProgressDialog();
            });
        }

        private void GetData()
        {
            var task = new ServiceApi().GetEditions();

            task.HandleError(this);
            task.OnSucess(this, response =>
            {
                var editions = response.Result;

                // The adapter is built only on the first load. Later loads swap its Items and
                // notify it, so the same instance stays in use.
                if (_adapter == null)
                {
                    _adapter = new CustomListAdapter<Melvalio.Poco.Models.Catalog.EditionRecord>(editions, GetView);
                    _adapter.NoContentText = "No Current Editions";
                }

                _adapter.Items = editions;
                _adapter.NotifyDataSetChanged();

                lvEditions.Adapter = _adapter;
            });
        }

        private View GetView(Melvalio.Poco.Models.Catalog.EditionRecord item, int position, View convertView, ViewGroup parent)
        {
            // convertView is a recycled row. A new row is inflated and given the app font only
            // when none is offered, so every value below has to be set on each call.
            var view = convertView;
            if (view == null)
            {
                view = LayoutInflater.Inflate(Resource.Layout.view_edition_item, null);
                view.SetViewFont();
            }

            var lblName = view.FindViewById<TextView>(Resource.Id.lblName);
            var imgPhoto = view.FindViewById<ImageView>(Resource.Id.imgDocument);
            lblName.Text = item.Name;
            // Fit scales the image to the ImageView bounds, and the placeholder shows until the
            // download finishes.
            Picasso.With(this).Load(item.Url).Placeholder(Resource.Drawable.image_placeholder).Fit().Into(imgPhoto);

            var mine = view.FindViewById<TextView>(Resource.Id.lblMine);
            // For example, if one purchased caliber has EditionId 7, only the row whose item Id is
            // 7 shows the marker. Invisible, rather than Gone, keeps the row layout the same
            // either way.
            var isMine = _myCartridges != null && _myCartridges.Any(caliber => caliber.EditionId == item.Id);
            mine.Visibility = isMine ? ViewStates.Visible : ViewStates.Invisible;

            return view;
        }

        private void AddGridItemClick()
        {
            lvEditions.ItemClick += (sender, e) =>
            {
                // e.Position indexes the adapter's current Items, which GetData keeps equal to the
                // list being shown.
                var item = _adapter.Items[e.Position];

                // The chosen edition's Id is saved under the EditionId setting. The activity then
                // finishes, so pressing back on the main screen does not return here.
                CrossSettings.Current.AddOrUpdateValue("EditionId", item.Id);

                StartActivity(typeof(MainActivity));
                Finish();
            };
        }

        private void GetCurrentUserInfo()
        {
            // Both this request and GetPurchases show the progress dialog, and each one hides it
            // in its own success path.
            ShowProgressDialog(true);

            var task = new UserService().GetMyInfoAsync();

            task.HandleError(this);
            task.OnSucess(this, response =>
            {
                HideProgressDialog();
                var user = response.Result;

                // The extras section is shown only while the subscription end date is set and not
                // yet past in UTC. Otherwise its visibility stays as the layout defines it.
                if (user.CatalogSubscriptionEndDateUtc != null && user.CatalogSubscriptionEndDateUtc >= System.DateTime.UtcNow)
                {
                    llExtras.Visibility = ViewStates.Visible;
                }
            });
        }

        private void AddBackClick()
        {
            btnBack.Click += (sender, e) =>
            {
                this.Finish();
            };
        }
    }
}
