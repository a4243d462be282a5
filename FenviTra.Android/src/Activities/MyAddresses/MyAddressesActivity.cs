/*
 * Shows the signed-in user's saved addresses and opens the edit screen to add or change one.
 * Loading is a chain of callbacks. It fetches the current user, then looks up their e-commerce
 * customer, first creating that customer and restarting if none exists. It then fetches the
 * addresses for that customer id into the list. _myInfo and _ecomId are filled by this chain and
 * read later by the click handlers, and returning from the edit screen with an OK result reruns
 * the whole chain.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Melvalio.Poco.Models.Authentication;
using Melvalio.Poco.Models.Inventory;
using Melvalio.Poco.Models.Loyalty;
using Melvalio.Poco.Models.Users;
using Melvalio.SDK.Services;
using FenviTra.Android.Activities.EditAddress;
using FenviTra.Shared.Service;
using Mobile.Extensions.Android.Adapters;
using Mobile.Extensions.Android.Extensions;
using Mobile.Extensions.Android.Models;
namespace FenviTra.Android.Activities.MyAddresses {
	[Activity(Label = "MyAddressesActivity")]
	public class MyAddressesActivity : BaseActivity {
		private ImageButton btnBack { get; set; }
		private Button btnAdd { get; set; }
		private ListView lvMyAddresses { get; set; }
		/// <summary>
		/// Built on the first successful load and reused, so later reloads only swap its items.
		/// </summary>
		private CustomListAdapter<AddressViewModel> _adapter;
		private MyInfoViewModel _myInfo;
		private int _ecomId;
		protected override void OnCreate(Bundle savedInstanceState) {
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.MyAddressesLayout);
			PopulateViewProperties();
			GetEcomUser();
			AddListClick();
			AddAddClick();
			AddBackClick();
		}
		/// <summary>
		/// The progress dialog shown here is hidden only in GetData's callback, so it stays up
		/// across the user fetch, the customer lookup, any customer creation and the address fetch.
		/// </summary>
		private void GetEcomUser() {
			this.ShowProgressDialog();
			new ServiceApi().GetCurrentUserInfoAsync().HandleError(this).OnSucess(this, response => {
				_myInfo = response.Result;
				new UserService().GetEcomCustomerAsync(_myInfo.Id).HandleError(this).OnSucess(this, response2 => {
					var profile = response2.Result;
					// A null customer means none exists yet; after creating one, the chain
					// restarts from the user fetch instead of continuing, so _ecomId comes from a
					// fresh lookup.
					if (profile == null) {
						CreateEcomProfile();
						return;
					}
					_ecomId = profile.Id;
					GetData();
				});
			});
		}
		private void GetData() {
			new AddressService().GetAddressesAsync(_ecomId).HandleError(this).OnSucess(this, response => {
				if (_adapter is null) {
					_adapter = new CustomListAdapter<AddressViewModel>(response.Result, GetView);
					_adapter.NoContentText = "No addresses on file";
				}
				_adapter.Items = response.Result;
				lvMyAddresses.Adapter = _adapter;
				this.HideProgressDialog();
			});
		}
		/// <summary>
		/// Called by the adapter for each row. A recycled convertView keeps the visibility and text
		/// of the row it showed before, so every field's visibility and text is set again on each
		/// call.
		/// </summary>
		private View GetView(AddressViewModel item, int position, View convertView, ViewGroup parent) {
			var view = convertView;
			if (view is null) {
				view = LayoutInflater.Inflate(Resource.Layout.AddressListItem, null);
				(view as ViewGroup).SetViewFont();
			}
			// The name line hides only when both parts are empty; with just LastName "Smith" it
			// shows " Smith" with a leading space.
			view.FindViewById<TextView>(Resource.Id.name).Visibility = string.IsNullOrEmpty(item.FirstName) && string.IsNullOrEmpty(item.LastName) ? ViewStates.Gone : ViewStates.Visible;
			view.FindViewById<TextView>(Resource.Id.address1).Visibility = string.IsNullOrEmpty(item.Address1) ? ViewStates.Gone : ViewStates.Visible;
			view.FindViewById<TextView>(Resource.Id.address2).Visibility = string.IsNullOrEmpty(item.Address2) ? ViewStates.Gone : ViewStates.Visible;
			view.FindViewById<TextView>(Resource.Id.citystatezip).Visibility = string.IsNullOrEmpty(item.City) && string.IsNullOrEmpty(item.StateProvinceName) && string.IsNullOrEmpty(item.Zip) ? ViewStates.Gone : ViewStates.Visible;
			view.FindViewById<TextView>(Resource.Id.country).Visibility = string.IsNullOrEmpty(item.CountryName) ? ViewStates.Gone : ViewStates.Visible;
			view.FindViewById<TextView>(Resource.Id.phonenumber).Visibility = string.IsNullOrEmpty(item.PhoneNumber) ? ViewStates.Gone : ViewStates.Visible;
			view.FindViewById<TextView>(Resource.Id.name).Text = item.FirstName + " " + item.LastName;
			view.FindViewById<TextView>(Resource.Id.address1).Text = item.Address1;
			view.FindViewById<TextView>(Resource.Id.address2).Text = item.Address2;
			// Parts are joined without checks, e.g. City "Austin", no state and Zip "78701" give
			// "Austin,  78701"; the line hides only when all three are empty.
			view.FindViewById<TextView>(Resource.Id.citystatezip).Text = item.City + ", " + item.StateProvinceName + " " + item.Zip;
			view.FindViewById<TextView>(Resource.Id.country).Text = item.CountryName;
			view.FindViewById<TextView>(Resource.Id.phonenumber).Text = "Phone Number: " + item.PhoneNumber;
			return view;
		}
		private void AddListClick() {
			lvMyAddresses.ItemClick += (sender, e) => {
				var item = _adapter.Items[e.Position];
				var i = new Intent(this, typeof(EditAddressActivity));
				i.PutExtra("EcomId", _ecomId);
				i.PutExtra("AddressId", item.Id);
				i.PutExtra("UserEmail", _myInfo.Email);
				StartActivityForResult(i, 0);
			};
		}
		private void CreateEcomProfile() {
			MelvalioSsoUser user = new MelvalioSsoUser() {
				Id = _myInfo.Id,
				FirstName = _myInfo.FirstName,
				LastName = _myInfo.LastName,
				Email = _myInfo.Email,
				ClientId = ServiceApiBase.ClientId
			};
			new UserService().CreateEcomCustomerAsync(user).HandleError(this).OnSucess(this, response => {
				GetEcomUser();
			});
		}
		/// <summary>
		/// Same request code and extras as a row click, but without AddressId.
		/// </summary>
		private void AddAddClick() {
			btnAdd.Click += (sender, e) => {
				var i = new Intent(this, typeof(EditAddressActivity));
				i.PutExtra("EcomId", _ecomId);
				i.PutExtra("UserEmail", _myInfo.Email);
				StartActivityForResult(i, 0);
			};
		}
		private void AddBackClick() {
			btnBack.Click += (sender, e) => {
				Finish();
			};
		}
		/// <summary>
		/// Both the add and the row-click launches use request code 0; only an OK result reloads,
		/// so backing out of the edit screen leaves the list as it is.
		/// </summary>
		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data) {
			if (requestCode == 0 && resultCode == Result.Ok) {
				GetEcomUser();
			}
		}
	}
}
