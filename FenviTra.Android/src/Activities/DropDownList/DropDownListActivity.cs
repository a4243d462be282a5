using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Melvalio.Poco.Models.Loyalty;
using Melvalio.SDK.Services;
using Mobile.Extensions.Android.Adapters;
using Mobile.Extensions.Android.Extensions;

namespace FenviTra.Android.Activities.DropDownList
{
    /// <summary>
    /// Searchable picker for a state or country, chosen by the "Type" intent extra; it returns the
    /// picked item as the activity result.
    /// </summary>
    [Activity(Label = "DropDownListActivity")]
    public class DropDownListActivity : BaseActivity
    {
        #region Private Properties

        private CustomListAdapter<StateProvinceViewModel> _adapterStates;
        private CustomListAdapter<CountryViewModel> _adapterCountries;

        private string _type;

        private ImageButton btnBack { get; set; }
        private ListView lvSelectList { get; set; }
        private TextView lblSelectTitle { get; set; }
        private EditText txtSearch { get; set; }

        #endregion

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Set Content
            SetContentView(Resource.Layout.activity_dropdown_select);

            // Populate Views
            this.PopulateViewProperties();

            // Setup Soft Keyboard
            Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);

            // Setup List/Adapter
            SetupList();

            // Setup Search
            SetupSearch();

            // Add back click
            AddBackClick();

            // Add Item Click
            AddItemClick();


        }

        #region Private Methods

        private void SetupList()
        {
            // Get Type to Set
            _type = Intent.GetStringExtra("Type");

            // Any Type other than "State" or "Country" leaves the list empty and the title unset.
            switch (_type)
            {
                case "State":
                    // Set Title
                    lblSelectTitle.Text = "Select State";

                    // Get Data
                    GetStateData();
                    break;
                case "Country":
                    // Set Title
                    lblSelectTitle.Text = "Select Country";

                    // Get Data
                    GetCountryData();
                    break;
            }
        }

        /// <summary>
        /// Gets the states from the service
        /// </summary>
        private void GetStateData()
        {
            // Show Loader
            ShowProgressDialog(true);

            // Call Service
            var task = new AddressService().GetStatesAsync();

            // Hand if Error
            task.HandleError(this, true);

            // IF Success
            task.OnSucess(this, response =>
            {
                // Get the Records
                var records = response.Result;

                // If Adapter Null
                if (_adapterStates == null)
                {
                    // Create Adapter
                    _adapterStates = new CustomListAdapter<StateProvinceViewModel>(records, GetStateView)
                    {
                        NoContentText = "No States"
                    };

                    // Set Adapter
                    lvSelectList.Adapter = _adapterStates;
                }

                // Load Data
                _adapterStates.Items = records;

                // Update
                _adapterStates.NotifyDataSetChanged();

                // Hide Loader
                HideProgressDialog();
            });
        }

        /// <summary>
        /// Gets the list view of states
        /// </summary>
        /// <param name="item"></param>
        /// <param name="position"></param>
        /// <param name="toView"></param>
        /// <returns></returns>
        private View GetStateView(StateProvinceViewModel item, int position, View toView, ViewGroup parent)
        {
            // Default
            var view = toView;

            // Inflates and applies the font only for new rows; recycled rows just get the new
            // name.
            if (view == null)
            {
                // New View from Template
                view = LayoutInflater.Inflate(Resource.Layout.dropdown_select_item, null);
                (view as ViewGroup).SetViewFont();
            }

            // Set Values
            view.FindViewById<TextView>(Resource.Id.lblName).Text = item.Name;

            // Return View
            return view;
        }

        /// <summary>
        /// Gets the countries from the api
        /// </summary>
        private void GetCountryData()
        {
            // Show Loader
            ShowProgressDialog(true);

            // Call Service
            var task = new AddressService().GetCountriesAsync();

            // Hand if Error
            task.HandleError(this, true);

            // IF Success
            task.OnSucess(this, response =>
            {
                // Get the Records
                var records = response.Result;

                // If Adapter Null
                if (_adapterCountries == null)
                {
                    // Create Adapter
                    _adapterCountries = new CustomListAdapter<CountryViewModel>(records, GetCountryView)
                    {
                        NoContentText = "No Countries"
                    };

                    // Set Adapter
                    lvSelectList.Adapter = _adapterCountries;
                }

                // Load Data
                _adapterCountries.Items = records;

                // Update
                _adapterCountries.NotifyDataSetChanged();

                // Hide Loader
                HideProgressDialog();
            });
        }

        /// <summary>
        /// Gets the view for the country.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="position"></param>
        /// <param name="toView"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        private View GetCountryView(CountryViewModel item, int position, View toView, ViewGroup parent)
        {
            // Default
            var view = toView;

            // Same recycling as the state rows, using the same row layout.
            if (view == null)
            {
                // New View from Template
                view = LayoutInflater.Inflate(Resource.Layout.dropdown_select_item, null);
                (view as ViewGroup).SetViewFont();
            }

            // Set Values
            view.FindViewById<TextView>(Resource.Id.lblName).Text = item.Name;

            // Return View
            return view;
        }

        /// <summary>
        /// Adds click events to the modal checks
        /// </summary>
        private void AddItemClick()
        {
            // When the user clicks an item in the list
            lvSelectList.ItemClick += (Sender, e) =>
            {
                // New Intent
                var data = new Intent();

                // If State set state
                if (_type == "State")
                {
                    // Get Item
                    var state = _adapterStates.Items[e.Position];

                    // Set Result value and put state selected
                    data.PutExtra("SelectedState", state);
                    // The caller reads the pick from "SelectedState" on an OK result.
                    SetResult(Result.Ok, data);

                    // Close self
                    Finish();
                }

                // If Country set Country
                else if (_type == "Country")
                {
                    // Get Item
                    var country = _adapterCountries.Items[e.Position];

                    // Set Result value and put country selected
                    data.PutExtra("SelectedCountry", country);
                    // The caller reads the pick from "SelectedCountry" on an OK result.
                    SetResult(Result.Ok, data);

                    // Close self
                    Finish();
                }
            };
        }

        /// <summary>
        /// Sets up the search bar
        /// </summary>
        private void SetupSearch()
        {
            // Add text change
            txtSearch.TextChanged += (sender, e) =>
            {
                // Filter the Adapter
                Filter();
            };
        }

        /// <summary>
        /// Filters the two lists based on the search text
        /// </summary>
        private void Filter()
        {
            // Get Search Text
            var searchText = txtSearch.Text.ToLower();

            // Only one adapter is ever created, matching the Type; states take precedence if both
            // exist. Matching is a case-insensitive substring test, and an empty search restores
            // AllItems.
            if (_adapterStates != null)
            {

                // Filter
                _adapterStates.Items = string.IsNullOrEmpty(searchText) ? _adapterStates.AllItems : _adapterStates.AllItems.Where(i =>

                    // Check State Name
                    i.Name.ToLower().Contains(searchText)

                ).ToList();

                // Update
                _adapterStates.NotifyDataSetChanged();

            }

            else if (_adapterCountries != null)
            {

                // Filter
                _adapterCountries.Items = string.IsNullOrEmpty(searchText) ? _adapterCountries.AllItems : _adapterCountries.AllItems.Where(i =>

                    // Check Country Name
                    i.Name.ToLower().Contains(searchText)

                ).ToList();

                // Update
                _adapterCountries.NotifyDataSetChanged();

            }

        }

        /// <summary>
        /// Adds back nav
        /// </summary>
        private void AddBackClick()
        {
            // Closes without setting a result, so the caller sees a cancelled result.
            btnBack.Click += (sender, e) =>
            {
                // Close Self
                Finish();
            };
        }

        #endregion
    }
}
