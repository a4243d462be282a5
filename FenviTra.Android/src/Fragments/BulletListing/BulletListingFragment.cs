/*
 * Shows the bullet records for one caliber in a list. OnViewCreated reads the caliber, stored as
 * JSON under the "CaliberGuide" setting, then fetches its records from ServiceApi and binds them
 * to a CustomListAdapter whose GetView fills each row. Row click handlers are attached once, when
 * a row is first inflated, and find their record through the view's Tag. GetView resets that Tag
 * to the current position on every bind, so recycled rows act on the record they now show.
 * Shooting application icons come from bundled drawables loaded with Picasso.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using FenviTra.Android.Fragments.Base;
using FenviTra.Poco.Models;
using FenviTra.Shared.Service;
using Mobile.Extensions.Android.Adapters;
using Mobile.Extensions.Android.Extensions;
using Newtonsoft.Json;
using Plugin.Settings;
using Square.Picasso;

namespace FenviTra.Android.Fragments.BulletListing
{
	public class BulletListingFragment : BaseFragment
	{
		/// <summary>
		/// Created on the first successful load and reused afterwards; each response replaces both
		/// its Items and AllItems.
		/// </summary>
		private CustomListAdapter<BulletRecord> _adapter;
		private ListView lvBullets { get; set; }
		private ImageButton btnMenu { get; set; }
		private TextView lblCaliber { get; set; }
		/// <summary>
		/// Set from settings in OnViewCreated; GetData sends its Id to the service, so it must be
		/// set first.
		/// </summary>
		private BulletGuideCaliberRecord _caliber;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.bullet_list_view, null);
			this.PopulateViewProperties(view);

			return view;
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			// The caliber JSON must already be stored under this key, because the Name read here
			// and the Id read in GetData both need a deserialized record.
			_caliber = JsonConvert.DeserializeObject<BulletGuideCaliberRecord>(CrossSettings.Current.GetValueOrDefault("CaliberGuide", "", null));
			lblCaliber.Text = _caliber.Name;
			
			// Order matters: the caliber is read above before GetData uses its Id, and the menu
			// handler only needs the views bound in OnCreateView.
			AddMenuClickEvent();
			GetData();
			AddListClickEvent();
		}

		private void AddMenuClickEvent()
		{
			// Expects the host to be MainActivity and opens its drawer on the menu container.
			btnMenu.Click += (sender, e) =>
			{
				(Activity as MainActivity).dlDrawer.OpenDrawer((Activity as MainActivity).flMenuContainer);
			};

		}

		private void GetData()
		{
			// The null-conditional call lets a host without the progress interface skip the loader
			// instead of throwing.
			ProgressDialogActivity?.ShowProgressDialog(true);

			var service = new ServiceApi(false);

			var recordsTask = service.GetBulletGuideRecords(_caliber.Id);

			recordsTask.HandleError(ProgressDialogActivity);

			// Runs on success only; it builds the adapter on the first call, binds it to the list,
			// loads the records and then hides the loader.
			recordsTask.OnSucess(ProgressDialogActivity, response =>
			{
				var records = response.Result;

				if (_adapter == null)
				{

					// Create Adapter
					_adapter = new CustomListAdapter<BulletRecord>(records, GetView)
					{
						NoContentText = "No Bullets"
					};
				}

				// Load Adapter
				lvBullets.Adapter = _adapter;

				// Load Data
				_adapter.Items = _adapter.AllItems = records;

				// Dismiss
				ProgressDialogActivity?.HideProgressDialog();

			});


		}

		private View GetView(BulletRecord item, int position, View convertView, ViewGroup parent)
		{
			var view = convertView;
			if (view == null)
			{
				view = Activity.LayoutInflater.Inflate(Resource.Layout.bullet_list_item, null);
				(view as ViewGroup).SetViewFont();

				// Handlers are attached only to newly inflated rows. Reading the position from
				// view.Tag at click time, instead of capturing position, keeps a recycled row
				// pointed at the record it currently shows.
				view.FindViewById<LinearLayout>(Resource.Id.lvl_bullet).Click += (sender, e) =>
				{
					var bullet = _adapter.Items[(int)view.Tag];

					// Opens the popup only when the record has at least one shooting application;
					// with none, the tap does nothing.
					if (bullet.ShootingApplications.Count > 0)
					{
						var app = Activity.LayoutInflater.Inflate(Resource.Layout.bullet_App_popup_modal, null);
						(app as ViewGroup).SetViewFont();

						// Create Builder
						var builder = new AlertDialog.Builder(Activity).SetView(app);

						// Create Dialog
						var modal = builder.Create();

						// Close
						app.FindViewById<ImageButton>(Resource.Id.btnCloseModal).Click += (sender2, e2) =>
						{
							// Dismiss Modal
							modal.Dismiss();
						};

						// Close Background
						app.FindViewById<RelativeLayout>(Resource.Id.rlModalBack).Click += (sender2, e2) =>
						{
							// Dismiss Modal
							modal.Dismiss();
						};

						// Show
						modal.Show();
					}
				};

				view.FindViewById<LinearLayout>(Resource.Id.lvl_noteBack).Click += (sender, e) =>
				{
					var bullet = _adapter.Items[(int)view.Tag];

					// Notes that are empty or null open no popup, matching the lblNote row label
					// that GetView hides for them.
					if (!string.IsNullOrEmpty(bullet.Note))
					{
						var app = Activity.LayoutInflater.Inflate(Resource.Layout.bullet_note_popup_modal, null);
						(app as ViewGroup).SetViewFont();

						// Create Builder
						var builder = new AlertDialog.Builder(Activity).SetView(app);

						// Create Dialog
						var modal = builder.Create();

						app.FindViewById<TextView>(Resource.Id.txtNote).Text = bullet.Note;

						// The note is lowercased before the match, so any casing of the link text
						// makes the note tappable; the tap opens the fixed support page in a
						// browser.
						if (bullet.Note.ToLower().Contains("melvalio.com/bc"))
						{
							app.FindViewById<TextView>(Resource.Id.txtNote).Click += (sender2, e2) =>
							{
								var intent = new Intent(Intent.ActionView);
								intent.SetData(global::Android.Net.Uri.Parse("https://www.melvalio.com/support/ballistic-coefficient"));
								StartActivity(intent);
							};
						}

						// Close
						app.FindViewById<ImageButton>(Resource.Id.btnCloseModal).Click += (sender2, e2) =>
						{
							// Dismiss Modal
							modal.Dismiss();
						};

						// Close Background
						app.FindViewById<RelativeLayout>(Resource.Id.rlModalBack).Click += (sender2, e2) =>
						{
							// Dismiss Modal
							modal.Dismiss();
						};

						// Show
						modal.Show();
					}
				};

				view.FindViewById<Button>(Resource.Id.btnEcommerce).Click += (sender, e) =>
				{
					var bullet = _adapter.Items[(int)view.Tag];
					// An empty or null URL makes the tap do nothing; GetView also hides
					// rlEcommerce for such records.
					if (!string.IsNullOrEmpty(bullet.EcomUrl))
					{
						var intent = new Intent(Intent.ActionView);
						intent.SetData(global::Android.Net.Uri.Parse(bullet.EcomUrl));
						StartActivity(intent);
					}
				};
			}

			// Set Tag
			view.Tag = position;

			// Color
			view.SetBackgroundColor(position % 2 == 0 ? global::Android.Graphics.Color.White : global::Android.Graphics.Color.Rgb(237,237,237));

			// Note
			view.FindViewById<TextView>(Resource.Id.lblNote).Visibility = !string.IsNullOrEmpty(item.Note) ? ViewStates.Visible : ViewStates.Gone;

			// Ecommerce
			view.FindViewById<RelativeLayout>(Resource.Id.rlEcommerce).Visibility = !string.IsNullOrEmpty(item.EcomUrl) ? ViewStates.Visible : ViewStates.Gone;

			// Picture
			if (!string.IsNullOrEmpty(item.Url))
			{
				// Resize then CenterInside fits the picture within 300x75 while keeping its aspect
				// ratio. For example, a 600x300 image scales by min(0.5, 0.25) = 0.25 to 150x75.
				Picasso.With(Activity).Load(item.Url).Resize(300, 75).CenterInside().Into(view.FindViewById<ImageView>(Resource.Id.ivBullet));
			}
			else
			{
				// No url: cancels a recycled row's pending load and clears its picture
				Picasso.With(Activity).Load((string)null).Into(view.FindViewById<ImageView>(Resource.Id.ivBullet));
			}

			// Sku/Name
			view.FindViewById<TextView>(Resource.Id.lblSkuName).Text = "#" + item.Sku + " " + item.Name;

			// Discontinued
			view.FindViewById<TextView>(Resource.Id.lblDiscontinued).Visibility = item.IsDiscontinued ? ViewStates.Visible : ViewStates.Gone;

			// Diameter
			view.FindViewById<TextView>(Resource.Id.lblDiameter).Text = item.BulletDiameter.ToString("#.000") + "\" " + item.Weight.ToString("##.#") + " gr.";

			// SD
			view.FindViewById<TextView>(Resource.Id.lblSD).Text = "SD: " + item.SectionalDensity;

			// G1
			view.FindViewById<TextView>(Resource.Id.lblG1BC).Text = "G1 BC: " + item.G1BallisticCoefficient;
			// The G7 value can be null. Both null and zero hide the label, so such a record shows
			// only its G1 value.
			if (item.G7BallisticCoefficient != null && item.G7BallisticCoefficient != 0)
			{
				view.FindViewById<TextView>(Resource.Id.lblG7BC).Text = "G7 BC: " + item.G7BallisticCoefficient;
				view.FindViewById<TextView>(Resource.Id.lblG7BC).Visibility = ViewStates.Visible;
			}
			else
			{
				view.FindViewById<TextView>(Resource.Id.lblG7BC).Visibility = ViewStates.Gone;
			}

			// MV
			view.FindViewById<TextView>(Resource.Id.lblMVRange).Text = item.MuzzleVelocityRange;

			// Shooting applications
			var shootingAppImages = new List<ImageView>()
			{
				view.FindViewById<ImageView>(Resource.Id.ivSA1),
				view.FindViewById<ImageView>(Resource.Id.ivSA2),
				view.FindViewById<ImageView>(Resource.Id.ivSA3),
				view.FindViewById<ImageView>(Resource.Id.ivSA4),
				view.FindViewById<ImageView>(Resource.Id.ivSA5),
				view.FindViewById<ImageView>(Resource.Id.ivSA6),

			};

			// Hides all six slots first so a recycled row keeps no icons from its previous record;
			// the loop below shows only as many as this record needs.
			foreach (var image in shootingAppImages)
			{
				image.Visibility = ViewStates.Gone;
			}

			// Put applications

			var count = item.ShootingApplications.Count;

			// Fills slots in order, one per application, and expects at most six. For example,
			// three applications show ivSA1 to ivSA3 and leave the other three hidden.
			for(var i = 0; i <= count - 1; i++)
			{
				var imageView = shootingAppImages[i];

				imageView.Visibility = ViewStates.Visible;


				SetupShootingApplicationImage(item.ShootingApplications[i],imageView);

			}

			// Layer Images on
			if (item.ShootingApplications.Count > 3)
			{
				// Four or more applications show the sizeModal layout, and three or fewer hide it;
				// the else branch also resets recycled rows.
				view.FindViewById<LinearLayout>(Resource.Id.sizeModal).Visibility = ViewStates.Visible;
			}
			else
			{
				view.FindViewById<LinearLayout>(Resource.Id.sizeModal).Visibility = ViewStates.Gone;
			}


			// Return
			return view;
		}

		/// <summary>
		/// Maps each application type to its bundled drawable, center-cropped to 200x200. A type
		/// with no case here loads nothing into the slot that the loop made visible.
		/// </summary>
		private void SetupShootingApplicationImage(FenviTra.Poco.Enums.ShootingApplicationType type, ImageView imageView)
		{
			switch (type)
			{
				case Poco.Enums.ShootingApplicationType.TARGET:
					Picasso.With(Activity).Load(Resource.Drawable.TARGET_w).Resize(200, 200).CenterCrop().Into(imageView);
					break;
				case Poco.Enums.ShootingApplicationType.STEEL_PLATE:
					Picasso.With(Activity).Load(Resource.Drawable.STEEL_PLATE).Resize(200, 200).CenterCrop().Into(imageView);
					break;
				case Poco.Enums.ShootingApplicationType.BULLET:
					Picasso.With(Activity).Load(Resource.Drawable.BULLET).Resize(200, 200).CenterCrop().Into(imageView);
					break;
				case Poco.Enums.ShootingApplicationType.CALIBRATION:
					Picasso.With(Activity).Load(Resource.Drawable.CALIBRATION).Resize(200, 200).CenterCrop().Into(imageView);
					break;
				case Poco.Enums.ShootingApplicationType.VARMINT:
					Picasso.With(Activity).Load(Resource.Drawable.VARMINT).Resize(200, 200).CenterCrop().Into(imageView);
					break;
				case Poco.Enums.ShootingApplicationType.SPELLS:
					Picasso.With(Activity).Load(Resource.Drawable.SPELLS).Resize(200, 200).CenterCrop().Into(imageView);
					break;
			}
		}

		private void AddListClickEvent()
		{
			// When the user clicks an item in the list
			lvBullets.ItemClick += (Sender, e) =>
			{
			};
		}
	}
}
