/*
 * Loads the signed-in user's profile into name, email and marketing-switch fields, checks the
 * edits on save, and sends them to the user service. The loaded user is kept in _user, which
 * supplies the Id and the original email that the save path compares against. Saving goes through
 * an account check only for a changed email; UpdateAndClose then saves and finishes with an OK
 * result.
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
namespace FenviTra.Android.Activities.EditProfile {
	[Activity(Label = "EditProfileActivity")]
	public class EditProfileActivity : BaseActivity {
		private ImageButton btnBack { get; set; }
		private ImageButton btnSave { get; set; }
		private TextView txtFirstName { get; set; }
		private TextView txtLastName { get; set; }
		private TextView txtEmailAddress { get; set; }
		private Switch swReceiveUpdates { get; set; }
		private MyInfoViewModel _user;
		protected override void OnCreate(Bundle savedInstanceState) {
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.EditProfileLayout);
			PopulateViewProperties();
			GetData();
			AddSaveClick();
			AddBackClick();
		}
		private void GetData() {
			this.ShowProgressDialog();
			// _user is assigned only in this callback, and the save handler reads its Id and its
			// email as the baseline for the change check.
			new ServiceApi(false).GetCurrentUserInfoAsync().HandleError(this).OnSucess(this, (response) => {
				this.HideProgressDialog();
				_user = response.Result;
				txtFirstName.Text = _user.FirstName;
				txtLastName.Text = _user.LastName;
				txtEmailAddress.Text = _user.Email;
				// A null preference leaves the switch as the layout set it; only a stored true or
				// false changes it.
				if (_user.ShouldReceiveMarketingUpdates != null) {
					swReceiveUpdates.Checked = _user.ShouldReceiveMarketingUpdates.Value;
				}
			});
		}
		private void AddSaveClick() {
			btnSave.Click += (sender, e) => {
				// Only the name fields are checked here; the email is checked further down, after
				// the model is built.
				if (!string.IsNullOrEmpty(txtFirstName.Text) && !string.IsNullOrEmpty(txtLastName.Text)) {
					ShowProgressDialog();
					// Both update flags are set so the change is applied to every store the
					// service keeps in step, not only to the primary account.
					var model = new UserViewModel() {
						Id = _user.Id,
						FirstName = txtFirstName.Text,
						LastName = txtLastName.Text,
						Email = txtEmailAddress.Text,
						IsActive = true,
						ShouldReceiveMarketingUpdates = swReceiveUpdates.Checked,
						UpdateECom = true,
						Update4Dof = true
					};
					// An account check only runs when the email differs from the loaded one; an
					// unchanged email (already this user's) or an empty one skips it.
					if (_user.Email != txtEmailAddress.Text && !string.IsNullOrEmpty(txtEmailAddress.Text)) {
						// The comparison is ordinal and case-sensitive, so changing only letter
						// case (a@x to A@x) still runs the check.
						new AuthenticationService().CheckForAccountAsync(txtEmailAddress.Text, false).HandleError(this).OnSucess(this, (response) => {
							var result = response.Result;
							// The progress dialog is hidden on this path only; UpdateAndClose
							// hides it after a successful save.
							if (result.AccountExists) {
								this.HideProgressDialog();
								new AlertDialog.Builder(this).SetTitle("Error").SetMessage("An account already exists with that email address.").SetPositiveButton("OK", (s2, e2) => { }).Show();
							}
							else {
								UpdateAndClose(model);
							}
						});
					}
					else {
						// This branch is reached when the email is unchanged or empty. An
						// unchanged, non-empty email saves directly, and an empty one shows an
						// error, even if the loaded email was also empty.
						if (!string.IsNullOrEmpty(txtEmailAddress.Text)) {
							UpdateAndClose(model);
						}
						else {
							this.HideProgressDialog();
							new AlertDialog.Builder(this).SetTitle("Error").SetMessage("An email address is required.").SetPositiveButton("OK", (s2, e2) => { }).Show();
						}
					}
				}
				else {
					// No progress dialog was shown on this path, so none is hidden.
					new AlertDialog.Builder(this).SetTitle("Error").SetMessage("A first and last name are required.").SetPositiveButton("OK", (s2, e2) => { }).Show();
				}
			};
		}
		private void UpdateAndClose(UserViewModel model) {
			new UserService().UpdateAsync(model).HandleError(this).OnSucess(this, response => {
				this.HideProgressDialog();
				// The OK result tells an activity that started this screen for a result that the
				// profile was saved.
				SetResult(Result.Ok);
				Finish();
			});
		}
		private void AddBackClick() {
			btnBack.Click += (sender, e) => {
				Finish();
			};
		}
	}
}
