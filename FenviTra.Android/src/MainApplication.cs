/*
 * Sets up process-wide services when the app starts: push notifications, unauthorized handling for
 * the service API, the sign-on SDK, a Picasso instance that downloads through one HttpClient,
 * rating prompts, and the error text used by task extensions. Lifecycle callbacks record the
 * current activity, because the rating and push-click handlers run outside any screen and need a
 * live activity to show dialogs or start screens. The push handlers reach MainActivity through its
 * static Instance and through the GoToNotifications extra.
 */
using System.Net.Http;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using FenviTra.Shared.Service;
using Mobile.Extensions.Android.Extensions;
using Plugin.CurrentActivity;
using Plugin.PushNotifications;
using Plugin.Settings;
using Square.Picasso;
using Obnolia.Extensions;
using System.IO;
using Melvalio.SDK.Configuration;
using Notifications.SDK.Exceptions;
using Melvalio.Poco.Exceptions;
using Melvalio.Shared.Helpers;
using FenviTra.Shared.Models;
using Plugin.PushNotifications.Abstractions;
using Android.Support.V4.Content;
using FenviTra.Android.Activities.Login;


namespace FenviTra.Android
{
    [Application]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks, IDownloader
    {
        /// <summary>
        /// The Xamarin runtime needs this constructor to wrap the Java-created application object.
        /// </summary>
        public MainApplication(System.IntPtr handle, JniHandleOwnership transfer)
           : base(handle, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();

            // Registered before the rest of the setup, so the current activity is tracked from the
            // first activity created.
            RegisterActivityLifecycleCallbacks(this);

            ConfigurePushNotifications();
            ConfigureServiceApi();
            ConfigureSSO();
            ConfigurePicasso();
            ConfigureRatingHelper();
            SetupExceptions();
        }

        private void ConfigureRatingHelper()
        {
            // The store link is built from the running package name, so it opens this app's own
            // store page.
            RatingHelper.GoToStorePage += (sender, e) =>
            {
                var activity = CrossCurrentActivity.Current.Activity;

                // Only created, started and resumed events update the tracked activity, so it can
                // point to one that is finishing or destroyed. Such an activity is skipped.
                if (activity == null || activity.IsDestroyed || activity.IsFinishing)
                    return;

                activity.StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse("market://details?id=" + activity.PackageName)));
            };

            RatingHelper.ShowRatingModal += (s2, e2) =>
            {
                // Each prompt uses a fresh helper. The dialog cannot be cancelled, so it closes
                // only through one of the three choices.
                var helper = new RatingHelper();
                var activity = CrossCurrentActivity.Current.Activity;

                if (activity == null || activity.IsDestroyed || activity.IsFinishing)
                    return;

                new AlertDialog.Builder(activity).SetTitle("Rate this app")
                                                 .SetMessage(RatingHelper.RatingMessage)
                                                 .SetNegativeButton(RatingHelper.DontRateButton, (sender, e) =>
                                                 {
                                                     helper.NeverRate();
                                                 })
                                                 .SetNeutralButton(RatingHelper.RemindMeLaterButton, (sender, e) =>
                                                 {
                                                     helper.RemdinMeLater();
                                                 })
                                                 .SetPositiveButton(RatingHelper.RateNowButton, (sender, e) =>
                                                 {
                                                     helper.RateNow();
                                                 })
                                                 .SetCancelable(false)
                                                 .Show();
            };

            // Counts this launch only after both handlers above are attached.
            new RatingHelper().RecordAppLaunch();
        }

        private void ConfigurePicasso()
        {
            // The app passes itself as Picasso's downloader, so image requests go through Load
            // below. The singleton must be set before the default instance is first used, which is
            // why this runs at startup.
            var customPicasso = new Picasso.Builder(this).Downloader(this).Build();

            Picasso.SetSingletonInstance(customPicasso);
        }

        private void ConfigureSSO()
        {
            // Environment and client id come from ServiceApiBase, so the sign-on SDK and the
            // service API share the same settings.
            MelvalioSdkConfiguration.Configure(env: ServiceApiBase.Environment,
                                              clientId: ServiceApiBase.ClientId,
                                              loggingOn: true);

            
        }

        void ConfigurePushNotifications()
        {
            // Registers one channel and the app icon for shown notifications, and gives every
            // device the default tag.
            var configOptions = new PushNotificationConfigurationOptionsBuilder()
                .AddChannel("FenviTraChannelId", "FenviTra")
                .AddPushNotificationDrawable(Resource.Drawable.icon)
                .AddConnectionStrings("fenvitraprod", "Endpoint=sb://YOUR_NAMESPACE.servicebus.windows.net/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=YOUR_SHARED_ACCESS_KEY")
                .AddDefaultTags(new[] { "fenvitra" })
                .Build();

            CrossPushNotifications.Current.Configure(configOptions);

            CrossPushNotifications.Current.PushNotificationReceived += (sender, e) =>
            {
                // Refreshes the unread badge when the main screen exists, then shows the push as a
                // local notification.
                MainActivity.Instance?.GetNotifications();

                CrossPushNotifications.Current.ShowLocalNotification(e);
            };

            CrossPushNotifications.Current.PushNotificationClicked += (sender, e) =>
            {
                var activity = CrossCurrentActivity.Current.Activity;
                // With no live activity, the main screen is rebuilt through a task stack.
                // Otherwise it is relaunched. Both carry the GoToNotifications extra, which
                // MenuItemClick reads.
                if (activity == null || activity.IsDestroyed)
                {
                    var stackBuilder = TaskStackBuilder.Create(Application.Context);
                    // Adds the parent screens declared for MainActivity, so back navigation from
                    // it has somewhere to go.
                    stackBuilder.AddParentStack(Java.Lang.Class.FromType(typeof(MainActivity)));

                    var fragmentIntent = new Intent(Application.Context, typeof(MainActivity));
                    fragmentIntent.PutExtra("GoToNotifications", true);
                    stackBuilder.AddNextIntent(fragmentIntent);

                    stackBuilder.StartActivities();
                    return;
                }

                var intent = new Intent(activity, typeof(MainActivity));
                intent.PutExtra("GoToNotifications", true);
                activity.StartActivity(intent);
            };
        }

        public void ConfigureServiceApi()
        {
            new Notifications.SDK.Configuration.NotificationsConfiguration(ServiceApiBase.PortalURL);

            // On an unauthorized response, every stored setting is cleared, including the caliber
            // saved from links. Push registration is dropped before the login screen starts.
            ServiceApiBase.Unauthorized += (sender, e) =>
            {
                CrossSettings.Current.Clear();

                CrossPushNotifications.Current.Unregister();

                //Navigate to login screen
                var intent = new Intent(Application.Context, typeof(LoginActivity));
                // ClearTask removes every screen in the task, so back cannot return to signed-in
                // content. NewTask is needed because the start comes from the application context.
                intent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                StartActivity(intent);
            };
        }

        private void SetupExceptions()
        {
            // Picks the message shown for a failed task, in this order: the sign-on SDK
            // exception's readable message, then the notification SDK exception's readable
            // message, then the task status when there is no exception, then the outer message
            // when nothing is wrapped. Example: a cancelled task with no exception yields
            // "Canceled".
            TaskExtensions.GetErrorText = (task) =>
            {
                string error = "";

                if (task?.Exception?.InnerException is MelvalioException ex)
                    error = ex?.HumanReadableMessage;
                else if (task?.Exception?.InnerException is NotificationException nex)
                    error = nex?.HumanReadableMessage;
                else if (task.Exception == null)
                    error = task.Status.ToString();
                else if (task.Exception?.InnerException == null)
                    error = task.Exception.Message;

                // An SDK exception with no readable message falls back to the inner message.
                if (string.IsNullOrEmpty(error))
                    error = task.Exception.InnerException.Message;

                return error;
            };


        }

        public override void OnTerminate()
        {
            base.OnTerminate();
            UnregisterActivityLifecycleCallbacks(this);
        }

        /// <summary>
        /// Created, started and resumed each set the tracked activity, so the most recently active
        /// screen wins. The other callbacks leave it untouched.
        /// </summary>
        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityDestroyed(Activity activity)
        {

        }

        public void OnActivityPaused(Activity activity)
        {

        }

        public void OnActivityResumed(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {

        }

        public void OnActivityStarted(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityStopped(Activity activity)
        {

        }

        /// <summary>
        /// One client serves every image load, so its connections are reused.
        /// </summary>
        static readonly HttpClient _imageClient = new HttpClient();

        /// <summary>
        /// Picasso calls Load for each network image and expects the stream back directly, so the
        /// async request is run to completion here. The response marks the data as not from cache
        /// and gives a content length of 0.
        /// </summary>
        public DownloaderResponse Load(global::Android.Net.Uri uri, int networkPolicy)
        {
            var stream = Obnolia.Extensions.AsyncTask.RunSync(() => _imageClient.GetStreamAsync(uri.ToString()));
            return new DownloaderResponse(stream, false, 0);
        }

        /// <summary>
        /// Nothing is released here, because the image client is static and shared by every load.
        /// </summary>
        public void Shutdown()
        {
        }
    }
}
