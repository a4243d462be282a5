/*
 * Runs a form that creates or edits one address. The screen first loads the state list, then
 * either starts a blank address or fetches the existing one and fills the fields. State and
 * country come from a picker screen, and their results arrive in OnActivityResult. Saving checks
 * the required fields, then runs the address through a FedEx validation call, which may offer a
 * corrected version. The address is then sent to the service, and the screen closes with an Ok
 * result only after that save succeeds. A shared flag records edits so that the back button can
 * warn before the user leaves.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Android.Views;
using Melvalio.Poco.Models.Loyalty;
using Melvalio.SDK.Services;
using FenviTra.Android.Activities.DropDownList;
using Mobile.Extensions.Android.Extensions;
using FenviTra.Shared.Helpers;
using System;

namespace FenviTra.Android.Activities.EditAddress
{
    /// <summary>
    /// <see cref="Activity"/> representing EditAddress.
    /// </summary>
    [Activity (Label = "EditAddressActivity")]
    public class EditAddressActivity : BaseActivity
    {
        /// <summary>
        /// SetupView replaces this with a blank model for a new address or with the loaded one for
        /// an edit. Save writes the form into this same object and sends it, so fields the form
        /// never sets keep their loaded values.
        /// </summary>
        private AddressViewModel _address = new AddressViewModel();
        /// <summary>
        /// Null until an existing address loads or the user picks a state. Save reads its Id and
        /// Abbreviation, never the label text.
        /// </summary>
        private StateProvinceViewModel _state;
        /// <summary>
        /// Null until an existing address loads or the user picks a country.
        /// </summary>
        private CountryViewModel _country;
        private ImageButton btnBack { get; set; }
        private Button btnSave { get; set; }
        private EditText txtFirstName { get; set; }
        private EditText txtLastName { get; set; }
        private EditText txtAddress1 { get; set; }
        private EditText txtAddress2 { get; set; }
        private EditText txtCity { get; set; }
        private LinearLayout llSelectState { get; set; }
        private TextView lblState { get; set; }
        private EditText txtZip { get; set; }
        private LinearLayout llSelectCountry { get; set; }
        private TextView lblCountry { get; set; }
        private EditText txtPhoneNumber { get; set; }
        private ImageView imgFirstNameCheck { get; set; }
        private ImageView imgLastNameCheck { get; set; }
        private ImageView imgAddressCheck { get; set; }
        private ImageView imgCityCheck { get; set; }
        private ImageView imgStateCheck { get; set; }
        private ImageView imgZipCheck { get; set; }
        private ImageView imgCountryCheck { get; set; }
        private ImageView imgPhoneCheck { get; set; }

        /// <summary>
        /// Read only by the back button, to choose between the unsaved-changes alert and closing at
        /// once.
        /// </summary>
        private bool _unsavedChanges = false;
        /// <summary>
        /// Set from the launching intent in SetupView and copied into every saved address.
        /// </summary>
        private string _email;
        private int _customerId;
        /// <summary>
        /// Stays null when the state request fails, which is why every lookup into it uses the
        /// null-conditional operator.
        /// </summary>
        private System.Collections.Generic.List<StateProvinceViewModel> _states;
        protected override void OnCreate (Bundle savedInstanceState)
        {
            base.OnCreate (savedInstanceState);

            SetContentView (Resource.Layout.EditAddress);
            this.PopulateViewProperties<EditAddressActivity>();
            this.Window.SetSoftInputMode(SoftInput.StateHidden);

            // SetupView runs once the state list request ends, so _states is filled, when it
            // could be loaded, before the form loads and before any corrected address is matched
            // against it.
            GetStates();
            // The handlers are attached at once, while the requests are still running. They rely
            // on the view properties filled just after SetContentView.
            AddBackClick();
            AddSaveClick();
            AddPickStateClick();
            AddPickCountryClick();
            AddChangedEvents();
        }

        /// <summary>
        /// Loads the state list once per screen creation. The form setup waits for it to finish,
        /// and runs without it when it fails.
        /// </summary>
        private void GetStates() {
            var request = new AddressService().GetStatesAsync();
            // On failure the form is still set up, on the UI thread, with _states left null.
            request.HandleError(this, true, failed => RunOnUiThread(SetupView));
            request.OnSucess(this, response => {
                _states = response.Result;
                SetupView();
            });
        }

        private void SetupView() {
            // An AddressId of 0 or a missing one means a new address; any other value loads that
            // address for editing.
            var addressId = Intent.GetIntExtra("AddressId", 0);
            _email = Intent.GetStringExtra("UserEmail");
            _customerId = Intent.GetIntExtra("EcomId", 0);

            if (addressId == 0) {
                _address = new AddressViewModel();
            } else {
                // Only the success callback hides this dialog.
                ShowProgressDialog(true);

                var request = new AddressService().GetAddressAsync(addressId);
                request.HandleError(this);
                request.OnSucess(this, response => {
                    HideProgressDialog();

                    _address = response.Result;
                    txtFirstName.Text = _address.FirstName;
                    txtLastName.Text = _address.LastName;
                    txtAddress1.Text = _address.Address1;
                    txtAddress2.Text = _address.Address2;
                    txtCity.Text = _address.City;
                    lblState.Text = _address.StateProvinceName;
                    lblCountry.Text = _address.CountryName;
                    txtZip.Text = _address.Zip;
                    txtPhoneNumber.Text = _address.PhoneNumber;
                    // Setting the Text properties above fired the TextChanged handlers, so the
                    // flag is cleared after them to treat the freshly loaded form as unedited.
                    _unsavedChanges = false;

                    // The abbreviation comes from the matching entry in _states when there is one.
                    // If the list is null or has no entry with this id, it falls back to the
                    // stored name, so both Name and Abbreviation hold that name.
                    _state = new StateProvinceViewModel { Id = _address.StateProvinceId.Value, Name = _address.StateProvinceName, Abbreviation = _states?.FirstOrDefault(s => s.Id == _address.StateProvinceId)?.Abbreviation ?? _address.StateProvinceName };
                    _country = new CountryViewModel { Id = _address.CountryId, Name = _address.CountryName };

                    // Shows the check icons for the fields just filled. A new address gets no
                    // icons until a field loses or gains focus.
                    ValidateForm();
                });
            }
        }

        private void AddPickStateClick() {
            llSelectState.Click += (sender, e) => {
                var i = new Intent(this, typeof(DropDownListActivity));
                i.PutExtra("Type", "State");
                // Request code 0 is the one OnActivityResult treats as a state pick.
                StartActivityForResult(i, 0);
            };
        }

        private void AddPickCountryClick()
        {
            llSelectCountry.Click += (sender, e) => {
                var i = new Intent(this, typeof(DropDownListActivity));
                i.PutExtra("Type", "Country");
                // Request code 3 is the one OnActivityResult treats as a country pick.
                StartActivityForResult(i, 3);
            };
        }

        private void AddChangedEvents() {
            txtFirstName.FocusChange += (sender, e) => { ValidateForm(); };
            txtLastName.FocusChange += (sender, e) => { ValidateForm(); };
            txtAddress1.FocusChange += (sender, e) => { ValidateForm(); };
            txtCity.FocusChange += (sender, e) => { ValidateForm(); };
            txtZip.FocusChange += (sender, e) => { ValidateForm(); };
            txtPhoneNumber.FocusChange += (sender, e) => { ValidateForm(); };

            // Any text change sets the flag, but for the fields filled in by SetupView when an
            // existing address loads. Picking a state or country sets it too.
            txtFirstName.TextChanged += (sender, e) => { _unsavedChanges = true; };
            txtLastName.TextChanged += (sender, e) => { _unsavedChanges = true; };
            txtAddress1.TextChanged += (sender, e) => { _unsavedChanges = true; };
            txtAddress2.TextChanged += (sender, e) => { _unsavedChanges = true; };
            txtCity.TextChanged += (sender, e) => { _unsavedChanges = true; };
            txtZip.TextChanged += (sender, e) => { _unsavedChanges = true; };
            txtPhoneNumber.TextChanged += (sender, e) => { _unsavedChanges = true; };
        }

        /// <summary>
        /// Only toggles the check icons and never blocks a save. State and country count as filled
        /// unless their label text exactly equals the placeholder string.
        /// </summary>
        private void ValidateForm() {
            imgFirstNameCheck.Visibility = string.IsNullOrEmpty(txtFirstName.Text) ? ViewStates.Invisible : ViewStates.Visible;
            imgLastNameCheck.Visibility = string.IsNullOrEmpty(txtLastName.Text) ? ViewStates.Invisible : ViewStates.Visible;
            imgAddressCheck.Visibility = string.IsNullOrEmpty(txtAddress1.Text) ? ViewStates.Invisible : ViewStates.Visible;
            imgCityCheck.Visibility = string.IsNullOrEmpty(txtCity.Text) ? ViewStates.Invisible : ViewStates.Visible;
            imgZipCheck.Visibility = string.IsNullOrEmpty(txtZip.Text) ? ViewStates.Invisible : ViewStates.Visible;
            imgPhoneCheck.Visibility = string.IsNullOrEmpty(txtPhoneNumber.Text) ? ViewStates.Invisible : ViewStates.Visible;
            imgStateCheck.Visibility = lblState.Text == "Pick State" ? ViewStates.Invisible : ViewStates.Visible;
            imgCountryCheck.Visibility = lblCountry.Text == "Pick Country" ? ViewStates.Invisible : ViewStates.Visible;
        }

        private void AddSaveClick() {
            btnSave.Click += (sender, e) => {
                // The dialog stays up through both network calls. It is hidden only on the error
                // alert, on Cancel, or when the save succeeds.
                ShowProgressDialog(true);

                // _state and _country may still be null here, for example on a new address where
                // nothing was picked.
                var validated = Validator.ValidateAddress(txtFirstName.Text, txtLastName.Text, txtAddress1.Text,
                    txtCity.Text, txtZip.Text, txtPhoneNumber.Text, _state, _country);

                if (validated) {
                    _address.FirstName = txtFirstName.Text;
                    _address.LastName = txtLastName.Text;
                    _address.Email = _email;
                    _address.Address1 = txtAddress1.Text;
                    _address.Address2 = txtAddress2.Text;
                    _address.City = txtCity.Text;
                    _address.StateProvinceId = _state.Id;
                    // The label shows the state's Name, but the saved name is its Abbreviation, so
                    // an address reloaded later shows the abbreviation.
                    _address.StateProvinceName = _state.Abbreviation;
                    _address.Zip = txtZip.Text;
                    _address.CountryId = _country.Id;
                    _address.CountryName = _country.Name;
                    _address.PhoneNumber = txtPhoneNumber.Text;
                    _address.CustomerId = _customerId;

                    // The address is validated with FedEx before any save. A failed call goes to
                    // HandleError and nothing is saved.
                    var request = new AddressService().ValidateWithFedExAsync(_address);
                    request.HandleError(this);
                    request.OnSucess(this, response => {
                        var result = response.Result;

                        // Any returned error stops the save. The errors are joined with commas
                        // into one alert, and the form stays open for changes.
                        if (result.Errors.Any()) {
                            HideProgressDialog();

                            new AlertDialog.Builder(this).SetTitle("Error")
                               .SetMessage("An error occurred when validating the address: " + (string.Join(", ", result.Errors)))
                               .SetPositiveButton("OK", (s1, e1) => {})
                               .Show();

                            return;
                        }

                        // The user gets three choices for the corrected address: save it, save the
                        // original as entered, or cancel.
                        if (result.AddressWasFixed) {
                            new AlertDialog.Builder(this).SetTitle("")
                               .SetMessage("We found this address, is this correct ?\n\n" +
                                           result.FixedAddress.Address1 + "\n" +
                                           (!string.IsNullOrEmpty(result.FixedAddress.Address2) ? result.FixedAddress.Address2 + "\n" : "") +
                                            result.FixedAddress.City + ", " + result.FixedAddress.State + " " + result.FixedAddress.ZipCode + "\n" +
                                            result.FixedAddress.Country)
                               .SetPositiveButton("Yes and Save", (s1, e1) => {
                                   // Street, second line, city and zip are taken from the
                                   // corrected address. The country is never taken from it.
                                   _address.Address1 = result.FixedAddress.Address1;
                                   _address.Address2 = result.FixedAddress.Address2;
                                   _address.City = result.FixedAddress.City;
                                   _address.Zip = result.FixedAddress.ZipCode;
                                   // The corrected state is an abbreviation and is mapped back to
                                   // a list entry. If there is no match, or _states is null, the
                                   // state the user chose is kept.
                                   var fixedState = _states?.Where(i => i.Abbreviation == result.FixedAddress.State).FirstOrDefault();
                                   if (fixedState != null) {
                                       _address.StateProvinceId = fixedState.Id;
                                       _address.StateProvinceName = fixedState.Abbreviation;
                                   }
                                   SaveAndDismiss();
                               })
                               .SetNegativeButton("No and Save", (s1, e1) => {
                                   // Saves the address exactly as the user entered it.
                                   SaveAndDismiss();
                               })
                               .SetNeutralButton("Cancel", (s1, e1) => {
                                   // Cancel only hides the progress dialog. The form stays open,
                                   // and Save can be pressed again.
                                   HideProgressDialog();
                               })
                               .Show();

                            return;
                        }

                        // There were no errors and no correction, so the address is saved as
                        // entered.
                        SaveAndDismiss();
                    });
                } else {
                    HideProgressDialog();

                    new AlertDialog.Builder(this).SetTitle("Missing Information")
                        .SetMessage("A required field is missing, please review.")
                        .SetPositiveButton("OK", (s1, e1) => {})
                            .Show();
                }
            };
        }

        /// <summary>
        /// Every successful path through Save ends here. The caller receives Result.Ok only after
        /// the service accepts the address.
        /// </summary>
        private void SaveAndDismiss() {
            var request = new AddressService().AddUpdateAddressAsync(_address);
            request.HandleError(this);
            request.OnSucess(this, response => {
                HideProgressDialog();

                SetResult(Result.Ok);
                this.Finish();
            });
        }

        private void AddBackClick() {
            btnBack.Click += (sender, e) => {
                // The alert shown here comes from the base activity.
                if (_unsavedChanges) {
                    AlertUnsavedChanges();
                } else {
                    this.Finish();
                }
            };
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) {

            // A result that is not Ok, such as a cancelled picker, leaves the current selection
            // and the flag unchanged.
            if (requestCode == 0 && resultCode == Result.Ok) {
                _state = data.GetObject<StateProvinceViewModel>("SelectedState");
                lblState.Text = _state.Name;
                // Set here by hand because the labels have no TextChanged handlers.
                _unsavedChanges = true;
            } else if (requestCode == 3 && resultCode == Result.Ok) {
                _country = data.GetObject<CountryViewModel>("SelectedCountry");
                lblCountry.Text = _country.Name;
                _unsavedChanges = true;
            }
        }
    }
}
