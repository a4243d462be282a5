/*
 * Shows two switches and keeps the register button enabled only while both are on; otherwise the
 * button is disabled and its parent's background is dimmed. The same check runs once at start, so
 * the first screen state matches the switches, and again on every toggle of either switch. The
 * back button closes the screen.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Mobile.Extensions.Android;
using Mobile.Extensions.Android.Extensions;

using Plugin.CurrentActivity;
using FenviTra.Shared;
using FenviTra.Shared.Service;
using Plugin.Settings;

namespace FenviTra.Android.Activities.Accept
{
    [Activity(Label = "AcceptActivity")]
    public class AcceptActivity : BaseActivity
    {
        /// <summary>
        /// Read from the launching intent's IsRegistering extra; false when the extra is absent.
        /// </summary>
        bool _isRegistering;

        ImageButton btnBack { get; set; }
        Switch swAccept1 { get; set; }
        Switch swAccept2 { get; set; }
        Button btnRegister { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.act_accept);
            this.PopulateViewProperties<AcceptActivity>();

            SetupViewBindings();
        }

        private void SetupViewBindings()
        {
            _isRegistering = Intent.GetBooleanExtra("IsRegistering", false);
            CheckAcceptance();

            swAccept1.CheckedChange += (sender, e) =>
            {
                CheckAcceptance();
            };
            swAccept2.CheckedChange += (sender, e) =>
            {
                CheckAcceptance();
            };

            AddBackClickEvent();
        }

        private void CheckAcceptance()
        {
            // Both branches use the same red and differ only in alpha: 255 is fully opaque, and
            // 153 of 255 is about 60% opacity. The button's parent must be a RelativeLayout, or
            // the as-cast yields null.
            if(swAccept1.Checked && swAccept2.Checked)
            {
                ((btnRegister.Parent as RelativeLayout)).SetBackgroundColor(new global::Android.Graphics.Color(210, 38, 48, 255));
                btnRegister.Enabled = true;
            }
            else
            {
                ((btnRegister.Parent as RelativeLayout)).SetBackgroundColor(new global::Android.Graphics.Color(210, 38, 48, 153));
                btnRegister.Enabled = false;
            }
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
