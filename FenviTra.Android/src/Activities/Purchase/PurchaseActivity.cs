/*
 * Offers the ways to get reloading data for one caliber, passed in as JSON under the
 * "PurchaseCaliber" extra: spending reward points on it, a checkout for several calibers, the
 * whole edition, a yearly subscription, or redeeming a scanned QR code. OnCreate fills the labels
 * from that caliber, loads the edition name and the user's point balance, and wires one click
 * handler per option. The balance in _myPoints decides whether the cartridge option spends points
 * at once or opens MultiSelectActivity. That activity's result comes back through OnActivityResult
 * to build a multi-caliber checkout URL. The checkout paths open their URL in an external browser
 * through an ActionView intent.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Melvalio.Poco.Models.Catalog;
using Melvalio.Poco.Models.RewardPoints;
using Melvalio.SDK.Services;
using FenviTra.Poco.Models;
using FenviTra.Shared.Models;
using FenviTra.Shared.Service;
using Mobile.Extensions.Android.Extensions;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZXing.Mobile;

namespace FenviTra.Android.Activities.Purchase
{
    [Activity(Label = "PurchaseActivity")]
    public class PurchaseActivity : BaseActivity
    {
        #region Views

        private TextView lblCaliberName { get; set; }

        private TextView lblCaliberEdition { get; set; }

        private TextView lblEditionName { get; set; }

        private TextView lblPrice { get; set; }

        private TextView lblMyPoints { get; set; }

        private TextView lblGetUsePoints { get; set; }

        private LinearLayout llPurchaseCartridge { get; set; }

        private LinearLayout llPurchaseEdition { get; set; }

        private LinearLayout llSubscribe { get; set; }

        private ImageButton btnBack { get; set; }

        private TextView lblEditionPrice { get; set; }

        private TextView lblSubscriptionPrice { get; set; }

        private TextView lblSubscriptionDescription { get; set; }

        private LinearLayout llViewWeights { get; set; }

        private ImageButton btnScanQr { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// Set from the intent extra in SetupView before any handler is wired; read by the labels,
        /// the points test, the weights modal and the purchase call.
        /// </summary>
        private CaliberMobileViewModel _caliber;
        /// <summary>
        /// Stays null until GetCurrentPoints completes, or when it fails; the cartridge option then
        /// leads to the multi-select checkout.
        /// </summary>
        private RewardPointsCurrentAvailableModel _myPoints;

        #endregion


        #region Events

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_purchase);
            this.PopulateViewProperties();

            // SetupView must run first: it sets _caliber, which the points callback and the click
            // handlers read, and it shows the progress dialog that the points callback later
            // hides.
            SetupView();
            GetData();
            GetCurrentPoints();
            AddViewWeightsClick();
            AddPurchaseCartridgeClick();
            AddEditionClick();
            AddSubscribeClick();
            AddBackClick();
            AddScanQrClick();
        }

        #endregion

        #region Init

        private void SetupView()
        {
            ShowProgressDialog();
            _caliber = JsonConvert.DeserializeObject<CaliberMobileViewModel>(Intent.GetStringExtra("PurchaseCaliber"));
            lblCaliberName.Text = _caliber.Name + " Reloading Data";
            lblCaliberEdition.Text = _caliber.EditionName + " Cartridge";
            // Shows the money price in the current culture's currency format, followed by the raw
            // point cost; for example, PointPrice 4.99 and PointCost 50 give "$4.99 / 50" under a
            // US culture.
            lblPrice.Text = string.Format("{0:C}", _caliber.PointPrice) + " / " + _caliber.PointCost;
            lblEditionPrice.Text = string.Format("{0:C}", ServiceApiBase.SubscriptionEditionPrice);
            lblSubscriptionPrice.Text = string.Format("{0:C}", ServiceApiBase.SubscriptionEditionPrice) + " / year";
        }

        private void GetData()
        {
            // The edition Id comes from stored settings, not the intent. The edition click reads
            // the same key, so the label and that checkout name the same edition.
            string editionId = Plugin.Settings.CrossSettings.Current.GetValueOrDefault("EditionId", "");
            ServiceApi service = new ServiceApi(false);
            Task<EditionViewModel> taskEdition = service.GetEdition(editionId);
            taskEdition.HandleError(this);
            taskEdition.OnSucess(this, (response) =>
            {
                var edition = response.Result;
                lblEditionName.Text = "The Complete " + edition.Name;
            });
        }

        private void GetCurrentPoints()
        {
            Task<RewardPointsCurrentAvailableModel> taskCurrentPoints = new RewardPointsService(null).GetCurrentAvailableAsync();
            taskCurrentPoints.HandleError(this);
            taskCurrentPoints.OnSucess(this, (response) =>
            {
                _myPoints = response.Result;
                // The balance stored here drives both the label below and the cartridge click. For
                // example, Points 120 against PointCost 100 reads "Use Points", while Points 0
                // reads "Buy Now" even when PointCost is 0, because a positive balance is also
                // required.
                lblMyPoints.Text = _myPoints.Points.ToString();
                // With enough points for the caliber the button reads "Use Points" and the click
                // spends them directly; otherwise it reads "Buy Now" and leads to the multi-select
                // checkout.
                lblGetUsePoints.Text = _myPoints.Points > 0 && _myPoints.Points >= _caliber.PointCost ? "Use Points" : "Buy Now";
                // The dialog shown in SetupView is hidden here, so the screen stays behind it
                // until the point balance has loaded.
                HideProgressDialog();
            });
        }

        #endregion

        #region Clicks

        private void AddViewWeightsClick()
        {
            llViewWeights.Click += (sender, e) =>
            {
                var viewWeightsModal = new CustomViews.GrainBulletsModal(this, _caliber, this);
                viewWeightsModal.Show();
            };
        }

        private void AddPurchaseCartridgeClick()
        {
            llPurchaseCartridge.Click += (sender, e) =>
            {
                // The same points test that chose the button label decides the path, so label
                // and behaviour agree.
                if (_myPoints?.Points > 0 && _myPoints.Points >= _caliber.PointCost)
                {
                    PurchaseCaliber();
                    return;
                }

                // Request code 0 is what OnActivityResult matches to turn the chosen calibers into
                // a multi-caliber checkout.
                Intent intent = new Intent(this, typeof(MultiSelect.MultiSelectActivity));
                intent.PutExtra("CurrentCaliberId", _caliber.Id);
                intent.PutExtra("PointPrice", _caliber.PointPrice.ToString());
                StartActivityForResult(intent, 0);
            };
        }

        private void AddEditionClick()
        {
            llPurchaseEdition.Click += (sender, e) =>
            {
                string editionId = Plugin.Settings.CrossSettings.Current.GetValueOrDefault("EditionId", "");
                // Passes the stored edition Id and isEdition true to the checkout URL builder; the
                // subscription click leaves both at their defaults.
                TakeToCheckout(ProductType.Edition, editionId, true);
            };
        }

        private void AddSubscribeClick()
        {
            llSubscribe.Click += (sender, e) =>
            {
                TakeToCheckout(ProductType.Subscription);
            };
        }

        private void PurchaseCaliber()
        {
            ServiceApi service = new ServiceApi(false);
            // Spends the points for this caliber on the server. Only on success does the activity
            // report Ok and close.
            var task = service.SetPurchasedCaliber(_caliber.Id);
            task.HandleError(this);
            task.OnSucess(this, (response2) =>
            {
                SetResult(Result.Ok);
                Finish();
            });
        }

        /// <summary>
        /// Opens the checkout URL in a browser, then reports Ok and closes at once, so the caller
        /// gets Ok as soon as the browser launches, without waiting for the purchase to complete.
        /// </summary>
        private void TakeToCheckout(ProductType productType, string id = "", bool isEdition = false)
        {
            Intent browserIntent = new Intent(Intent.ActionView);
            browserIntent.SetData(global::Android.Net.Uri.Parse(ServiceApi.GetCheckoutURL(productType, id, isEdition)));
            StartActivity(browserIntent);
            SetResult(Result.Ok);
            Finish();
        }

        private void AddBackClick()
        {
            btnBack.Click += (sender, e) =>
            {
                this.Finish();
            };
        }

        private void AddScanQrClick()
        {
            btnScanQr.Click += async (sender, e) =>
            {
                // The handler is async so the scan can be awaited without blocking the UI thread.
                // Each tap creates a new scanner with the redemption prompt as its top text.
                MobileBarcodeScanner scanner = new MobileBarcodeScanner();

                scanner.TopText = ServiceApiBase.RedemptionText;

                HandleResult(await scanner.Scan(this, new MobileBarcodeScanningOptions
                {
                    
                }));
            };
        }

        private void HandleResult(ZXing.Result result)
        {
            // A null result or empty text ends here, before any progress dialog is shown or any
            // service is called.
            if (result == null || string.IsNullOrEmpty(result.Text))
                return;

            ShowProgressDialog();
            Task<bool> task = new ServiceApi(false).CheckSubscriptionAsync();
            task.HandleError(this);
            task.OnSucess(this, response =>
            {
                var hasPurchase = response.Result;

                // The promotion is refused when CheckSubscriptionAsync returns true. The alert
                // cannot be cancelled, so the progress dialog is hidden only when its OK button is
                // pressed.
                if (hasPurchase)
                {
                    new AlertDialog.Builder(this).SetTitle("Error").SetMessage("This promotion is only available for users without a current active subscription.").SetCancelable(false).SetPositiveButton
                    ("OK", new System.EventHandler<DialogClickEventArgs>((sender2, e) =>
                    {
                        HideProgressDialog();
                    })).Show();
                    return;
                }

                Melvalio.Poco.Models.Catalog.CodeRedemptionViewModel model = new Melvalio.Poco.Models.Catalog.CodeRedemptionViewModel()
                {
                    Code = result.Text
                };
                // Only users without an active subscription reach this step. The scanned text is
                // sent as the code, and on success the subscription checkout URL is opened with
                // its fourth flag set.
                Task<string> taskRedeem = new ServiceApi(false).RedeemCodeAsync(model);
                taskRedeem.HandleError(this);
                taskRedeem.OnSucess(this, (response2) =>
                {
                    Intent browserIntent = new Intent(Intent.ActionView);
                    browserIntent.SetData(global::Android.Net.Uri.Parse(ServiceApi.GetCheckoutURL(ProductType.Subscription, "", false, true)));
                    HideProgressDialog();
                    // Unlike the other checkout paths, this one neither sets a result nor
                    // finishes, so the purchase screen remains under the browser.
                    StartActivity(browserIntent);
                });
            });
        }

        #endregion

        #region Override Method

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Only an Ok result for the cartridge click's request code 0 is handled; a cancelled
            // selection leaves this screen open.
            if (requestCode == 0 && resultCode == Result.Ok)
            {
                var calibers = data.GetObject<List<CaliberMobileViewModel>>("SelectedCalibers");

                List<string> calibersId = calibers.Select(i => i.Id).ToList();

                Intent browserIntent = new Intent(Intent.ActionView);
                browserIntent.SetData(global::Android.Net.Uri.Parse(ServiceApi.GetCheckoutURLMulti(calibersId)));
                StartActivity(browserIntent);
                SetResult(Result.Ok);
                Finish();
            }
        }
        #endregion
    }
}
