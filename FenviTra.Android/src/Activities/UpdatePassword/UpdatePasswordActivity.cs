/*
 * Lets the signed-in user change their password through two password fields, each with a button
 * that toggles masking, and an update button that sends the email with the old and new passwords
 * to the service. GetData fetches user info in the background only to supply that email, and the
 * update handler is the only reader of _user. The two toggle handlers are independent copies, each
 * tracking its own flag.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Melvalio.Poco.Models.Authentication;
using Melvalio.Poco.Models.Inventory;
using Melvalio.Poco.Models.Users;
using FenviTra.Shared.Service;
using Mobile.Extensions.Android.Models;
using Mobile.Extensions.Android.Extensions;
namespace FenviTra.Android.Activities.UpdatePassword {
	[Activity(Label = "UpdatePasswordActivity")]
	public class UpdatePasswordActivity : BaseActivity {
		private MyInfoViewModel _user;
		/// <summary>
		/// True means the field is currently masked and the next tap will reveal it.
		/// </summary>
		private bool _oldShow = true;
		/// <summary>
		/// Same meaning as _oldShow, for the new password field.
		/// </summary>
		private bool _newShow = true;
		private ImageButton btnBack { get; set; }
		private EditText txtOldPassword { get; set; }
		private EditText txtNewPassword { get; set; }
		private ImageButton btnOldShowHide { get; set; }
		private ImageButton btnNewShowHide { get; set; }
		private Button btnUpdatePassword { get; set; }
		protected override void OnCreate(Bundle savedInstanceState) {
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.UpdatePasswordLayout);
			PopulateViewProperties();
			GetData();
			AddOldShowHideClick();
			AddNewShowHideClick();
			AddUpdatePasswordClick();
			AddBackClick();
		}
		private void GetData() {
			// No progress dialog is shown for this fetch, so the form can be used while it runs,
			// and the update handler falls back when _user is still null.
			new ServiceApi(false).GetCurrentUserInfoAsync().HandleError(this).OnSucess(this, response => {
				_user = response.Result;
			});
		}
		private void AddOldShowHideClick() {
			btnOldShowHide.Click += (sender, e) => {
				if (_oldShow) {
					// Both branches keep ClassText with their password variation.
					txtOldPassword.InputType = InputTypes.ClassText | InputTypes.TextVariationVisiblePassword;
					// The icon then offers hiding, since the text is now visible; the else branch
					// restores masking and the show icon.
					btnOldShowHide.SetImageResource(Resource.Drawable.icon_password_hide);
					_oldShow = false;
				}
				else {
					txtOldPassword.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
					btnOldShowHide.SetImageResource(Resource.Drawable.icon_password_show);
					_oldShow = true;
				}
			};
		}
		/// <summary>
		/// Mirrors the old-password toggle and tracks its own flag, so each field can be revealed
		/// separately.
		/// </summary>
		private void AddNewShowHideClick() {
			btnNewShowHide.Click += (sender, e) => {
				if (_newShow) {
					txtNewPassword.InputType = InputTypes.ClassText | InputTypes.TextVariationVisiblePassword;
					btnNewShowHide.SetImageResource(Resource.Drawable.icon_password_hide);
					_newShow = false;
				}
				else {
					txtNewPassword.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
					btnNewShowHide.SetImageResource(Resource.Drawable.icon_password_show);
					_newShow = true;
				}
			};
		}
		private void AddUpdatePasswordClick() {
			btnUpdatePassword.Click += (sender, e) => {
				// _user is filled by an asynchronous request in GetData; a tap before that request
				// finishes sends the email stored at sign-in.
				if (!string.IsNullOrEmpty(txtOldPassword.Text) && !string.IsNullOrEmpty(txtNewPassword.Text)) {
					ShowProgressDialog();
					// If the stored setting is also missing, the email falls back to an empty
					// string: with no loaded user and no stored value, Email is "".
					var model = new UpdatePasswordModel() {
						Email = _user?.Email ?? Plugin.Settings.CrossSettings.Current.GetValueOrDefault("Email", ""),
						OldPassword = txtOldPassword.Text,
						NewPassword = txtNewPassword.Text
					};
					// The progress dialog is hidden only in the success callback.
					new ServiceApi(false).UpdatePasswordAsync(model).HandleError(this).OnSucess(this, response => {
						HideProgressDialog();
						// Both fields are cleared only after the service reports success; on
						// failure the typed values stay for another try.
						txtOldPassword.Text = "";
						txtNewPassword.Text = "";
						new AlertDialog.Builder(this).SetTitle("Success").SetMessage("Password successfully updated.").SetPositiveButton("OK", (s2, e2) => { }).Show();
					});
				}
				else {
					// This path shows no progress dialog, so there is nothing to hide.
					new AlertDialog.Builder(this).SetTitle("Error").SetMessage("Both old password and new password are required.").SetPositiveButton("OK", (s2, e2) => { }).Show();
				}
			};
		}
		private void AddBackClick() {
			btnBack.Click += (sender, e) => {
				// Closes without setting a result.
				Finish();
			};
		}
	}
}
