/*
 * Lists the user's reward point history, newest first, with each row showing the local date and
 * the points. OnCreate wires up the back button and requests the history. On success the items are
 * sorted, placed in an adapter built on first use and bound to the list, and GetView fills each
 * row.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Mobile.Extensions.Android.Adapters;
using Mobile.Extensions.Android.Extensions;
using System.Linq;
using Melvalio.Poco.Models.RewardPoints;
using Melvalio.SDK.Services;

namespace FenviTra.Android.Activities.PurchaseHistory
{
    [Activity(Label = "PurchaseHistoryActivity")]
    public class PurchaseHistoryActivity : BaseActivity
    {
        ImageButton btnBack { get; set; }
        ListView lvHistory { get; set; }

        CustomListAdapter<RewardPointsHistoryModel> _adapter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_purchase_history);
            this.PopulateViewProperties();

            AddBackClickEvent();

            GetData();
        }

        private void GetData()
        {
            ShowProgressDialog(true);

            var service = new RewardPointsService();
            var task = service.GetHistoryAsync();

            task.HandleError(this);
            task.OnSucess(this, response =>
            {
                // Sorting by DateCreatedUtc in descending order puts the newest entry first, so an
                // entry created later appears above an earlier one.
                var items = response.Result.OrderByDescending(i => i.DateCreatedUtc).ToList();

                if (_adapter == null)
                {
                    _adapter = new CustomListAdapter<RewardPointsHistoryModel>(items, GetView);
                    // This text is what the adapter shows when the history is empty.
                    _adapter.NoContentText = "No purchases yet.";
                }

                _adapter.Items = items;

                // Assigning the adapter to the list makes it draw the current Items, so no
                // separate change notification is made here.
                lvHistory.Adapter = _adapter;

                // The progress dialog is hidden only after the list is bound.
                HideProgressDialog();
            });
        }

        private View GetView(RewardPointsHistoryModel item, int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            // Recycled rows skip inflation and font setup, while both labels are set on every
            // call.
            if (view == null)
            {
                view = LayoutInflater.Inflate(Resource.Layout.view_purchase_history_item, null);
                view.SetViewFont();
            }

            var lblDate = view.FindViewById<TextView>(Resource.Id.lblDate);
            var lblPoints = view.FindViewById<TextView>(Resource.Id.lblPoints);

            // The UTC timestamp is converted to the device's local time before formatting, so an
            // entry near midnight UTC can show a different day than its UTC date.
            // ToShortDateString uses the current culture's date format.
            lblDate.Text = item.DateCreatedUtc.ToLocalTime().ToShortDateString();
            lblPoints.Text = item.Points.ToString();

            return view;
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
