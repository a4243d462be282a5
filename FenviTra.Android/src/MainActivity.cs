/*
 * Hosts the main screen: a side menu fragment, a bottom button bar and one content container whose
 * fragments are swapped through the back stack. Taps on the menu, the home screen, the bottom
 * buttons and the More dialog all end in a fragment replace on flContainer. Most of them go
 * through MenuItemClick, which also handles launch links and the notification extra. The unread
 * notification count is fetched from the service and kept in _notificationCount, which is shared
 * with each new home fragment and the More dialog. OnCreate must set the content view and bind the
 * view properties before SetupViewBindings attaches handlers.
 */
using System.Linq;
using System.Net.Http;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using FenviTra.Android.Activities;
using FenviTra.Android.Fragments.Base;
using FenviTra.Android.Fragments.BulletListing;
using FenviTra.Android.Fragments.Errata;
using FenviTra.Android.Fragments.Favorites;
using FenviTra.Android.Fragments.Home;
using FenviTra.Android.Fragments.Menu;
using FenviTra.Android.Fragments.MyAccount;
using FenviTra.Android.Fragments.Notes;
using FenviTra.Android.Fragments.Notifications;
using FenviTra.Android.Fragments.PdfViewer;
using FenviTra.Android.Fragments.RangeLog;
using FenviTra.Android.Fragments.ReloadingOverview;
using FenviTra.Poco.Models;
using FenviTra.Shared.Service;
using Mobile.Extensions.Android.Extensions;
using Plugin.Settings;
using Plugin.VersionTracking;
using Android.Support.V4.Content;
using Android.Content.PM;
using Android.Graphics;
using Plugin.CurrentActivity;
using System;
using Android.Support.V4.Widget;
using FenviTra.Shared.Models;
using Melvalio.Shared.Helpers;
using Environment = System.Environment;

namespace FenviTra.Android
{
    /// <summary>
    /// Handling screen size and orientation changes in-place keeps the activity and its fragment
    /// back stack from being recreated on rotation. The intent filter lets "fenvitra:" links open
    /// this screen, which is how reloading data arrives by link.
    /// </summary>
    [Activity(Label = "MainActivity", ConfigurationChanges = global::Android.Content.PM.ConfigChanges.ScreenSize | global::Android.Content.PM.ConfigChanges.Orientation)]
    [IntentFilter(new string[] { "android.intent.action.VIEW" },
                      Categories = new string[] { "android.intent.category.BROWSABLE", "android.intent.category.DEFAULT" },
                      DataScheme = "fenvitra")]
    public class MainActivity : BaseActivity
    {
        // Set in OnCreate so code outside the activity, such as the push handler in
        // MainApplication, can reach the latest instance. It is null until the first OnCreate,
        // which is why callers use ?.
        public static MainActivity Instance;

        // Kept so OnResume can ask the menu to refresh. It is null until SetupViewBindings creates
        // it.
        private MenuFragment menuFragment;
        // Holds the unread notification count from the last successful fetch. It is 0 before any
        // fetch and stays unchanged while the user is not logged in.
        private int _notificationCount;

        // dlDrawer is used with ?., so drawer closing is skipped when it is null.
        public DrawerLayout dlDrawer { get; set; }
        public FrameLayout flMenuContainer { get; set; }

        private ImageButton btnLog { get; set; }
        private ImageButton btnNotes { get; set; }
        private ImageButton btnHome { get; set; }
        private ImageButton btnFavorites { get; set; }
        private ImageButton btnMore { get; set; }

        // GetNotifications switches this badge between Visible and Invisible, so its layout space
        // is always kept.
        private RelativeLayout rlNotificationLight { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Must come before SetContentView, because Android rejects window features requested
            // after content is added.
            RequestWindowFeature(global::Android.Views.WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.MainActivityLayout);
            // Has to run after SetContentView and before SetupViewBindings, which attaches click
            // handlers to the button properties.
            this.PopulateViewProperties();

            Instance = this;

            SetupViewBindings();
        }

        private void SetupViewBindings()
        {
            // The menu fragment is added once and without AddToBackStack, so back presses never
            // remove it. Its item taps route through MenuItemClick.
            menuFragment = new MenuFragment();
            menuFragment.MenuItemClick = MenuItemClick;
            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            transaction.Add(Resource.Id.flMenu, menuFragment);
            transaction.Commit();

            AddLogClickEvent();
            AddNotesClickEvent();
            AddHomeClickEvent();
            AddFavoritesClickEvent();
            AddMoreClickEvent();
            // Starts the unread count fetch early, so the badge and later home fragments can use
            // the count.
            GetNotifications();

            // A launch link with a non-empty caliberId opens the reloading overview for that
            // caliber. Every other launch, including a link whose query cannot be read, opens
            // home. Example: caliberId=42 stores "42" under the CaliberId setting and calls
            // MenuItemClick("ReloadingData", "42"), so the fragment receives SectionId "42".
            var intent = this.Intent;
            var data = intent?.Data;

            if (data != null)
            {
                try
                {
                    if (!string.IsNullOrEmpty(data.GetQueryParameter("caliberId")))
                    {
                        var caliberId = data.GetQueryParameter("caliberId");
                        CrossSettings.Current.AddOrUpdateValue("CaliberId", caliberId);
                        MenuItemClick("ReloadingData", caliberId);
                    }
                    else
                    {
                        MenuItemClick("", "");
                    }
                }
                catch
                {
                    MenuItemClick("", "");
                }
            }
            else
            {
                MenuItemClick("", "");
            }

            new RatingHelper().CheckShouldShowRating();
        }

        // Every content screen is added with AddToBackStack and the menu fragment is not, so the
        // count equals the number of content screens. Example: Home then Notes gives 2, so back
        // pops to Home. Back again sees 1 and finishes the activity instead of leaving an empty
        // container.
        public override void OnBackPressed()
        {
            if (FragmentManager.BackStackEntryCount > 1)
            {
                FragmentManager.PopBackStack();
                return;
            }
            else if (FragmentManager.BackStackEntryCount == 1)
            {
                this.Finish();
            }
        }

        // Routes the menu, the home screen and launch links. type picks the fragment, id travels
        // as the SectionId argument, and the back stack entry is named after type. "Close" only
        // shuts the drawer. An empty or unknown type builds a new home fragment in its own
        // transaction. The drawer is closed on every call.
        public void MenuItemClick(string type, string id)
        {
            BaseFragment fragment = null;
            Bundle bundle = new Bundle();
            bundle.PutString("SectionId", id);

            switch (type)
            {
                case "Pdf":
                case "EmbeddedPdf":
                    fragment = new PdfViewerFragment();
                    break;

                case "PdfCollection":

                    // Collections carry the id twice, as SectionId and PdfId, to the same viewer
                    // fragment.
                    bundle.PutString("PdfId", id);

                    fragment = new PdfViewerFragment();
                    break;

                case "BulletGuide":
                    fragment = new BulletListingFragment();
                    break;

                case "ReloadingData":
                    fragment = new ReloadingOverviewFragment();
                    break;

                case "Close":
                    dlDrawer?.CloseDrawer(flMenuContainer);
                    break;

                // Also reached with "" from launch routing. The home fragment gets this method as
                // its callback and the unread count as it stands at this moment.
                default:
                    var homeFragment = new HomeFragment();
                    homeFragment.MenuItemClick = MenuItemClick;
                    homeFragment.NotificationCount = _notificationCount;
                    FragmentManager.BeginTransaction()
                                   .AddToBackStack("Home")
                                   .Replace(Resource.Id.flContainer, homeFragment)
                                   .Commit();
                    break;
            }

            // Only the branches that set fragment reach this block. The home branch has already
            // committed its own transaction, and "Close" adds nothing.
            if(fragment != null)
            {
                fragment.Arguments = bundle;
                FragmentManager.BeginTransaction()
                               .AddToBackStack(type)
                               .Replace(Resource.Id.flContainer, fragment)
                               .Commit();
            }

            dlDrawer?.CloseDrawer(flMenuContainer);

            // The launching intent's extra is used once, by the first routing call.
            if (Intent.GetBooleanExtra("GoToNotifications", false))
            {
                Intent.RemoveExtra("GoToNotifications");
                GoToNotifications();
            }
        }

        // Fetches the section and hands the result to LoadPdf. The progress dialog is hidden in
        // the success callback, and failures are passed to HandleError.
        private void OpenPdf(string id)
        {
            ShowProgressDialog(true);

            var task = new ServiceApi(false).GetSection(id);

            task.HandleError(this, true);
            task.OnSucess(this, (response) => {
                HideProgressDialog();
                LoadPdf(response.Result);
            });
        }

        // Opens a section's PDF in an external viewer. It downloads the file only when no copy
        // named after PdfBlob exists in the personal folder, so later opens reuse the stored file.
        private async void LoadPdf(SectionViewModel pdf)
        {
            using var client = new HttpClient();
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var fileName = pdf.PdfBlob;
            var fullPath = System.IO.Path.Combine(folder, fileName);

            if (!System.IO.File.Exists(fullPath))
            {
                // CreateDirectory returns without error when the folder already exists.
                System.IO.Directory.CreateDirectory(folder);

                try
                {
                    // If the download fails, the error is logged and shown, and no viewer is opened.
                    var bytes = await client.GetByteArrayAsync(pdf.PdfUrl);
                    System.IO.File.WriteAllBytes(fullPath, bytes);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    Toast.MakeText(this, "Unable to download the PDF", ToastLength.Long).Show();
                    return;
                }
            }

            global::Android.Net.Uri pdfUri;
            var intent = new Intent(Intent.ActionView);

            // Before Android 7.0 a plain file URI can be handed to another app, but from 7.0 on
            // that throws. So newer versions use a FileProvider content URI with a read grant. The
            // authority string must match the one declared for the provider.
            if (Build.VERSION.SdkInt < BuildVersionCodes.N)
            {
                pdfUri = global::Android.Net.Uri.FromFile(new Java.IO.File(fullPath));
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearWhenTaskReset);
            }
            else
            {
                pdfUri = FileProvider.GetUriForFile(this, "com.obnolia.fenvitra.provider", new Java.IO.File(fullPath));
                intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            }

            intent.SetDataAndType(pdfUri, "application/pdf");

            try
            {
                StartActivity(intent);
            }
            catch (Exception)
            {
                Toast.MakeText(this, "No PDF Reader Application avaiable to view PDF", ToastLength.Long).Show();
            }
        }

        // Each bottom button closes the drawer and pushes its screen with a back stack entry named
        // after it. Repeated taps push repeated entries.
        private void AddLogClickEvent()
        {
            btnLog.Click += (sender, e) => {
                CloseDrawer();
                var rangeLogFragment = new RangeLogFragment();
                FragmentManager.BeginTransaction()
                               .AddToBackStack("RangeLog")
                               .Replace(Resource.Id.flContainer, rangeLogFragment)
                               .Commit();
            };
        }

        private void AddNotesClickEvent()
        {
            btnNotes.Click += (sender, e) => {
                CloseDrawer();
                var notesFragment = new NotesFragment();
                FragmentManager.BeginTransaction()
                               .AddToBackStack("Notes")
                               .Replace(Resource.Id.flContainer, notesFragment)
                               .Commit();
            };
        }

        private void AddHomeClickEvent()
        {
            // Builds home the same way as MenuItemClick's default branch, so both keep the router
            // callback and the current count.
            btnHome.Click += (sender, e) => {
                CloseDrawer();
                var homeFragment = new HomeFragment();
                homeFragment.MenuItemClick = MenuItemClick;
                homeFragment.NotificationCount = _notificationCount;

                FragmentManager.BeginTransaction()
                               .AddToBackStack("Home")
                               .Replace(Resource.Id.flContainer, homeFragment)
                               .Commit();
            };
        }

        private void AddFavoritesClickEvent()
        {
            btnFavorites.Click += (sender, e) => {
                CloseDrawer();
                var favoritesFragment = new FavoritesFragment();
                FragmentManager.BeginTransaction()
                               .AddToBackStack("Favorites")
                               .Replace(Resource.Id.flContainer, favoritesFragment)
                               .Commit();
            };
        }

        private void AddMoreClickEvent()
        {
            // The More dialog is inflated anew on each tap. All handlers below belong to that one
            // dialog instance and capture it for Dismiss.
            btnMore.Click += (sender, e) => {

                CloseDrawer();

                var moreView = LayoutInflater.Inflate(Resource.Layout.More, null);
                (moreView as ViewGroup).SetViewFont();
                
                var dialog = new AlertDialog.Builder(this)
                                            .SetView(moreView)
                                            .Create();

                // A transparent window background lets the layout's own shape show. Outside taps
                // are ignored, so the dialog closes only through its rows or btnClose.
                dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                dialog.SetCanceledOnTouchOutside(false);

                // The account row reads Logout for a registered user and Login otherwise. The same
                // check decides what the account and logout rows do below.
                if (ServiceApi.RegisteredUser())
                {
                    moreView.FindViewById<TextView>(Resource.Id.lblTitle).Text = "Logout";
                    moreView.FindViewById<ImageView>(Resource.Id.imgAccount).SetImageResource(Resource.Drawable.BottomNavigationLogoutIcon);
                }
                else
                {
                    moreView.FindViewById<TextView>(Resource.Id.lblTitle).Text = "Login";
                    moreView.FindViewById<ImageView>(Resource.Id.imgAccount).SetImageResource(Resource.Drawable.BottomNavigationMyaccountIcon);
                }

                var version = CrossVersionTracking.Current.CurrentVersion;
                moreView.FindViewById<TextView>(Resource.Id.lblVersionNumber).Text = ServiceApiBase.AppVersion;

                dialog.Show();

                // Opens the corporate page in whichever app handles the view intent.
                moreView.FindViewById<LinearLayout>(Resource.Id.llCorporateWebpage).Click += (sender2, e2) => {
                    dialog.Dismiss();
                    Intent intent = new Intent(Intent.ActionView);
                    intent.SetData(global::Android.Net.Uri.Parse("http://www.catalog-vendor.example/corporate"));
                    StartActivity(intent);
                };

                moreView.FindViewById<LinearLayout>(Resource.Id.llErrata).Click += (sender2, e2) => {
                    dialog.Dismiss();
                    var errataFragment = new ErrataFragment();
                    FragmentManager.BeginTransaction()
                               .AddToBackStack("Errata")
                               .Replace(Resource.Id.flContainer, errataFragment)
                               .Commit();
                };

                // Starts a fresh count fetch, but the badge below reads _notificationCount as it
                // is at this point. With a count of 0, the badge views keep their layout
                // visibility.
                GetNotifications();
                if (_notificationCount > 0)
                {
                    moreView.FindViewById<RelativeLayout>(Resource.Id.rlNotificationLight).Visibility = ViewStates.Visible;
                    moreView.FindViewById<TextView>(Resource.Id.lblMenuNoticeCount).Visibility = ViewStates.Visible;

                    moreView.FindViewById<TextView>(Resource.Id.lblMenuNoticeCount).Text = _notificationCount.ToString();
                }
                

                moreView.FindViewById<LinearLayout>(Resource.Id.llNotifications).Click += (sender2, e2) => {
                    dialog.Dismiss();
                    GoToNotifications();
                };

                // A registered user goes to the account screen, and anyone else is sent through
                // Logout.
                moreView.FindViewById<LinearLayout>(Resource.Id.llMyAccount).Click += (sender2, e2) => {
                    dialog.Dismiss();
                    if (ServiceApi.RegisteredUser())
                    {
                        MyAccountFragment myAccountFragment = new MyAccountFragment();
                        FragmentManager.BeginTransaction()
                                   .AddToBackStack("MyAccount")
                                   .Replace(Resource.Id.flContainer, myAccountFragment)
                                   .Commit();
                    }
                    else
                    {
                        Logout();
                    }
                };

                // Registered users confirm first, and Cancel does nothing. Others call Logout
                // directly.
                moreView.FindViewById<LinearLayout>(Resource.Id.llLogout).Click += (sender2, e2) => {
                    dialog.Dismiss();
                    if (ServiceApi.RegisteredUser())
                    {
                        var alert = new AlertDialog.Builder(this);
                        alert.SetTitle("Logout");
                        alert.SetMessage("Would you like to logout?");

                        alert.SetPositiveButton("Logout", (s3, e3) => {
                            Logout();
                        });

                        alert.SetNegativeButton("Cancel", (s3, e3) => {
                            
                        });

                        alert.Show();
                    }
                    else
                    {
                        Logout();
                    }
                };

                moreView.FindViewById<LinearLayout>(Resource.Id.VersionLayout).Click += (sender2, e2) => {
                    dialog.Dismiss();
                };

                moreView.FindViewById<ImageButton>(Resource.Id.btnClose).Click += (sender2, e2) => {
                    dialog.Dismiss();
                };
            };
        }

        // Pushes the notifications screen. The More dialog calls it, and so does MenuItemClick
        // once per launch intent when the GoToNotifications extra is set.
        public void GoToNotifications()
        {
            NotificationsFragment notificationsFragment = new NotificationsFragment();
            FragmentManager.BeginTransaction()
                               .AddToBackStack("Notifications")
                               .Replace(Resource.Id.flContainer, notificationsFragment)
                               .Commit();
        }

        private void CloseDrawer() { dlDrawer?.CloseDrawer(flMenuContainer); }

        // Does nothing unless the user is logged in, leaving the count and badge as they were.
        // RunOnUiThread lets callers on any thread, such as the push handler in MainApplication,
        // start the request and touch the badge. Example: three notifications, one of them read,
        // give a count of 2 and a visible badge.
        public void GetNotifications()
        {
            if (ServiceApiBase.IsLoggedIn())
            {
                RunOnUiThread(() =>
                {

                    var task = new ServiceApi(useNotifications: false).GetNotifications();

                    task.HandleError(this, showError: true);
                    task.OnSucess(this, (response) =>
                    {
                        _notificationCount = response.Result.Count(i => !i.IsRead);
                        rlNotificationLight.Visibility = (_notificationCount > 0) ? ViewStates.Visible : ViewStates.Invisible;
                    });
                });
            }
        }

        // Asks the service to mark every notification read. On success, it clears all of this
        // app's notifications from the status bar. Unlike GetNotifications, errors go to
        // HandleError without showError.
        public void MarkNotifications()
        {
            RunOnUiThread(() =>
            {
                var task = new ServiceApi(useNotifications: false).MarkNotificationsRead();

                task.HandleError(this);
                task.OnSucess(this, (response) => {
                    NotificationManager notificationManager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);

                    notificationManager.CancelAll();
                });
            });
            
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Refreshes the side menu each time the activity returns to the foreground.
            menuFragment?.UpdateMenu();
        }
    }
}
