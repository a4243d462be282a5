/*
 * Shows the cover layout and starts the main activity each time the start button is tapped,
 * without finishing this one.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

using Mobile.Extensions.Android.Extensions;

using Plugin.CurrentActivity;
using FenviTra.Shared;
using FenviTra.Android.Activities.CoverPage;

namespace FenviTra.Android.Activities.CoverPage
{
    [Activity(Label = "CoverPageActivity")]
    public class CoverPageActivity : BaseActivity
    {
        global::Android.Widget.Button btnStart { get; set; }
        protected override void OnCreate(global::Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.act_cover_page);
            this.PopulateViewProperties<CoverPageActivity>();

            // Registered after the view properties are populated, because btnStart has no value
            // before that.
            btnStart.Click += (sender, e) => 
            {
                StartActivity(typeof(MainActivity));
            };
        }
    }
}
