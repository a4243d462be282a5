/*
 * Handles the second login step: it shows the email passed in under the UserEmail extra, takes a
 * password, signs in and then opens the editions list. It also offers a forgot-password dialog
 * that sends a reset request for an entered email, a button that toggles whether the password is
 * masked, and a back button that returns to the login screen. The _userEmail value read in
 * OnCreate is shared by the login request, the saved Email setting and the prefilled reset dialog.
 */
using Android.App;
using Android.OS;
using Android.Text;
using Android.Widget;
using FenviTra.Shared.Service;
using Mobile.Extensions.Android.Extensions;
using Plugin.Settings;

namespace FenviTra.Android.Activities.Password
{
    [Activity(Label = "PasswordActivity")]
    public class PasswordActivity : BaseActivity
    {
        string _userEmail;
        /// <summary>
        /// True means the next toggle click switches the field to visible text.
        /// </summary>
        bool _show = true;

        Button btnForgotPassword { get; set; }
        TextView lblUserEmail { get; set; }
        Button btnLogin { get; set; }
        EditText txtPassword { get; set; }
        ImageButton btnBack { get; set; }
        ImageButton btnShowHide { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_password);
            this.PopulateViewProperties();

            _userEmail = Intent.GetStringExtra("UserEmail");
            lblUserEmail.Text = _userEmail;

            AddForgotPasswordClickEvent();
            AddLoginClickEvent();
            AddBackClickEvent();
            AddShowHideClick();
        }

        private void AddLoginClickEvent()
        {
            btnLogin.Click += (sender, e) =>
            {
                // Only an empty field is rejected here. Any other check on the password is left to
                // the login request.
                if (string.IsNullOrEmpty(txtPassword.Text))
                {
                    var builder = new AlertDialog.Builder(this);
                    builder.SetTitle("Error");
                    builder.SetMessage("A password is required to login.");
                    builder.SetPositiveButton("OK", (s2, e2) =>
                    {

                    });
                    builder.Show();
                    return;
                }

                // The dialog is hidden in the success path, and failures go through HandleError.
                ShowProgressDialog(true);

                var service = new ServiceApi();
                var task = service.Login(_userEmail, txtPassword.Text);

                task.HandleError(this);
                task.OnSucess(this, response =>
                {
                    this.HideProgressDialog();

                    // The email is saved only after a successful login. The activity then
                    // finishes, so pressing back on the editions list does not return to this
                    // step.
                    CrossSettings.Current.AddOrUpdateValue("Email", _userEmail);

                    StartActivity(typeof(Editions.EditionsActivity));
                    Finish();
                });
            };
        }

        private void AddForgotPasswordClickEvent()
        {
            btnForgotPassword.Click += (sender, e) =>
            {
                // A new dialog view is inflated on each click, so its handlers and text belong to
                // that one dialog.
                var view = LayoutInflater.Inflate(Resource.Layout.dialog_forgot_password, null);
                var dialog = new AlertDialog.Builder(this).SetView(view).Create();

                // The email field is prefilled when an email was passed in, and the user can still
                // change it before submitting.
                if (!string.IsNullOrEmpty(_userEmail))
                {
                    view.FindViewById<EditText>(Resource.Id.txtEmail).Text = _userEmail;
                }

                view.FindViewById<Button>(Resource.Id.btnCancel).Click += (sender2, e2) =>
                {
                    dialog.Dismiss();
                };

                view.FindViewById<Button>(Resource.Id.btnSubmit).Click += (sender2, e2) =>
                {
                    // An empty field keeps the dialog open and shows an error. The value in the
                    // field at submit time, not _userEmail, is what gets sent.
                    if (string.IsNullOrEmpty(view.FindViewById<EditText>(Resource.Id.txtEmail).Text))
                    {
                        new AlertDialog.Builder(this)
                           .SetTitle("Error")
                           .SetMessage("An email is required.")
                           .SetPositiveButton("OK", (s3, e3) =>
                           {
                           })
                           .Show();
                        return;
                    }

                    // The dialog closes before the request starts.
                    dialog.Dismiss();

                    var service = new ServiceApi();
                    var task = service.ForgotPassword(view.FindViewById<EditText>(Resource.Id.txtEmail).Text);
                    task.HandleError(this);
                    // The continuation runs only when the request succeeded; a failure shows its
                    // error instead of "Email Sent".
                    task.ContinueWith(task =>
                    {
                        RunOnUiThread(() =>
                        {
                            HideProgressDialog();
                            new AlertDialog.Builder(this)
                               .SetTitle("Email Sent")
                               .SetMessage("A password reset request email has been sent to you.")
                               .SetPositiveButton("OK", (sender3, e3) =>
                               {
                               })
                               .Show();
                        });
                    }, System.Threading.Tasks.TaskContinuationOptions.OnlyOnRanToCompletion);
                };

                dialog.Show();
            };
        }

        private void AddShowHideClick()
        {
            btnShowHide.Click += (sender, e) =>
            {
                if (_show)
                {
                    // The visible variation shows the characters, and the icon switches to hide so
                    // the next tap masks them again.
                    txtPassword.InputType = InputTypes.ClassText | InputTypes.TextVariationVisiblePassword;
                    btnShowHide.SetImageResource(Resource.Drawable.hide);
                    _show = false;
                }
                else
                {
                    // ClassText has to be combined with the password variation, otherwise the
                    // field does not mask its input; the visible variation needs it too.
                    txtPassword.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
                    btnShowHide.SetImageResource(Resource.Drawable.visible);
                    _show = true;
                }
            };
        }

        private void AddBackClickEvent()
        {
            btnBack.Click += (sender, e) =>
            {
                Finish();
                // The login screen is started again after this one finishes, rather than relying
                // on back to reach it.
                StartActivity(typeof(Login.LoginActivity));
            };
        }
    }
}
