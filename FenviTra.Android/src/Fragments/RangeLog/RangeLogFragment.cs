/*
 * Shows the registered user's range logs in a list that can be limited to one caliber and to the
 * text in a search box. OnViewCreated reads a caliber filter that is stored for one use, wires the
 * buttons, and for registered users calls GetData. GetData fetches either every log or one
 * caliber's logs and gives them to ListSetup. ListSetup stores the result as the adapter's
 * AllItems, and Filter derives the visible Items from it. Opening or adding a log starts
 * AddRangeLogActivity with request code 0, and an Ok result reloads the list.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using FenviTra.Android.Activities.AddRangeLog;
using FenviTra.Android.Fragments.Base;
using FenviTra.Android.Fragments.ReloadingOverview;
using FenviTra.Poco.Models;
using FenviTra.Shared.Service;
using Mobile.Extensions.Android.Adapters;
using Mobile.Extensions.Android.Extensions;
using Newtonsoft.Json;
using Plugin.Settings;
using System;
using System.Linq;

namespace FenviTra.Android.Fragments.RangeLog
{
    public class RangeLogFragment
        : BaseFragment
    {

        #region Members

        /// <summary>
        /// Built on the first load and kept afterwards; AllItems holds the fetched logs and Items
        /// the subset on screen.
        /// </summary>
        CustomListAdapter<RangeLogViewModel> _adapter;

        /// <summary>
        /// Caliber the logs are limited to; null means GetData loads all logs and Add passes no
        /// caliber extras.
        /// </summary>
        CaliberRecord _caliberFilter;

        #endregion

        #region Properties

        ImageButton btnMenu { get; set; }

        ImageButton btnBack { get; set; }

        ImageButton btnAdd { get; set; }

        ListView lvLogs { get; set; }

        EditText txtSearch { get; set; }

        RelativeLayout rlFiltered { get; set; }

        Button btnClear { get; set; }

        TextView lblFilteredCaliber { get; set; }

        RelativeLayout rlLoginWarning { get; set; }

        #endregion

        #region Methods

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_range_log, null);

            // Assigns the view properties below from the inflated layout; every handler depends on
            // this having run first.
            this.PopulateViewProperties(view);

            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            _caliberFilter = new CaliberRecord();

            // The setting is consumed in GetData, so a filter chosen elsewhere affects only the
            // next opening of this fragment.
            _caliberFilter = JsonConvert.DeserializeObject<CaliberRecord>(CrossSettings.Current.GetValueOrDefault("RangeLogFilter", "", null));

            AddMenuClickEvent();

            AddBackClickEvent();

            AddAddClickEvent();

            AddClearClick();

            // Menu, back, add and clear work for everyone; loading, row taps and search are wired
            // only for registered users.
            if (ServiceApi.RegisteredUser())
            {
                txtSearch.Visibility = ViewStates.Visible;

                GetData();

                AddListClickEvent();

                SetupSearch();
                return;
            }

            // Without registration only the login warning appears, and nothing is fetched.
            rlLoginWarning.Visibility = ViewStates.Visible;
        }

        void GetData()
        {
            ShowProgressDialog(true);

            // The unfiltered path loads all logs and closes the progress dialog when the response
            // succeeds.
            if (_caliberFilter == null)
            {
                var logsTask = new ServiceApi(false).GetAllRangeLogs();

                logsTask.HandleError(ProgressDialogActivity);

                logsTask.OnSucess(ProgressDialogActivity, response =>
                {
                    var logs = response.Result;
                    ListSetup(logs);
                    HideProgressDialog();
                });
            }
            else
            {
                // Clears the stored filter so it is not applied again on a later visit; the field
                // keeps the current view filtered.
                CrossSettings.Current.AddOrUpdateValue("RangeLogFilter", "", null);

                // The filtered layout shows which caliber is applied and replaces the menu button
                // with a back button.
                rlFiltered.Visibility = ViewStates.Visible;
                lblFilteredCaliber.Text = "Filtered by: " + _caliberFilter.Name;
                btnMenu.Visibility = ViewStates.Gone;
                btnBack.Visibility = ViewStates.Visible;

                var logsTask =
                    new ServiceApi(false).GetRangeLogsByCaliber(_caliberFilter.Id);

                logsTask.HandleError(ProgressDialogActivity);

                logsTask.OnSucess(ProgressDialogActivity, response =>
                {
                    var logs = response.Result;
                    ListSetup(logs);
                    HideProgressDialog();
                });
            }

        }

        void AddClearClick()
        {
            btnClear.Click += (sender, e) =>
            {
                // Does nothing unless a filter is set; otherwise it writes the caliber's Id to the
                // CaliberId setting, clears the filter, reloads every log and hides the banner.
                if (_caliberFilter != null)//filter was added
                {
                    CrossSettings.Current.AddOrUpdateValue("CaliberId", _caliberFilter.Id, null);

                    _caliberFilter = null;

                    GetData();

                    rlFiltered.Visibility = ViewStates.Gone;

                }
            };
        }

        void ListSetup(System.Collections.Generic.List<RangeLogViewModel> logs)
        {
            // The first result creates the adapter and sets the text it uses when there are no
            // logs.
            if (_adapter == null)
            {
                _adapter = new CustomListAdapter<RangeLogViewModel>(logs, getViewCallback: GetView);
                _adapter.NoContentText = "No Range Logs yet.";
                _adapter.Items = logs;
                lvLogs.Adapter = _adapter;
            }
            else
            {
                // A reload swaps the full set into the same adapter rather than creating another.
                _adapter.AllItems = logs;

                // Filter sets Items, so the reloaded list keeps matching the text in the search box.
                Filter();

                lvLogs.Adapter = _adapter;
            }
        }

        private View GetView(RangeLogViewModel item, int position, View convertView, ViewGroup parent)
        {
            View view = convertView;

            // New rows are inflated and given the app font once; recycled rows keep both. Title,
            // local date (month/day/year, 12-hour clock) and caliber are set on every call because
            // a recycled row may have shown another log.
            if (view == null)
            {
                //we must inflate view
                view = Activity.LayoutInflater.Inflate(Resource.Layout.list_item_range_log, null);

                (view as ViewGroup).SetViewFont();
            }

            //now we can set view
            view.FindViewById<TextView>(Resource.Id.lblTitle).Text = item.Title;
            view.FindViewById<TextView>(Resource.Id.lblDate).Text = item.DateCreatedUtc.ToLocalTime().ToString("MM/dd/yyyy h:mm tt");
            view.FindViewById<TextView>(Resource.Id.lblCaliber).Text = item.CaliberName;

            return view;
        }

        void AddListClickEvent()
        {
            lvLogs.ItemClick += (sender, e) =>
            {
                // Indexing Items, the filtered list, keeps the tapped position matched to the
                // visible row.
                var selectedItem = _adapter.Items[e.Position];

                var intent = new Intent(Activity, typeof(AddRangeLogActivity));

                intent.PutExtra("SelectedRangeLog", selectedItem.Id);

                // Request code 0 lets OnActivityResult know to reload.
                StartActivityForResult(intent, 0);
            };
        }

        void AddAddClickEvent()
        {
            btnAdd.Click += (sender, e) =>
            {
                if (ServiceApi.RegisteredUser())
                {
                    Intent intent = new Intent(Activity, typeof(AddRangeLogActivity));

                    // When a caliber filter is active, its name and id are passed to the new log
                    // screen.
                    if (_caliberFilter != null)
                    {
                        intent.PutExtra("CaliberName", _caliberFilter.Name);

                        intent.PutExtra("CaliberId", _caliberFilter.Id);

                    }

                    StartActivityForResult(intent, 0);
                    return;
                }

                // Users who are not registered are asked to log in; OK runs Logout and Cancel does
                // nothing.
                var builder = new AlertDialog.Builder(Activity);
                builder.SetTitle("Add Range Log");
                builder.SetMessage("This feature is only for registered users. Would you like to login?");
                builder.SetPositiveButton("OK", (s2, e2) =>
                {
                    Logout();
                });
                builder.SetNegativeButton("Cancel", (s2, e2) => { });
                builder.Show();
            };
        }



        void AddBackClickEvent()
        {
            btnBack.Click += (sender, e) =>
            {
                // Shows a new overview fragment in flContainer without adding the change to a back
                // stack.
                var fragment = new ReloadingOverviewFragment();

                FragmentManager.BeginTransaction()
                                        .Replace(Resource.Id.flContainer, fragment)
                                        .Commit();
            };
        }

        void AddMenuClickEvent()
        {
            btnMenu.Click += (sender, e) =>
            {
                // The host must be MainActivity, whose drawer is opened on its menu container.
                var mainActivity = Activity as MainActivity;

                var menu = mainActivity.flMenuContainer;

                mainActivity.dlDrawer.OpenDrawer(menu);
            };
        }


        void SetupSearch()
        {
            // Each text change filters the logs already in memory; no request is made.
            txtSearch.TextChanged += (sender, e) =>
            {
                Filter();
            };

            // Pressing an editor action key just dismisses the soft keyboard.
            txtSearch.EditorAction += (sender, e) =>
            {
                InputMethodManager imm = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(txtSearch.WindowToken, 0);
            };
        }

        void Filter()
        {
            // Before the first load there is no adapter, so typing early does nothing.
            if (_adapter == null)
                return;

            // With an empty search box every fetched log is shown.
            if (string.IsNullOrEmpty(txtSearch.Text))
                _adapter.Items = _adapter.AllItems;
            else
            {
                // Lowercasing both sides makes the match case-insensitive: "range" keeps a log
                // titled "Range Day" or one whose caliber name contains "RANGE".
                var searchText = txtSearch.Text.ToLower();

                _adapter.Items = _adapter.AllItems.Where(m => m.CaliberName.ToLower().Contains(searchText) ||
                                                              m.Title.ToLower().Contains(searchText))
                                                  .ToList();
            }

            // Redraws the list from the updated Items.
            _adapter.NotifyDataSetChanged();
        }

        public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Only a successful result from the request-code-0 activity reloads, and GetData
            // applies whatever filter is still set.
            if (requestCode == 0 && resultCode == Result.Ok)
                GetData();
        }

        #endregion

    }
}
