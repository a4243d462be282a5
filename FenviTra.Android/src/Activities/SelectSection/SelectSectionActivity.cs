/*
 * Shows one of three lists, chosen by the "Section" intent extra: handgun guide options read from
 * settings, bullet guide sections grouped under header rows, or cartridge guide caliber records
 * that can be filtered by owned and new. OnCreate picks the mode and starts loading, then wires
 * the back, list click, search and toggle handlers. The handlers share _selectedSection,
 * _isReloadingSection and the two filter flags. Tapping a handgun option loads its bullet guide
 * sections into the same list. Tapping a caliber saves it in settings and returns its id as
 * "SectionSelected" with Result.Ok.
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
using FenviTra.Poco.Enums;
using FenviTra.Poco.Models;
using FenviTra.Shared.Models;
using FenviTra.Shared.Service;
using Mobile.Extensions.Android.Adapters;
using Mobile.Extensions.Android.Extensions;
using Mobile.Extensions.Android.Interfaces;
using Newtonsoft.Json;
using Plugin.Settings;

namespace FenviTra.Android.Activities.SelectSection
{
	[Activity(Label = "SelectSectionActivity")]
    public class SelectSectionActivity : BaseActivity
	{
        private CustomListAdapter<BulletGuideListItem> _adapterBulletGuide;
        private CustomListAdapter<CaliberMobileViewModel> _adapterReloadingData;
		private CustomListAdapter<SectionMobileViewModel> _adapterHandgunOptions;
		private SectionMobileViewModel _selectedSection;
		private List<SectionMobileViewModel> _handgunGuideList;
		/// <summary>
		/// Set only in cartridge guide mode; Filter, Toggle and the list click use it to decide
		/// which adapter they work on.
		/// </summary>
		private bool _isReloadingSection;
		private bool _showOwned;
		/// <summary>
		/// May start true from the "ShowNew" extra, but it filters the list only once the caliber
		/// records have loaded.
		/// </summary>
		private bool _showNew;

		private ImageButton btnBack { get; set; }
		private ListView lvSections { get; set; }
		private EditText txtSearch { get; set; }
		private LinearLayout llShowOwned { get; set; }
		private LinearLayout llShowNew { get; set; }
		private ImageView imgOwnedCheckbox { get; set; }
		private ImageView imgNewCheckbox { get; set; }
		private LinearLayout llFilter { get; set; }

		#region SetupPage


		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.section_select);

			this.PopulateViewProperties();
			// Keeps the keyboard closed when the screen opens, even though the search box is on
			// it.
			Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
			// A missing "Section" extra reads as an empty string, which deserializes to null, and
			// that null is what selects the handgun list mode; later code tests _selectedSection
			// for null to tell the modes apart.
			_selectedSection = JsonConvert.DeserializeObject<SectionMobileViewModel>(Intent.GetStringExtra("Section") ?? "");
			_showNew = Intent.GetBooleanExtra("ShowNew", false);
			if (_selectedSection == null)
			{
				// The handgun list is read from settings, not fetched, so it must have been saved
				// under "HandgunList" before this screen opens; without it the list is empty.
				_handgunGuideList = JsonConvert.DeserializeObject<List<SectionMobileViewModel>>(CrossSettings.Current.GetValueOrDefault("HandgunList", "")) ?? new List<SectionMobileViewModel>();
				llFilter.Visibility = ViewStates.Gone;
				HandgunGuideOptions();
			}
			else
			{
				if (_selectedSection.Type == SectionType.BulletGuide)
				{
					llFilter.Visibility = ViewStates.Gone; 
					GetBulletGuideSections();
				}
				else if (_selectedSection.Type == SectionType.CartridgeGuide)
				{
					_isReloadingSection = true;
					// Only registered users see the owned/new filter row; other users get the
					// search box only.
					llFilter.Visibility = ServiceApi.RegisteredUser() ? ViewStates.Visible : ViewStates.Gone;
					GetReloadingDataSections();
				}
            }


			AddBackButtonClick();
			AddListClick();
			SetupSearch();
			SetupToggle();
		}

		private void HandgunGuideOptions()
		{
			ShowProgressDialog();
			if (_adapterHandgunOptions == null)
			{
				// The list comes from settings rather than a fetch, so the progress dialog is
				// shown and hidden at once.
				_adapterHandgunOptions = new CustomListAdapter<SectionMobileViewModel>(_handgunGuideList, GetHandgunOptionsView);
				_adapterHandgunOptions.NoContentText = "Nothing Found";
				lvSections.Adapter = _adapterHandgunOptions;
			}
			HideProgressDialog();
		}
		private View GetHandgunOptionsView(SectionMobileViewModel item, int position, View convertView, ViewGroup parent)
		{
			View view = convertView;
			if (view == null)
			{
				view = LayoutInflater.Inflate(Resource.Layout.section_select_item, null);
				(view as ViewGroup).SetViewFont();
			}
			SetSectionName(view, item.Name);
			return view;
		}

        private void GetBulletGuideSections()
		{
			ShowProgressDialog();

			// In handgun mode this Id belongs to the option the user tapped, which the list click
			// stores in _selectedSection first.
			Task<List<BulletGuideListItem>> getBulletGuideSections = new ServiceApi(false).GetGroupedBulletGuideSection(_selectedSection.Id);
			getBulletGuideSections.
				  HandleError(this)
				 .OnSucess(this, (Task<List<BulletGuideListItem>> response) =>
				 {
					 HideProgressDialog();

					 List<BulletGuideListItem> items = response.Result;

					 // Replaces whatever adapter the list had, including the handgun options.
					 // _selectedSection is now set, so later taps take the bullet guide branch.
					 _adapterBulletGuide = new CustomListAdapter<BulletGuideListItem>(items, GetGuideView);
					 _adapterBulletGuide.NoContentText = "Nothing Found";
					 lvSections.Adapter = _adapterBulletGuide;
				 });
		}
		private View GetGuideView(BulletGuideListItem item, int position, View convertView, ViewGroup parent)
		{
			View view = convertView;
			// convertView is not reused because header and caliber rows use different layouts.
			// Inflating every row keeps a recycled header from being shown as a caliber row.
			if (!string.IsNullOrEmpty(item.Header))
			{
				view = LayoutInflater.Inflate(Resource.Layout.main_list_item_divider, null);
				view.FindViewById<TextView>(Resource.Id.tvHeaderText).Text = item.Header;
			}
			else
			{
				view = LayoutInflater.Inflate(Resource.Layout.section_select_item, null);
				SetSectionName(view, item.BulletGuideCaliberRecord.Name);
			}


			(view as ViewGroup).SetViewFont();
			return view;
		}

		private void GetReloadingDataSections()
		{   
			ShowProgressDialog();

			Task<List<CaliberMobileViewModel>> getReloadingDataSections = new ServiceApi(false).GetCaliberRecords(_selectedSection.Id);
			getReloadingDataSections.
				  HandleError(this)
				 .OnSucess(this, (Task<List<CaliberMobileViewModel>> response) =>
				 {
					 HideProgressDialog();
					 _adapterReloadingData = new CustomListAdapter<CaliberMobileViewModel>(response.Result, GetReloadingView);
					 _adapterReloadingData.NoContentText = "Nothing Found";
					 lvSections.Adapter = _adapterReloadingData;

					 // Opening with ShowNew applies the filter here, because Toggle returns early
					 // until this adapter exists. The checkbox image is set to match, as the click
					 // handler would set it.
					 if (_showNew)
					 {
						 Toggle();
						 imgNewCheckbox.SetImageResource(Resource.Drawable.icon_checked);
                     }
				 });
		}

		private View GetReloadingView(CaliberMobileViewModel item, int position, View convertView, ViewGroup parent)
		{
			View view = convertView;
			if (view == null)
			{
				view = LayoutInflater.Inflate(Resource.Layout.section_select_item, null);
				(view as ViewGroup).SetViewFont();
			}


			SetSectionName(view, item.Name);
			view.FindViewById<ImageView>(Resource.Id.imgOwnedCheck).Visibility = item.Purchased ? ViewStates.Visible : ViewStates.Gone;
			// The new mark uses the same test that Toggle applies when filtering for new records.
			view.FindViewById<ImageView>(Resource.Id.imgNewCheck).Visibility = (item.ViewablePrePublish || item.IsNew.Value) ? ViewStates.Visible : ViewStates.Gone;
			return view;
		}

		#endregion

		#region EventHandlers

		private void AddListClick()
		{
			lvSections.ItemClick += (sender, e) =>
			{
				// A null selection means handgun mode: the tap does not finish the screen but
				// reloads the list with the chosen option's bullet guide sections.
				if (_selectedSection == null)
				{
					var section = _adapterHandgunOptions.Items[e.Position];
					_selectedSection = section;
					GetBulletGuideSections();
				}
				else
				{
					
					if (_isReloadingSection)
                    {
						var record = _adapterReloadingData.Items[e.Position];
						// The id is saved in settings as well as returned in the result intent.
						CrossSettings.Current.AddOrUpdateValue("CaliberId", record.Id);

						var intent = new Intent();
						intent.PutExtra("SectionSelected", record.Id);

						SetResult(Result.Ok, intent);
						Finish();
					}					
					else
					{
						var record = _adapterBulletGuide.Items[e.Position];
						// Header rows have no caliber record, so tapping a header does nothing.
						if (record.BulletGuideCaliberRecord != null)
						{
							CrossSettings.Current.AddOrUpdateValue("CaliberGuide", JsonConvert.SerializeObject(record.BulletGuideCaliberRecord));

							var intent = new Intent();
							intent.PutExtra("SectionSelected", record.BulletGuideCaliberRecord.Id);

							SetResult(Result.Ok, intent);
							Finish();
						}
					}

				}
			};
		}

		private void SetSectionName(View view, string name)
		{
			// Splits the name into a main part and a bracketed size. For "9mm Luger (9x19)" the
			// name shows "9mm Luger " and the size shows "(9x19)". Only the text up to a second
			// '(' is kept, so anything after it is not shown.
			if (name.Contains("("))
			{
				string[] splitCaliber = name.Split('(');
				view.FindViewById<TextView>(Resource.Id.tvSectionName).Text = splitCaliber[0];
				view.FindViewById<TextView>(Resource.Id.tvSectionSize).Text = "(" + splitCaliber[1];
				view.FindViewById<TextView>(Resource.Id.tvSectionSize).Visibility = ViewStates.Visible;
			}
			else
			{
				view.FindViewById<TextView>(Resource.Id.tvSectionName).Text = name;
				view.FindViewById<TextView>(Resource.Id.tvSectionSize).Visibility = ViewStates.Gone;
			}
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
			// In handgun mode both adapters are null, so searching leaves the handgun options
			// unfiltered.
			if (_adapterBulletGuide == null && _adapterReloadingData == null)
			{
				return;
			}

			// Filter and Toggle each rebuild Items from AllItems, so a search replaces any
			// owned/new filter, and toggling a filter replaces the search result.
			if (string.IsNullOrEmpty(this.txtSearch.Text))
			{
				if (_isReloadingSection)
				{
					_adapterReloadingData.Items = _adapterReloadingData.AllItems;
				}
				else
				{
					_adapterBulletGuide.Items = _adapterBulletGuide.AllItems;
				}
			}
			else
			{
				var searchText = this.txtSearch.Text.ToLower();
				
				if (_isReloadingSection)
				{
					_adapterReloadingData.Items = _adapterReloadingData.AllItems.Where(i => i.Name.ToLower().Contains(searchText)).ToList();
				}
				else
				{
					// Header rows have no caliber record, so a search drops them. Clearing the
					// search brings back the full list with its headers.
					_adapterBulletGuide.Items = _adapterBulletGuide.AllItems.Where(i => i.BulletGuideCaliberRecord != null && i.BulletGuideCaliberRecord.Name.ToLower().Contains(searchText)).ToList();
				}
			}

			if (_isReloadingSection)
			{
				_adapterReloadingData.NotifyDataSetChanged();
			}
			else
			{
				_adapterBulletGuide.NotifyDataSetChanged();
			}			
		}

		private void SetupToggle()
		{

			llShowOwned.Click += (sender, e) =>
			{
				// Each tap flips the flag, swaps the checkbox image to match, and then reapplies
				// the filter.
				_showOwned = !_showOwned;
				imgOwnedCheckbox.SetImageResource(_showOwned ? Resource.Drawable.icon_checked : Resource.Drawable.icon_unchecked);

				Toggle();
			};

			llShowNew.Click += (sender, e) =>
			{
				_showNew = !_showNew;
				imgNewCheckbox.SetImageResource(_showNew ? Resource.Drawable.icon_checked : Resource.Drawable.icon_unchecked);

				Toggle();
			};
		}


		/// <summary>
		/// Picks one of four filters from the two flags: owned only keeps Purchased records, new
		/// only keeps pre-publish or new ones, both keeps records that are either, and neither
		/// shows all. For example, a purchased record that is not new shows with owned alone or
		/// with both flags on, but not with new alone.
		/// </summary>
		private void Toggle()
		{
			// Taps made before the records load only flip the flags and checkbox images; the list
			// is not filtered yet.
			if (_adapterReloadingData == null)
			{
				return;
			}

			if (_isReloadingSection)
			{
				if (_showOwned && !_showNew)
				{
					_adapterReloadingData.Items = _adapterReloadingData.AllItems.Where(i => i.Purchased).ToList();
				}
				else if (!_showOwned && _showNew)
				{
					_adapterReloadingData.Items = _adapterReloadingData.AllItems.Where(i => i.ViewablePrePublish || i.IsNew.Value).ToList();
				}
				else if (_showOwned && _showNew)
				{
					_adapterReloadingData.Items = _adapterReloadingData.AllItems.Where(i => i.Purchased || (i.ViewablePrePublish || i.IsNew.Value)).ToList();
				}
				else
				{
					_adapterReloadingData.Items = _adapterReloadingData.AllItems;
				}
			}

			_adapterReloadingData.NotifyDataSetChanged();
		}

		private void AddBackButtonClick()
		{
			btnBack.Click += (sender, e) =>
			{
				Finish();
			};
		}

		#endregion
	}
}
