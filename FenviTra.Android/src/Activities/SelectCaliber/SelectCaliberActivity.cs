/*
 * Lets the user pick one caliber from a searchable list and hands it back to the calling activity.
 * OnCreate binds the views and starts GetData, which fetches the calibers for the edition id kept
 * in settings; its callback builds the adapter and attaches it to the list. Typing in the search
 * box narrows the adapter's shown items by name. Tapping a row returns that record under
 * "PickedCaliber" with Result.Ok, while the back button finishes without setting a result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using FenviTra.Poco.Models;
using FenviTra.Shared.Models;
using FenviTra.Shared.Service;
using Mobile.Extensions.Android.Adapters;
using Mobile.Extensions.Android.Extensions;
using Mobile.Extensions.Android.Interfaces;
using Plugin.Settings;

namespace FenviTra.Android.Activities.SelectCaliber
{
	[Activity(Label = "SelectCaliberActivity")]
	public class SelectCaliberActivity : BaseActivity
	{
		CustomListAdapter<CaliberRecord> _adapter;

		private ImageButton btnBack { get; set; }
		private ListView lvAllCalibers { get; set; }
		private EditText txtSearch { get; set; }

		#region SetupPage
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.caliber_select);

			this.PopulateViewProperties();

			GetData();
			AddListClickEvent();
			AddBackClickEvent();
			SetupSearch();
		}

		

		private void GetData()
		{
			ShowProgressDialog();

			// A missing "EditionId" setting yields an empty string, and the request is still made
			// with it.
			var bulletGuideEdition = CrossSettings.Current.GetValueOrDefault("EditionId", "");

			Task<List<CaliberRecord>> getAllCalibers = new ServiceApi(false).GetAllCalibers(bulletGuideEdition);
			getAllCalibers.
				  HandleError(this)
				 .OnSucess(this, (Task<List<CaliberRecord>> response) =>
				 {
					 var items = response.Result;

					 // The adapter is created once, so NoContentText and the GetView binding are
					 // set only on first load; later loads just replace AllItems.
					 if (_adapter == null)
					 {
						 _adapter = new CustomListAdapter<CaliberRecord>(items, GetView);
						 _adapter.NoContentText = "No Calibers found.";
					 }
					 _adapter.AllItems = items;

					 lvAllCalibers.Adapter = _adapter;
					 HideProgressDialog();
				 });
		}

		private View GetView(CaliberRecord item, int position, View convertView, ViewGroup parent)
		{
			View view = convertView;
			// A recycled row keeps its layout and font, so inflating and SetViewFont run only for
			// new rows, and only the caliber name is rebound.
			if (view == null)
			{
				view = LayoutInflater.Inflate(Resource.Layout.caliber_select_item, null);
				(view as ViewGroup).SetViewFont();
			}

			view.FindViewById<TextView>(Resource.Id.lblCaliberName).Text = item.Name;
            return view;
		}
		#endregion

		#region EventHandlers
		private void AddListClickEvent()
		{
			lvAllCalibers.ItemClick += (sender, e) =>
			{
				// Items is the filtered list currently on screen, so the position matches it. For
				// example, after a search leaves two rows, tapping the second row returns the
				// second match, not the second caliber overall.
				var record = _adapter.Items[e.Position];
				var intent = new Intent();
				intent.PutExtra("PickedCaliber", record);

				SetResult(Result.Ok, intent);
				Finish();
			};
		}

		private void SetupSearch()
		{
			this.txtSearch.TextChanged += (sender, e) =>
			{
				Filter();
			};

			this.txtSearch.EditorAction += (sender, e) =>
			{
				InputMethodManager mgr = (InputMethodManager)this.GetSystemService(Context.InputMethodService);
				mgr.HideSoftInputFromWindow(this.txtSearch.WindowToken, HideSoftInputFlags.None);
			};
		}

		private void Filter()
		{
			// Text typed before the fetch returns is ignored here, so the list shows every caliber
			// until the search text changes again.
			if (_adapter == null)
			{
				return;
			}

			if (string.IsNullOrEmpty(this.txtSearch.Text))
			{
				_adapter.Items = _adapter.AllItems;
			}
			else
			{
				// Both sides are lower-cased, so the match ignores case and finds the text
				// anywhere in the name: "win" matches ".308 Winchester".
				var searchText = this.txtSearch.Text.ToLower();
				_adapter.Items = _adapter.AllItems.Where(m => m.Name.ToLower().Contains(searchText)).ToList();
			}

			_adapter.NotifyDataSetChanged();

		}

		private void AddBackClickEvent()
		{
			btnBack.Click += (sender, e) =>
			{
				Finish();
			};
		}
        #endregion
    }
}
