/*
 * Collects names and a password for an email handed over from the sign-in screen, then registers
 * the account. The email arrives in the "UserEmail" intent extra during setup and is kept in a
 * field that feeds both the label and the register call. A local validator runs before any
 * request, and a non-empty message from it is shown in an alert without sending anything. On
 * success the email is saved in settings and the editions screen replaces this one, while the back
 * paths lead to sign-in.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Mobile.Extensions.Android.Extensions;
using FenviTra.Android.Activities.Editions;
using FenviTra.Android.Activities.Login;
using FenviTra.Shared.Helpers;
using FenviTra.Shared.Service;
using Plugin.Settings;
using Melvalio.Poco.Models.Users;

namespace FenviTra.Android.Activities.Register
{
    [Activity(Label = "RegisterActivity")]
    public class RegisterActivity : BaseActivity
    {
        /// <summary>
        /// Set once from the intent in SetupViewBindings. It is null if the extra is missing and is
        /// passed as is to validation and registration.
        /// </summary>
        private string _userEmail;

        private ImageButton btnBack { get; set; }
        private TextView lblEmail { get; set; }
        private EditText txtFirstName { get; set; }
        private EditText txtLastName { get; set; }
        private EditText txtPassword { get; set; }
        private EditText txtConfirmPassword { get; set; }
        private Switch swUpdates { get; set; }
        private Button btnRegister { get; set; }
        private ImageButton btnShowHide { get; set; }
        private Switch swReceiveUpdates { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.RegistrationView);
            this.PopulateViewProperties();
            SetupViewBindings();
        }

        private void SetupViewBindings()
        {

            // Get some information from the Intent
            _userEmail = Intent.GetStringExtra("UserEmail");

            // A missing or empty extra shows an empty label.
            lblEmail.Text = (!string.IsNullOrEmpty(_userEmail)) ? _userEmail : "";

            AddBackClickEvent();
            AddRegisterClickEvent();
            AddShowHideClickEvent();
        }

        /// <summary>
        /// Tracks what the next tap does: true means the password is currently masked and the next
        /// tap reveals it.
        /// </summary>
        bool _show = true;
        
        private void AddShowHideClickEvent()
        {
            btnShowHide.Click += (sender, e) =>
              {

                  if (_show == true)
                  {
                      txtPassword.InputType = global::Android.Text.InputTypes.ClassText | global::Android.Text.InputTypes.TextVariationVisiblePassword;
                      // The icon switches to the hide action, so it always shows what the next tap
                      // will do.
                      btnShowHide.SetImageResource(Resource.Drawable.action_hide_password);
                      // Show Password here
                      _show = false;
                  }
                  else
                  {
                      // Masking needs the text class combined with the password variation, as the
                      // visible variation does in the other branch.
                      txtPassword.InputType = global::Android.Text.InputTypes.ClassText | global::Android.Text.InputTypes.TextVariationPassword;
                      btnShowHide.SetImageResource(Resource.Drawable.action_show_password);
                      // hide password here
                      _show = true;
                  }
              };
        }
        private void AddRegisterClickEvent()
        {
            btnRegister.Click += (sender, e) =>
              {
                  // The progress dialog opens before validation, so the failure branch below has
                  // to hide it again.
                  ShowProgressDialog();
                  var validation = Validator.IsRegistrationValid(_userEmail, txtFirstName.Text, txtLastName.Text, txtPassword.Text);

                  // A null or empty validator result means the input passed; any other string is
                  // treated as the message to show.
                  if (string.IsNullOrEmpty(validation))
                  {
                      // The server checks that the confirmation matches the password.
                      var registerTask = new ServiceApi(isTest: false).Register(_userEmail, txtFirstName.Text, txtLastName.Text,
                          txtPassword.Text, txtConfirmPassword.Text, swReceiveUpdates.Checked);

                      registerTask.HandleError(this);
                      registerTask.OnSucess(this, response =>
                              {
                                  HideProgressDialog();
                                  // The email is stored under "Email" only after a successful
                                  // response, so a failed registration leaves any saved email
                                  // untouched.
                                  CrossSettings.Current.AddOrUpdateValue("Email", _userEmail);
                                  StartActivity(typeof(EditionsActivity));
                                  this.Finish();
                              });

                  }
                  else
                  {
                      HideProgressDialog();
                      var alert = new AlertDialog.Builder(this);

                      alert.SetTitle("Error");
                      alert.SetMessage(validation);
                      alert.SetPositiveButton("OK", (senderAlert, e2) =>
                      {
                          return;
                      });

                      alert.Show();
                  }
              };
          
        }

        private void AddBackClickEvent()
        {
            btnBack.Click += (sender, e) =>
            {
                // Finish only takes effect after the handler returns, so the StartActivity call
                // after it still launches sign-in.
                this.Finish();
                // Start login now
                StartActivity(typeof(LoginActivity));
            };
        }

        public override void OnBackPressed()
        {
            // The "Registering" flag defaults to false. Only when it is true does Back open the
            // sign-in screen; otherwise this activity simply closes.
            var _isRegistering = CrossSettings.Current.GetValueOrDefault("Registering", false);

            if (_isRegistering == true)
            {
                this.Finish();
                // Start login now
                StartActivity(typeof(LoginActivity));

            }
            else
            {
                this.Finish();
            }



        }


    }
}
