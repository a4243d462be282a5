/*
 * Shows the user's currently available reward points and offers a link to the checkout page.
 * OnCreate wires up the back and get-more-points handlers and then requests the points balance;
 * the label is filled when that request succeeds.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Widget;
using Melvalio.Poco.Models.RewardPoints;
using Melvalio.SDK.Services;
using FenviTra.Shared.Service;
using FenviTra.Shared.Models;
using Mobile.Extensions.Android.Extensions;

namespace FenviTra.Android.Activities.MelvalioPoints
{
    [Activity(Label = "MelvalioPointsActivity")]
    public class MelvalioPointsActivity : BaseActivity
    {
        ImageButton btnBack { get; set; }
        TextView lblMyPoints { get; set; }
        RelativeLayout rlGetMorePoints { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_melvalio_points);
            this.PopulateViewProperties();

            AddBackClickEvent();
            GetMorePointsClick();

            GetData();
        }

        private void GetData()
        {
            // The dialog is hidden only in the success path, just before the label is set.
            ShowProgressDialog(true);

            var service = new RewardPointsService();
            var task = service.GetCurrentAvailableAsync();

            task.HandleError(this);
            task.OnSucess(this, response =>
            {
                this.HideProgressDialog();
                var currentPoints = response.Result;
                // Points is shown as plain numeric text, with no grouping or unit.
                lblMyPoints.Text = currentPoints.Points.ToString();
            });
        }

        private void GetMorePointsClick()
        {
            rlGetMorePoints.Click += (sender, e) =>
            {
                var token = new AuthenticationService().GetCurrentAccessToken();

                // ActionView lets the system choose an app to open the checkout address, so the
                // purchase happens outside this activity.
                var intent = new Intent(Intent.ActionView);
                intent.SetData(Uri.Parse(ServiceApi.GetCheckoutURL(ProductType.Product, "", false, false)));
                StartActivity(intent);
            };
        }

        private void AddBackClickEvent()
        {
            btnBack.Click += (sender, e) =>
            {
                Finish();
            };
        }
    }
}
