using System.Globalization;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using FenviTra.Android.Activities.Login;
using Mobile.Extensions.Android.Activities;
using Mobile.Extensions.Android.Extensions;
using Plugin.PushNotifications;
using Plugin.Settings;
namespace FenviTra.Android.Activities
{
    [Activity(Label = "BaseActivity")]
    public class BaseActivity : ExtensionsBaseActivity
    {
        /// <summary>
        /// Sets the shared font and en-US culture for every activity that derives from this one.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Custom FOnt
            ActivityExtensions.CustomTypeface = Typeface.CreateFromAsset(Assets, "Avenir-Book.ttf");

            // Set Culture Default
            var cultureInfo = new CultureInfo("en-US");
            // Forces en-US as the default for threads, so number and text formatting does not
            // follow the device locale.
            CultureInfo.DefaultThreadCurrentCulture = cultureInfo;
        }

        /// <summary>
        /// Logs the User out and cloears session.
        /// </summary>
        public void Logout()
        {
            // Unregister device notifications
            CrossPushNotifications.Current.Unregister();

            // Clear User Session
            CrossSettings.Current.Clear();

            // Go back to Login Activity, as a new task that clears the signed-out screens
            var intent = new Intent(this, typeof(LoginActivity));
            intent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
            StartActivity(intent);
            Finish();
        }

        /// <summary>
        /// Alerts discard changes
        /// </summary>
        public void AlertUnsavedChanges()
        {
            new AlertDialog.Builder(this)
                .SetTitle("Unsaved Changes")
                .SetMessage("You have unsaved changes, do you want to discard them?")
                .SetPositiveButton("Discard", (s1, e1) =>
                {
                    // Discarding only closes the activity; nothing is saved.
                    Finish();
                })
                .SetNegativeButton("Cancel", (s1, e1) =>
                {
                    // Don't do anything
                })
                .Show();
        }
    }
}
