/*
 * Shows errata entries in a list: all of them, or only those for one caliber when a filter is
 * stored in settings under "ErrataFilter". When the view is created, the stored filter is read and
 * the matching service call is made. The results are bound through a list adapter, and the search
 * box narrows the adapter's visible Items from AllItems. Tapping a row or the back button stores a
 * "CaliberId" setting and swaps in the reloading overview fragment, pushed on the back stack.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using FenviTra.Android.Fragments.Base;
using FenviTra.Android.Fragments.ReloadingOverview;
using FenviTra.Poco.Models;
using FenviTra.Shared.Service;
using Mobile.Extensions.Android.Adapters;
using Mobile.Extensions.Android.Extensions;
using Newtonsoft.Json;
using Plugin.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Text;
using Android.Views.InputMethods;

namespace FenviTra.Android.Fragments.Errata
{
    public class ErrataFragment : BaseFragment
    {
        private CustomListAdapter<ErrataEntryRecord> _adapter;
        /// <summary>
        /// Null means no caliber filter. It decides which service call GetData makes and which
        /// caliber the back button passes on.
        /// </summary>
        private CaliberRecord _caliberFilter;

        private ImageButton btnMenu { get; set; }
        private ImageButton btnBack { get; set; }
        private RelativeLayout rlFiltered { get; set; }
        private TextView lblFilteredCaliber { get; set; }
        private EditText txtSearch { get; set; }
        private ListView lvErrata { get; set; }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.Errata, null);

            this.PopulateViewProperties(view);

            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            _caliberFilter = new CaliberRecord();
            // This replaces the instance created just above. An empty stored string yields null,
            // which GetData treats as unfiltered.
            _caliberFilter = JsonConvert.DeserializeObject<CaliberRecord>(CrossSettings.Current.GetValueOrDefault("ErrataFilter", ""));

            AddMenuClickEvent();
            AddBackClickEvent();
            GetData();
            AddListClickEvent();
            SetupSearch();
        }

        private void GetData()
        {
            // The dialog is hidden in each success callback once the list is bound.
            ShowProgressDialog(true);

            if (_caliberFilter == null)
            {
                var task = new ServiceApi().GetErrata();

                task.HandleError(ProgressDialogActivity);
                task.OnSucess(ProgressDialogActivity, (response) =>
                {
                    var errata = response.Result;
                    ListSetup(errata);
                    HideProgressDialog();
                });
            }
            else
            {
                // The filter is used once: clearing it means the next creation of this fragment
                // loads the full list unless the setting is written again.
                CrossSettings.Current.AddOrUpdateValue("ErrataFilter", "");

                // In filtered mode the drawer button gives way to a back button and a banner
                // naming the caliber.
                btnMenu.Visibility = ViewStates.Gone;
                btnBack.Visibility = ViewStates.Visible;
                rlFiltered.Visibility = ViewStates.Visible;
                lblFilteredCaliber.Text = $"Filtered by: {_caliberFilter.Name}";

                var task = new ServiceApi().GetErrataByCaliber(_caliberFilter.Id);

                task.HandleError(ProgressDialogActivity);
                task.OnSucess(ProgressDialogActivity, (response) =>
                {
                    var errata = response.Result;
                    ListSetup(errata);
                    HideProgressDialog();
                });
            }
        }

        private void ListSetup(List<ErrataEntryRecord> errata)
        {
            // The first response creates the adapter and attaches it to the list view.
            if (_adapter == null)
            {
                _adapter = new CustomListAdapter<ErrataEntryRecord>(errata, GetView);
                _adapter.NoContentText = "No Erratum yet.";
                _adapter.Items = errata;
                lvErrata.Adapter = _adapter;
            }
            else
            {
                // Later responses replace both the shown list and the full list that Filter
                // narrows from, so searching works on the new data.
                _adapter.Items = _adapter.AllItems = errata;
                _adapter.NotifyDataSetChanged();
                lvErrata.Adapter = _adapter;
            }
        }

        private View GetView(ErrataEntryRecord item, int position, View convertView, ViewGroup parent)
        {
            // Rows are inflated and given the view font only when no recycled view is passed in.
            // Recycled views just have their three texts reset.
            if (convertView == null)
            {
                convertView = Activity.LayoutInflater.Inflate(Resource.Layout.ErrataItem, null);
                (convertView as ViewGroup).SetViewFont();
            }

            // The UTC timestamp is shown in local time, with an unpadded month and a two-digit
            // day.
            convertView.FindViewById<TextView>(Resource.Id.tvErrataItemDate).Text = item.DateCreatedUtc.ToLocalTime().ToString("M/dd/yyyy");
            convertView.FindViewById<TextView>(Resource.Id.tvErrataItemCaliber).Text = item.CaliberName;
            convertView.FindViewById<TextView>(Resource.Id.tvErrataItemReason).Text = item.Reason;

            return convertView;
        }

        private void AddListClickEvent()
        {
            lvErrata.ItemClick += (sender, e) =>
            {
                // The position indexes Items, the currently shown and possibly filtered list, so a
                // tap during a search picks the entry that was tapped.
                CrossSettings.Current.AddOrUpdateValue("CaliberId", _adapter.Items[e.Position].CaliberId);

                var fragment = new ReloadingOverviewFragment();
                FragmentManager.BeginTransaction().AddToBackStack("ReloadingData").Replace(Resource.Id.flContainer, fragment).Commit();
            };
        }

        private void AddBackClickEvent()
        {
            btnBack.Click += (sender, e) => {

                // Passes the filter's caliber back so the overview opens for it. The back button
                // is only made visible in filtered mode, where the filter is non-null.
                CrossSettings.Current.AddOrUpdateValue("CaliberId", _caliberFilter.Id);

                var fragment = new ReloadingOverviewFragment();
                FragmentManager.BeginTransaction().AddToBackStack("ReloadingData").Replace(Resource.Id.flContainer, fragment).Commit();
            };
        }

        private void AddMenuClickEvent()
        {
            btnMenu.Click += (sender, e) =>
            {
                (Activity as MainActivity).dlDrawer.OpenDrawer((Activity as MainActivity).flMenuContainer);
            };
        }

        private void SetupSearch()
        {
            txtSearch.TextChanged += (sender, e) =>
            {
                Filter();
            };

            // An editor action such as the keyboard's done key only hides the soft keyboard,
            // because filtering already runs on each text change.
            txtSearch.EditorAction += (sender, e) => 
            {
                var imm = (InputMethodManager)Activity.GetSystemService(global::Android.Content.Context.InputMethodService);
                imm.HideSoftInputFromWindow(txtSearch.WindowToken, 0);
            };
        }

        private void Filter()
        {
            // Typing before the first response arrives does nothing, since no adapter exists yet.
            if (_adapter == null) return;

            if (string.IsNullOrEmpty(txtSearch.Text))
                _adapter.Items = _adapter.AllItems;
            else
            {
                // The match is a case-insensitive substring test on caliber name or reason. For
                // example, "308" keeps every entry whose caliber name or reason contains "308".
                string searchText = txtSearch.Text.ToLower();
                _adapter.Items = _adapter.AllItems.Where((m) => m.CaliberName.ToLower().Contains(searchText) ||
                                                       m.Reason.ToLower().Contains(searchText)).ToList();
            }

            // Redraws the list after Items has been swapped.
            _adapter.NotifyDataSetChanged();
        }
    }
}
