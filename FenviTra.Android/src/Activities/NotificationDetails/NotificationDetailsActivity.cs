/*
 * Shows one push notification that arrives as JSON under the Notification intent extra, with its
 * title, message, an optional picture and an optional link button. OnCreate deserializes the
 * notification before calling SetupView, which reads it. The pictureUrl and url keys in MetaData
 * decide which optional parts are shown.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using FenviTra.Shared.Models;
using Mobile.Extensions.Android.Extensions;
using Newtonsoft.Json;
using Square.Picasso;

namespace FenviTra.Android.Activities.NotificationDetails
{
    [Activity(Label = "NotificationDetailsActivity")]
    public class NotificationDetailsActivity : BaseActivity
    {
        PushNotification _notification;

        ImageView imgPhoto { get; set; }
        TextView lblTitle { get; set; }
        TextView lblMessage { get; set; }
        Button btnLink { get; set; }
        ImageButton btnBack { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_notification_details);
            this.PopulateViewProperties();

            // SetupView reads MetaData from this result, so the extra has to hold a serialized
            // PushNotification with MetaData present.
            _notification = JsonConvert.DeserializeObject<PushNotification>(Intent.GetStringExtra("Notification"));

            SetupView();

            AddBackButtonClick();
        }

        private void SetupView()
        {
            if (_notification.MetaData.ContainsKey("pictureUrl"))
            {
                imgPhoto.Visibility = ViewStates.Visible;
                Picasso.With(this).Load(_notification.MetaData["pictureUrl"]).Into(imgPhoto);
            }
            else
            {
                // Gone removes the image's space, so the title moves up when there is no picture.
                imgPhoto.Visibility = ViewStates.Gone;
            }

            lblTitle.Text = _notification.Title;
            lblMessage.Text = _notification.Message;

            if (_notification.MetaData.ContainsKey("url"))
            {
                btnLink.Visibility = ViewStates.Visible;
                // This handler is attached inside SetupView, which OnCreate calls once, so the
                // button gets a single handler.
                btnLink.Click += (sender, e) =>
                {
                    var intent = new Intent(Intent.ActionView);
                    // The url value is opened by whichever app handles an ActionView for it.
                    intent.SetData(Uri.Parse(_notification.MetaData["url"]));
                    StartActivity(intent);
                };
            }
            else
            {
                btnLink.Visibility = ViewStates.Gone;
            }
        }

        private void AddBackButtonClick()
        {
            btnBack.Click += (sender, e) =>
            {
                Finish();
            };
        }
    }
}
