/*
 * Shows when the user's catalog subscription ends and lets them cancel it after a confirmation
 * dialog. GetData loads the current user into _user, and Cancel sends that user's email to the
 * cancellation call, so cancelling depends on the load having finished.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Melvalio.Poco.Models.Users;
using Melvalio.SDK.Services;
using FenviTra.Shared.Service;
using Mobile.Extensions.Android;
using Mobile.Extensions.Android.Extensions;
namespace FenviTra.Android.Activities.Subscription {
	[Activity(Label = "SubscriptionActivity")]
	public class SubscriptionActivity : BaseActivity {
		private ImageButton btnBack { get; set; }
		private Button btnCancelSubscription { get; set; }
		private TextView lblSubscriptionEndDate { get; set; }
		private MyInfoViewModel _user;
		protected override void OnCreate(Bundle savedInstanceState) {
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.SubscriptionLayout);
			PopulateViewProperties();
			GetData();
			AddCancelSubscriptionClick();
			AddBackClick();
		}
		private void GetData() {
			this.ShowProgressDialog();
			new ServiceApi(false).GetCurrentUserInfoAsync().HandleError(this).OnSucess(this, response => {
				_user = response.Result;
				// No end date on record shows none. The UTC time is shown in the device's local time
				// zone, e.g. "March 05, 2025".
				lblSubscriptionEndDate.Text = _user.CatalogSubscriptionEndDateUtc?.ToLocalTime().ToString("MMMM dd, yyyy");
				// The cancel button is only ever hidden here, never shown, so with an active
				// subscription it keeps whatever visibility the layout gives it.
				if (!_user.ActiveSubscriptionForCatalog) {
					btnCancelSubscription.Visibility = ViewStates.Gone;
				}
				this.HideProgressDialog();
			});
		}
		private void AddCancelSubscriptionClick() {
			btnCancelSubscription.Click += (sender, e) => {
				// "Confirm Cancellation" calls Cancel; the "Cancel" button has an empty handler
				// and only closes the dialog.
				new AlertDialog.Builder(this).SetTitle("Cancel Subscription").SetMessage("Do you wish to cancel your subscription? If you do, you will have access to your paid data until the end of your subscription. Once that date arrives, you will no longer have access. By choosing to unsubscribe, you will no longer receive the updated edition of the Reloading Guide when it is released. Would you like to proceed?").SetPositiveButton("Confirm Cancellation", (s2, e2) => {
					Cancel();
				}).SetNegativeButton("Cancel", (s2, e2) => { }).Show();
			};
		}
		private void Cancel() {
			this.ShowProgressDialog();
			// On success only a message is shown; the end date label and the cancel button are not
			// refreshed.
			new ServiceApi(false).CancelSubscriptionAsync(_user.Email).HandleError(this).OnSucess(this, (response) => {
				this.HideProgressDialog();
				new AlertDialog.Builder(this).SetTitle("Success").SetMessage("Your subscription has been successfully canceled and will not renew.").SetPositiveButton("OK", (s2, e2) => {
				}).Show();
			});
		}
		private void AddBackClick() {
			btnBack.Click += (sender, e) => {
				Finish();
			};
		}
	}
}
