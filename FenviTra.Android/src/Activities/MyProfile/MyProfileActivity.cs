/*
 * Shows the signed-in user's name, email and marketing-updates state, with buttons to edit the
 * profile, go back or log out. OnCreate requests the user, and on success the result is stored in
 * _user and SetupView fills the labels and attaches the click handlers. Coming back from the edit
 * screen with an OK result runs the same request again, so SetupView can run more than once.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Melvalio.Poco.Models.Users;
using FenviTra.Android.Activities.EditProfile;
using FenviTra.Shared.Service;
using Mobile.Extensions.Android.Extensions;
using Android.Support.V4.Content;

namespace FenviTra.Android.Activities.MyProfile
{
    [Activity(Label = "MyProfileActivity")]
    public class MyProfileActivity : BaseActivity
    {
        MyInfoViewModel _user;
        /// <summary>
        /// This is set after the first SetupView so the click handlers are attached only once.
        /// Without it, each reload after an edit would add another handler, and one tap on edit
        /// would start the edit screen twice.
        /// </summary>
        bool _clicksAdded;

        ImageButton btnBack { get; set; }
        ImageButton btnEdit { get; set; }
        TextView lblUserName { get; set; }
        TextView lblUserEmail { get; set; }
        LinearLayout llLogout { get; set; }
        ImageView imgIsReceivingUpdates { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_my_profile);
            this.PopulateViewProperties();

            GetCurrentUser();
        }

        private void GetCurrentUser()
        {
            ShowProgressDialog(true);

            var service = new ServiceApi();
            var task = service.GetCurrentUserInfoAsync();
            task.HandleError(this);
            task.OnSucess(this, response =>
            {
                HideProgressDialog();
                _user = response.Result;

                SetupView();
            });
        }

        private void SetupView()
        {
            // String concatenation treats a null name part as empty, so a missing first name gives
            // a label that starts with a space.
            lblUserName.Text = _user.FirstName + " " + _user.LastName;
            lblUserEmail.Text = _user.Email;

            // When the preference is null, the icon keeps whatever the layout or an earlier load
            // set.
            if (_user.ShouldReceiveMarketingUpdates != null)
            {
               imgIsReceivingUpdates.SetImageResource(_user.ShouldReceiveMarketingUpdates.Value ? Resource.Drawable.accept : Resource.Drawable.remove);
            }

            if (!_clicksAdded)
            {
                AddEditClick();
                AddBackClickEvent();
                AddLogoutClick();
                _clicksAdded = true;
            }
        }

        private void AddEditClick()
        {
            btnEdit.Click += (sender, e) =>
            {
                var intent = new Intent(this, typeof(EditProfileActivity));
                // Request code 0 is the value OnActivityResult checks to know the edit screen has
                // closed.
                StartActivityForResult(intent, 0);
            };
        }

        private void AddLogoutClick()
        {
            llLogout.Click += (sender, e) =>
            {
                var builder = new AlertDialog.Builder(this);
                builder.SetTitle("Logout");
                builder.SetMessage("Are You Sure?");
                // Logout runs only after the user confirms. Cancel just closes the dialog.
                builder.SetPositiveButton("Logout", (s2, e2) => { Logout(); });
                builder.SetNegativeButton("Cancel", (s2, e2) => { });
                builder.Show();
            };
        }

        private void AddBackClickEvent()
        {
            btnBack.Click += (sender, e) =>
            {
                Finish();
            };
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Only an OK result from the edit screen triggers a reload. A cancelled edit leaves
            // the shown data as it was.
            if (requestCode == 0 && resultCode == Result.Ok)
            {
                GetCurrentUser();
            }
        }
    }
}
