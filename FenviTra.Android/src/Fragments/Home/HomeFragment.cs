/*
 * Builds the home screen for the edition chosen and stored in settings, and sends users to the
 * edition picker when none is stored. When an edition is stored, unregistered users get a login
 * prompt, while registered users are registered for push and may be asked for a marketing
 * preference. It then loads the sections grid, the video pager and the edition name, and wires up
 * each button. Section taps open the selection screen with a request code that encodes the section
 * type. Results from that screen, and embedded PDF taps, are passed to the host through
 * MenuItemClick. The QR button redeems a scanned code and then opens a checkout page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using FenviTra.Android.Activities.Editions;
using FenviTra.Android.Activities.NotificationDetails;
using FenviTra.Android.Activities.SelectSection;
using FenviTra.Android.Adapter;
using FenviTra.Android.Fragments.Base;
using FenviTra.Android.Fragments.Menu;
using FenviTra.Poco.Enums;
using FenviTra.Shared.Models;
using FenviTra.Shared.Service;
using Melvalio.Poco.Models.Catalog;
using System.Threading.Tasks;
using Melvalio.Poco.Models.Users;
using System.Net.Http;
using Square.Picasso;
using Newtonsoft.Json;
using Me.Relex;
using Melvalio.SDK.Services;
using ZXing.Mobile;
using Plugin.Settings;
using Mobile.Extensions.Android.Extensions;
using Mobile.Extensions.Android.Adapters;
using FenviTra.Android.CustomViews;
using FenviTra.Poco.Models;

namespace FenviTra.Android.Fragments.Home
{
	public class HomeFragment : BaseFragment
	{
		/// <summary>
		/// Created on the first sections response and kept; later responses replace its Items and
		/// AllItems on the same instance.
		/// </summary>
		CustomListAdapter<SectionMobileViewModel> _adapter;
		/// <summary>
		/// Replaced by a new adapter on every successful video response.
		/// </summary>
		VideoAdapter _videoAdapter;

		ImageButton btnMenu { get; set; }
		ImageButton btnChooseEdition { get; set; }
		ExpandableHeightGridView gvSections { get; set; }

		CircleIndicator ciIndicator { get; set; }

		global::Android.Support.V4.View.ViewPager vpPager { get; set; }

		TextView lblHomeHeader { get; set; }
		ImageButton btnQrScan { get; set; }
		/// <summary>
		/// Host callback that receives an action name and a value: "EmbeddedPdf" with a section id
		/// from grid taps, and "ReloadingData" or "BulletGuide" with the selection string from
		/// OnActivityResult.
		/// </summary>
		public Action < string, string> MenuItemClick;
        public int NotificationCount;

        public override void OnCreate(Bundle savedInstanceState)
		{
            base.OnCreate(savedInstanceState);
        }

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.fragment_home, null);

			this.PopulateViewProperties(view);
            return view;
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{

			// The empty default means no edition has been chosen; the picker opens and the return
			// skips all data loading and click wiring for this view.
			string editionId = CrossSettings.Current.GetValueOrDefault("EditionId", "");

			if (string.IsNullOrEmpty(editionId))
			{
				Intent i = new Intent(Activity, typeof(EditionsActivity));

				StartActivity(i);

				return;
			}

			if (!ServiceApi.RegisteredUser())
			{
				// The prompt is not cancelled by outside touches, so the user must pick a button:
				// Login dismisses it and calls Logout, and Cancel only dismisses it.
				View view2 = Activity.LayoutInflater.Inflate(Resource.Layout.item_not_logged_in, null);

				(view2 as ViewGroup).SetViewFont();

				var dialog = new AlertDialog.Builder(Activity).SetView(view2).Create();

				dialog.SetCanceledOnTouchOutside(false);

				dialog.Show();

				Button btnLogin = view2.FindViewById<Button>(Resource.Id.btnLogin);

				btnLogin.Click += (sender, e) =>
				{
					dialog.Dismiss();

					Logout();

				};

				Button btnCancelLogin = view2.FindViewById<Button>(Resource.Id.btnCancelLogin);

				btnCancelLogin.Click += (sender, e) =>
				{
					dialog.Dismiss();
				};

				// QR redemption is offered only to registered users.
				btnQrScan.Visibility = ViewStates.Gone;

			}
			else
			{
				GetUserInfo();
				btnQrScan.Visibility = ViewStates.Visible;
			}

			// These calls run for registered and unregistered users alike; each sends its own
			// request and updates its own views in its success callback.
			GetData();
            AddMenuClickEvent();
            AddEditionsClick();
            AddGridItemClick();
            GetHomescreenVideo();
            GetEditionInfo();
			AddQrScanClick();
			MenuFragment.Instance?.RefreshMenu();
		}

		void AddMenuClickEvent()
		{
			btnMenu.Click += (sender, e) =>
			{
                (Activity as MainActivity).dlDrawer.OpenDrawer((Activity as MainActivity).flMenuContainer);
			};
		}

		public void AddEditionsClick()
		{
			btnChooseEdition.Click += (sender, e) =>
			{
				Intent i = new Intent(Activity, typeof(EditionsActivity));
				StartActivity(i);
			};
		}

		/// <summary>
		/// On success with a non-null user, registers for push under the user's id. If
		/// ShouldReceiveMarketingUpdates is still null, it shows a non-cancelable Yes/No dialog and
		/// saves the answer through UpdatePreference.
		/// </summary>
		void GetUserInfo()
		{
			Task<MyInfoViewModel> task = new ServiceApi().GetCurrentUserInfoAsync();

			task.HandleError(ProgressDialogActivity);

			task.OnSucess(ProgressDialogActivity, (Task<MyInfoViewModel> response) =>
			{

				var user = response.Result;

				if (user != null)
				{
					Plugin.PushNotifications.CrossPushNotifications.Current.Register(new string[] { user.Id });

					if (user.ShouldReceiveMarketingUpdates == null)
					{
						new AlertDialog.Builder(Activity).SetTitle("Receive Marketing Updates").SetMessage("Would you like to receive updates on new products from Melvalio?").SetCancelable(false).SetPositiveButton("Yes", (sender2, e) =>
						{
							UpdatePreference(user, true);
						}).SetNegativeButton("No", (sender2, e) =>
						 {
							 UpdatePreference(user, false);

						 }).Show();
					}
				}
			});
        }

		/// <summary>
		/// Sends a user update that copies the id, names and email from the fetched info, forces
		/// IsActive to true and sets the chosen preference; the progress dialog shown here is
		/// hidden only on success.
		/// </summary>
		void UpdatePreference(MyInfoViewModel user, bool answer)
		{
			ShowProgressDialog(true);

			Task<UserViewModel> task = new UserService().UpdateAsync(new UserViewModel
			{
				Id = user.Id,
				FirstName = user.FirstName,
				LastName = user.LastName,
				Email = user.Email,
				IsActive = true,
				ShouldReceiveMarketingUpdates = answer
			});

			task.HandleError(ProgressDialogActivity);

			task.OnSucess(ProgressDialogActivity, (Task<UserViewModel> response) =>
			 {
				 HideProgressDialog();
			 });
		}

		/// <summary>
		/// Reads the same stored edition id as GetData and puts the edition's name in the header
		/// once the request succeeds.
		/// </summary>
		void GetEditionInfo()
		{
			string editionId = CrossSettings.Current.GetValueOrDefault("EditionId", "");

			Task<EditionViewModel> task = new ServiceApi().GetEdition(editionId);

			task.HandleError(ProgressDialogActivity);

			task.OnSucess(ProgressDialogActivity, (Task<EditionViewModel> response) =>
			 {
				 var result = response.Result;

				 lblHomeHeader.Text = result.Name;
			 });
		}

		/// <summary>
		/// Hides the progress dialog, then builds a new VideoAdapter from the record URLs in
		/// response order and binds the page indicator to the pager after the adapter is set.
		/// </summary>
		void GetHomescreenVideo()
		{

			Task<List<HomescreenVideoRecord>> task = new ServiceApi().GetHomeScreenVideos();


			task.HandleError(ProgressDialogActivity);


			task.OnSucess(ProgressDialogActivity, (Task<List<HomescreenVideoRecord>> response) =>
			{
				HideProgressDialog();

				List<string> urls = response.Result.Select(i => i.Url).ToList();

				_videoAdapter = new VideoAdapter(urls, Activity);

				vpPager.Adapter = _videoAdapter;

				ciIndicator.SetViewPager(vpPager);

			});
		}
		void GetData()
		{
			string editionId = CrossSettings.Current.GetValueOrDefault("EditionId", "");

			Task<List<SectionMobileViewModel>> task = new ServiceApi().GetSections(editionId,true);

			task.HandleError(ProgressDialogActivity);

			task.OnSucess(ProgressDialogActivity, (Task<List<SectionMobileViewModel>> response) =>
			{
				var result = response.Result;

				if (_adapter == null)
				{
					_adapter = new CustomListAdapter<SectionMobileViewModel>(result, GetView);

					_adapter.NoContentText = "No Sections";
				}

				gvSections.Adapter = _adapter;

				// Items and AllItems point to the same response list, so the grid shows every
				// section returned.
				_adapter.Items = _adapter.AllItems = result;

				_adapter.NotifyDataSetChanged();



				gvSections.IsExpanded = true;

				HideProgressDialog();
			});
		}

		/// <summary>
		/// Reuses convertView when given. A newly inflated row gets fonts and its What's Hot click
		/// handler once, so recycled rows don't stack handlers. The handler reads the row's Tag,
		/// which is reset to the position on every bind. Example: a row first bound at position 0
		/// and reused for position 5 has Tag 5, so a tap opens item 5 with showNew true.
		/// </summary>
		View GetView(SectionMobileViewModel item, int position, View convertView, ViewGroup parent)
		{
			View row = convertView;

			bool isFirst = false;

			if (row == null)
			{
				row = Activity.LayoutInflater.Inflate(Resource.Layout.item_home_section, null);

				(row as ViewGroup).SetViewFont();

				isFirst = true;
			}

			row.FindViewById<TextView>(Resource.Id.lblSectionName).Text = item.Name;

			// The cover image is resized to 300x200 and center-cropped into the row background.
			Picasso.With(Activity).Load(item.CoverPhotoUrl).Resize(300, 200).CenterCrop().Into(row.FindViewById<ImageView>(Resource.Id.ivHomeBackground));

			// The What's Hot strip appears only for sections with new calibers.
			row.FindViewById<LinearLayout>(Resource.Id.llWhatsHot).Visibility = item.ContainsNewCalibers ? ViewStates.Visible : ViewStates.Gone;

			if (isFirst)
			{
				row.FindViewById<LinearLayout>(Resource.Id.llWhatsHot).Click += (sender, e) =>
				{
					var item2 = _adapter.Items[(int)row.Tag];

					SendToSectionSelection(item2, true);
				};

				isFirst = false;
			}

			row.Tag = position;

			return row;
		}

		/// <summary>
		/// Embedded PDF sections go to the host by id; every other type opens the selection screen.
		/// </summary>
		void AddGridItemClick()
		{
			gvSections.ItemClick += (sender, e) =>
			{

				var selection = _adapter.Items[e.Position];
                if (selection.Type == SectionType.EmbeddedPdf) 
                {
                    MenuItemClick?.Invoke("EmbeddedPdf", selection.Id);
                }
                else
				SendToSectionSelection(selection);
				
			};
		}

		/// <summary>
		/// The section travels as JSON. ShowNew is true only when the What's Hot strip is the entry
		/// point.
		/// </summary>
		void SendToSectionSelection(SectionMobileViewModel selection, bool showNew = false)
		{
			Intent i = new Intent(Activity, typeof(SelectSectionActivity));

			i.PutExtra("Section", JsonConvert.SerializeObject(selection));

			i.PutExtra("ShowNew", showNew);

			// The request code records the section type: 0 for cartridge guide, 1 for everything else.
			// OnActivityResult uses it to decide which host action to raise.
			if (selection.Type == SectionType.CartridgeGuide)
				StartActivityForResult(i, 0);
			else
				StartActivityForResult(i, 1);
		}


		void AddQrScanClick()
		{
			btnQrScan.Click += async (sender, e) =>
			   {
				   var scanner = new MobileBarcodeScanner();

				   scanner.TopText = ServiceApi.RedemptionText;

				   var result = await scanner.Scan(Activity, new MobileBarcodeScanningOptions());

				   HandleResult(result);
			   };
		}

		/// <summary>
		/// Does nothing for a null or empty scan. Otherwise it checks the subscription first: an
		/// active one shows an error, the code is not redeemed, and OK hides the progress dialog.
		/// Without one, it redeems the scanned text and on success opens the checkout URL with a
		/// view intent.
		/// </summary>
		void HandleResult(ZXing.Result result)
		{
			if (result != null && !string.IsNullOrEmpty(result.Text))
			{
				ShowProgressDialog(true);

				Task<bool> task1 = new ServiceApi().CheckSubscriptionAsync();

				task1.HandleError(ProgressDialogActivity);

				task1.OnSucess(ProgressDialogActivity, (Task<bool> response) =>
				 {

					 if (response.Result)
					 {
						 new AlertDialog.Builder(Activity).SetTitle("Error").SetMessage("This promotion is only available for users without a current active subscription.").SetCancelable(false).SetPositiveButton("OK", (sender2, e) =>
						 {
							 HideProgressDialog();
						 }).Show();
					 }
					 else
					 {
						 var code = new CodeRedemptionViewModel
						 {
							 Code = result.Text
						 };

						 Task<string> task = new ServiceApi().RedeemCodeAsync(code);

						task.HandleError(ProgressDialogActivity);

						task.OnSucess(ProgressDialogActivity, (Task<string> response2) =>
						 {
							 var intent = new Intent(Intent.ActionView);

                             intent.SetData(global::Android.Net.Uri.Parse(ServiceApi.GetCheckoutURL(ProductType.Slc, "", false, true)));

                             HideProgressDialog();
                             StartActivity(intent);
						 });
					 }
				 });

				

			}
		}

		/// <summary>
		/// Only Ok results act: code 0 (cartridge guide) raises "ReloadingData" and code 1 raises
		/// "BulletGuide", each with the "SectionSelected" extra. Cancelled results raise nothing.
		/// </summary>
		public override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
		{
			if (requestCode == 0 && resultCode == Result.Ok)
			{
				var sectionSelected = data.GetStringExtra("SectionSelected");
                MenuItemClick?.Invoke("ReloadingData",sectionSelected);

			}
            if (requestCode == 1 && resultCode == Result.Ok)
            {

                var sectionSelected = data.GetStringExtra("SectionSelected");
                MenuItemClick?.Invoke("BulletGuide", sectionSelected);

            }
        }
	}
}
