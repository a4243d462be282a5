/*
 * Lets the user pick several unpurchased calibers for one checkout and returns the picks to the
 * calling activity. OnCreate reads the opened caliber id and the per-item point price from the
 * intent and the edition id from settings. It then loads the grouped caliber list and wires the
 * list, search, filter, checkout and back handlers. Every selection change goes through
 * _selectedCalibers, which GetView, UpdateListOrder, UpdateCount and UpdateTotalCost all read, so
 * each change reruns them and refreshes the adapter. A second request supplies the purchased
 * count, and the edition unlocks when purchased plus selected calibers of this edition reach 20.
 */
using Android.App;
using Android.OS;
using Mobile.Extensions.Android;
using Mobile.Extensions.Android.Adapters;
using Mobile.Extensions.Android.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using FenviTra.Shared.Models;
using FenviTra.Poco.Models;
using Android.Widget;
using Android.Content;
using Java.Interop;
using FenviTra.Shared.Service;
using Android.Graphics;
using Android.Views;
using FenviTra.Android.CustomViews;
using Plugin.Settings;
using Android.Text;
using Android.Views.InputMethods;

namespace FenviTra.Android.Activities.MultiSelect
{
    [Activity(Label = "MultiSelectActivity")]
    public class MultiSelectActivity : BaseActivity
    {
        /// <summary>
        /// Null until the first list load succeeds. AllItems keeps the whole loaded list, while
        /// Items holds the rows shown now, which search, the show-selected toggle and reordering
        /// replace.
        /// </summary>
        CustomListAdapter<ReloadingDataListItem> _adapter;
        /// <summary>
        /// Picked calibers, tested with Contains against the adapter's rows, so entries are taken
        /// from the loaded list items.
        /// </summary>
        List<CaliberMobileViewModel> _selectedCalibers;
        /// <summary>
        /// Stays 0 until the purchased-count request in GetData returns.
        /// </summary>
        int _purchasedCount;
        /// <summary>
        /// True while the full list is shown and the toggle offers "Show Selected"; false while
        /// only selected rows and headers are shown.
        /// </summary>
        bool _showSelected = true;
        string _currentCaliberId;
        /// <summary>
        /// Price of one caliber; the cart total is this times the selection count.
        /// </summary>
        decimal _pointPrice;
        string _editionId;

        #region views

        [BindView(Resource.Id.btnBack)]
        ImageButton btnBack { get; set; }

        [BindView(Resource.Id.lblPurchased)]
        TextView lblPurchased { get; set; }

        [BindView(Resource.Id.lblUnlock)]
        TextView lblUnlock { get; set; }

        [BindView(Resource.Id.txtSearch)]
        EditText txtSearch { get; set; }

        [BindView(Resource.Id.lblShowSelected)]
        TextView lblShowSelected { get; set; }

        [BindView(Resource.Id.llShowSelected)]
        LinearLayout llShowSelected { get; set; }

        [BindView(Resource.Id.lblCartTotal)]
        TextView lblCartTotal { get; set; }

        [BindView(Resource.Id.lvMultiItems)]
        ListView lvMultiItems { get; set; }

        [BindView(Resource.Id.lblSelectedCount)]
        TextView lblSelectedCount { get; set; }

        [BindView(Resource.Id.rlCheckout)]
        RelativeLayout rlCheckout { get; set; }

        #endregion

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.MultiSelectActivityView);
            this.PopulateViewProperties();

            _selectedCalibers = new List<CaliberMobileViewModel>();
            _currentCaliberId = Intent.GetStringExtra("CurrentCaliberId");
            // decimal.Parse throws if the PointPrice extra is missing or not a number, so the
            // caller must always supply it.
            _pointPrice = decimal.Parse(Intent.GetStringExtra("PointPrice"));
            // Falls back to an empty id when none is saved; it is sent with both requests and used
            // to count selections toward unlocking.
            _editionId = CrossSettings.Current.GetValueOrDefault("EditionId", "");
            // The handlers below are attached while the load is still pending; until it succeeds
            // the adapter is null and Filter returns early.
            GetData();
            AddListClick();
            SetupSearch();
            AddShowSelectedClick();
            AddCheckoutClick();
            AddBackClick();
        }

        void GetData()
        {
            // The dialog is hidden only in the purchased-count callback, so it stays up until both
            // requests succeed.
            ShowProgressDialog();

            var task = new ServiceApi().GetGroupedReloadingDataCalibers(_editionId);

            task.HandleError(this, true);

            task.OnSucess(this, response =>
            {
                var getPurchasedCalibers = new ServiceApi().GetPurchasedCaliberCount(_editionId);

                getPurchasedCalibers.HandleError(this, true);

                // This callback runs separately from the code below it, so the unlock total is
                // checked again once the purchased count arrives.
                getPurchasedCalibers.OnSucess(this, response2 =>
                {
                    _purchasedCount = response2.Result;
                    lblPurchased.Text = $"You have purchased {(_purchasedCount == 0 ? "no cartridges yet" : _purchasedCount == 1 ? $"{_purchasedCount} cartridge" : $"{_purchasedCount} cartridges")}";
                    // With 13 purchased this reads "7 away".
                    lblUnlock.Text = $"You are {20 - _purchasedCount} away from unlocking this edition, would you like to include more with your checkout?";
                    // From 20 owned the edition is unlocked, so the invitation is not shown.
                    lblUnlock.Visibility = _purchasedCount < 20 ? ViewStates.Visible : ViewStates.Gone;
                    UpdateCount();

                    HideProgressDialog();
                });

                var result = response.Result;
                // The caliber this screen was opened for starts out selected, when the list holds
                // it, and this runs before the adapter exists, so the first count, cart total and
                // sort already include it.
                _selectedCalibers.AddRange(result.Where(i => i.CaliberMobileViewModel?.Id == _currentCaliberId).Select(ii => ii.CaliberMobileViewModel).Where(c => c != null).Take(1));
                UpdateCount();
                UpdateTotalCost();

                if (_adapter == null)
                {
                    _adapter = new CustomListAdapter<ReloadingDataListItem>(result, GetView);
                    _adapter.NoContentText = "No Cartridges Selected";
                    UpdateListOrder();
                    UpdateTotalCost();

                    lvMultiItems.Adapter = _adapter;
                }
            });
        }

        /// <summary>
        /// Inflates a fresh row on every call instead of reusing convertView, so each caliber row
        /// gets its own grains click handler. Header rows show only the section name. On caliber
        /// rows, purchased items show the purchased badge and keep the checkbox area invisible.
        /// </summary>
        View GetView(ReloadingDataListItem item, int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (!string.IsNullOrEmpty(item.SectionName))
            {
                view = LayoutInflater.Inflate(Resource.Layout.CellCatalogSectionView, null);
                view.FindViewById<TextView>(Resource.Id.lblSection).Text = item.SectionName;
            }
            else
            {
                view = LayoutInflater.Inflate(Resource.Layout.MultiItemView, null);
                view.FindViewById<TextView>(Resource.Id.txtTitle).Text = item.CaliberMobileViewModel.Name;
                view.FindViewById<TextView>(Resource.Id.lblEdition).Text = item.CaliberMobileViewModel.EditionName;
                view.FindViewById<RelativeLayout>(Resource.Id.rlPurchased).Visibility = item.CaliberMobileViewModel.Purchased ? ViewStates.Visible : ViewStates.Gone;
                view.FindViewById<RelativeLayout>(Resource.Id.rlSelected).Visibility = item.CaliberMobileViewModel.Purchased ? ViewStates.Invisible : ViewStates.Visible;
                view.FindViewById<LinearLayout>(Resource.Id.llIncludedWith).Visibility = ViewStates.Gone;
                // The checkbox image reflects whether this model is in the current selection.
                if (_selectedCalibers.Contains(item.CaliberMobileViewModel))
                {
                    view.FindViewById<ImageView>(Resource.Id.imgChecker).SetImageResource(Resource.Drawable.checkbox_checked);
                }
                else
                {
                    view.FindViewById<ImageView>(Resource.Id.imgChecker).SetImageResource(Resource.Drawable.checkbox_blank);
                }

                // A row listed in any selected caliber's IncludedCalibers is greyed, its checkbox
                // hidden, and it names the first selected caliber that includes it; AddListClick
                // likewise refuses to toggle such a row.
                if (_selectedCalibers.Any(i => i.IncludedCalibers.Any()) && _selectedCalibers.Any(i => i.IncludedCalibers.Contains(item.CaliberMobileViewModel.Id)))
                {
                    view.FindViewById<RelativeLayout>(Resource.Id.rlSelected).Visibility = ViewStates.Invisible;
                    view.FindViewById<TextView>(Resource.Id.txtTitle).SetTextColor(Color.LightGray);
                    view.FindViewById<LinearLayout>(Resource.Id.llIncludedWith).Visibility = ViewStates.Visible;
                    var parentCaliber = _selectedCalibers.FirstOrDefault(i => i.IncludedCalibers.Contains(item.CaliberMobileViewModel.Id));
                    view.FindViewById<TextView>(Resource.Id.lblIncludedWith).Text = $"Included with {parentCaliber.Name}";
                }

                // Tapping the grains area opens the modal for this row's caliber.
                view.FindViewById<LinearLayout>(Resource.Id.llGrains).Click += (sender, e) =>
                {
                    var modal = new GrainBulletsModal(this, item.CaliberMobileViewModel, this);
                    modal.Show();
                };
            }

            (view as ViewGroup).SetViewFont();

            return view;
        }

        void AddListClick()
        {
            lvMultiItems.ItemClick += (sender, e) =>
            {
                var selection = _adapter.Items[e.Position];

                // Only caliber rows that are neither purchased nor included by a selected caliber
                // toggle; taps on headers, purchased or included rows change nothing.
                if (selection.CaliberMobileViewModel != null && !selection.CaliberMobileViewModel.Purchased && (!_selectedCalibers.Any(i => i.IncludedCalibers.Contains(selection.CaliberMobileViewModel.Id))))
                {
                    if (_selectedCalibers.Contains(selection.CaliberMobileViewModel))
                    {
                        _selectedCalibers.Remove(selection.CaliberMobileViewModel);
                    }
                    else
                    {
                        _selectedCalibers.Add(selection.CaliberMobileViewModel);
                    }

                    // Reordering runs before the adapter is notified, so the refreshed list
                    // already has the selected rows on top.
                    UpdateListOrder();
                    UpdateCount();
                    UpdateTotalCost();
                    _adapter.NotifyDataSetChanged();
                }
            };
        }

        void UpdateCount()
        {
            lblSelectedCount.Text = _selectedCalibers.Count.ToString();

            // Exact equality: with 13 purchased, selecting the seventh caliber of this edition
            // makes 20 and opens the prompt. An eighth (21) does not, and deselecting back to 20
            // opens it again. Selections from other editions never count.
            if(_selectedCalibers.Where(i => i.EditionId == _editionId).ToList().Count + _purchasedCount == 20)
            {
                new AlertDialog.Builder(this)
                   .SetMessage("You have selected enough to unlock this edition. Proceed to checkout?")
                   .SetPositiveButton("Checkout", (s2, e2) =>
                   {
                       Checkout();
                   })
                   .SetNegativeButton("Cancel", (s2, e2) => { })
                   .Show();
            }

            // Checkout is disabled and greyed while nothing is selected.
            switch (_selectedCalibers.Count)
            {
                case 0:
                    rlCheckout.Enabled = false;
                    rlCheckout.SetBackgroundResource(Resource.Drawable.DisabledRedButton);
                    break;

                default:
                    rlCheckout.Enabled = true;
                    rlCheckout.SetBackgroundResource(Resource.Drawable.RedButton);
                    break;
            }
        }

        void UpdateListOrder()
        {
            // LINQ OrderByDescending is stable, so selected rows move to the top and keep their
            // original relative order, with section headers among the unselected rows. It keeps to
            // the rows shown, so an active search or "show selected" filter stays.
            _adapter.Items = _adapter.AllItems.Where(_adapter.Items.Contains)
                .OrderByDescending(i => _selectedCalibers.Contains(i.CaliberMobileViewModel))
                .ToList();
        }

        void UpdateTotalCost()
        {
            // Example: 3 selected at 2.50 gives 7.50, formatted as currency for the current
            // culture, such as "$7.50 Total" under US English.
            var total = _selectedCalibers.Count * _pointPrice;
            lblCartTotal.Text = $"{total.ToString("C")} Total";
        }

        void AddShowSelectedClick()
        {
            llShowSelected.Click += (sender, e) =>
            {
                // Returning to the full list drops any search filter and reorders with selected
                // rows first. The other branch keeps selected calibers plus every section header,
                // since a non-empty name contains itself, in loaded order and without reordering.
                if (!_showSelected)
                {
                    lblShowSelected.Text = "Show Selected";
                    _adapter.Items = _adapter.AllItems;
                    _showSelected = true;
                    UpdateListOrder();
                }
                else
                {
                    lblShowSelected.Text = "Show All";
                    _adapter.Items = _adapter.AllItems.Where(i => _selectedCalibers.Contains(i.CaliberMobileViewModel) || (!string.IsNullOrEmpty(i.SectionName) && i.SectionName.Contains(i.SectionName))).ToList();
                    _showSelected = false;
                }

                _adapter.NotifyDataSetChanged();
            };
        }

        void SetupSearch()
        {
            txtSearch.TextChanged += (sender, e) =>
            {
                Filter();
            };

            // The keyboard's action key only hides the soft keyboard; filtering already runs on
            // each text change.
            txtSearch.EditorAction += (sender, e) =>
            {
                InputMethodManager inputMethodManager = (InputMethodManager)GetSystemService(InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(txtSearch.WindowToken, HideSoftInputFlags.None);
            };
        }

        void Filter()
        {
            if (_adapter == null)
            {
                return;
            }

            // Empty text restores the full list with selected rows first. Otherwise names are
            // matched case-insensitively by substring, so "win" matches "Winchester", every header
            // row stays, and matches keep loaded order. Either branch replaces a show-selected
            // filter.
            if (string.IsNullOrEmpty(txtSearch.Text))
            {
                _adapter.Items = _adapter.AllItems;
                UpdateListOrder();
            }
            else
            {
                var searchText = txtSearch.Text.ToLower();
                _adapter.Items = _adapter.AllItems.Where(m => (m.CaliberMobileViewModel != null && m.CaliberMobileViewModel.Name.ToLower().Contains(searchText)) || (!string.IsNullOrEmpty(m.SectionName)
                    && m.SectionName.Contains(m.SectionName))).ToList();
            }

            _adapter.NotifyDataSetChanged();
        }

        void AddCheckoutClick()
        {
            rlCheckout.Click += (sender, e) =>
            {
                // The count guard repeats the disabled state set in UpdateCount.
                if(_selectedCalibers.Count > 0)
                {
                    Checkout();
                }
            };
        }

        void Checkout()
        {
            var returnIntent = new Intent();
            // The caller reads the picks from the "SelectedCalibers" extra with Result.Ok.
            returnIntent.PutExtra("SelectedCalibers", _selectedCalibers);
            SetResult(Result.Ok, returnIntent);
            Finish();
        }

        void AddBackClick()
        {
            btnBack.Click += (sender, e) =>
            {
                // Finishing without SetResult leaves the caller with the default canceled result
                // and no selections.
                Finish();
            };
        }
    }
}
