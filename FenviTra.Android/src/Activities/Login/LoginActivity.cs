/*
 * Starts the sign-in flow: the user either checks a typed email against an account lookup or skips
 * sign-in entirely. OnCreate inflates the layout and looks up the views before any click handler
 * is attached. The email check leads to the password screen when an account exists and to
 * registration otherwise, passing the typed email under the "UserEmail" extra. Continuing without
 * sign-in leads to the editions screen. Each successful path finishes this activity.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Mobile.Extensions.Android.Extensions;
using FenviTra.Android.Activities.Password;
using FenviTra.Android.Activities.Editions;
using FenviTra.Android.Activities.Register;
using Plugin.Settings;
using Melvalio.SDK.Services;
using FenviTra.Shared.Service;
using Melvalio.Poco.Models.Users;

namespace FenviTra.Android.Activities.Login
{
    [Activity(Label = "LoginActivity")]
    public class LoginActivity : BaseActivity
    {
        private Button btnLogin { get; set; }
        private EditText txtEmail { get; set; }
        private Button btnContinue { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Login);
            this.PopulateViewProperties();
            // SetupViewBindings subscribes to Click on the button properties, so it has to run
            // after PopulateViewProperties, which comes before it here.
            SetupViewBindings();
        }

        public void SetupViewBindings()
        {
            AddLoginClickEvent();
            AddContinueClickEvent();
        }

        private void AddLoginClickEvent()
        {
            btnLogin.Click += (sender, e) =>
            {
                // lets check to see if there is an email
                if (string.IsNullOrEmpty(txtEmail.Text))
                {
                    // A null or empty email stops here with an alert. The return comes before
                    // ShowProgressDialog, so no progress dialog is left open on this path.
                    var alert = new AlertDialog.Builder(this);

                    alert.SetTitle("Login Error");
                    alert.SetMessage("An email is required to continue.");
                    alert.SetPositiveButton("OK", (senderAlert, e2) =>
                    {
                        return;
                    });

                    alert.Show();
                    return;
                }


                ShowProgressDialog();

                // check whether an account exists for this email
                var emailResponse = new AuthenticationService()
                    .CheckForAccountAsync(txtEmail.Text);

                emailResponse.HandleError(this);
                emailResponse.OnSucess(this, response =>
                {
                    HideProgressDialog();

                    var result = response.Result;

                    // Both branches forward the typed email under the "UserEmail" key, which
                    // RegisterActivity reads back in its setup. Both then call Finish, so Back
                    // from the next screen does not return here.
                    if (result.AccountExists)
                    {
                        var passwordIntent = new Intent(this, typeof(PasswordActivity));
                        passwordIntent.PutExtra("UserEmail", txtEmail.Text);
                        StartActivity(passwordIntent);
                        this.Finish();
                    }
                    else
                    {
                        var registerIntent = new Intent(this, typeof(RegisterActivity));
                        registerIntent.PutExtra("UserEmail", txtEmail.Text);
                        StartActivity(registerIntent);
                        this.Finish();
                    }
                });
            };
        }

        private void AddContinueClickEvent()
        {
            btnContinue.Click += (sender, e) =>
            {
                ShowProgressDialog();

                // The response content is never read: success alone moves on to the editions
                // screen, and Finish drops this activity from the back stack.
                var continueTask = new ServiceApi(isTest: false).ContinueWithoutLogin();

                continueTask.HandleError(this);
                continueTask.OnSucess(this, response =>
                {
                    HideProgressDialog();
                    StartActivity(typeof(EditionsActivity));
                    this.Finish();
                });
            };
        }
    }
}
