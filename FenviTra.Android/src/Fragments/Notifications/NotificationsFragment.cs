/*
 * Shows the user's push notifications in a pull-to-refresh list. Each load fetches the list, fills
 * or updates the adapter, and marks all notifications read on the server. When that succeeds it
 * asks the main activity to fetch notifications again. The load then clears the refresh spinner
 * and hides the progress dialog. Tapping a row opens the details screen with the item as JSON, and
 * the menu button opens the drawer.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using FenviTra.Android.Activities.NotificationDetails;
using FenviTra.Android.Fragments.Base;
using FenviTra.Shared.Models;
using FenviTra.Shared.Service;
using Melvalio.Poco.Models.Catalog;
using Newtonsoft.Json;
using Plugin.Settings;
using Android.Graphics.Drawables;
using Mobile.Extensions.Android.Extensions;
using Mobile.Extensions.Android.Adapters;
using Android.Support.V4.Widget;

namespace FenviTra.Android.Fragments.Notifications
{
	public class NotificationsFragment : BaseFragment
	{
		ImageButton btnMenu { get; set; }
		ListView lvNotifications { get; set; }
		SwipeRefreshLayout srRefresh {get;set;}

		/// <summary>
		/// Created on the first load and reused by every refresh.
		/// </summary>
		CustomListAdapter<PushNotification> _adapter;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.fragment_notifications, null);

			this.PopulateViewProperties(view);

			return view;
		}
		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			AddMenuClickEvent();
			SwipeRefresh();
			GetData();
			AddListClickEvent();
		}
		void GetData()
		{
			// The progress dialog shows for both the first load and swipe refreshes and is hidden
			// in the success callback.
			ShowProgressDialog(true);

			Task<List<PushNotification>> task = new ServiceApi().GetNotifications();

			task.HandleError(ProgressDialogActivity);

			task.OnSucess(ProgressDialogActivity, (Task<List<PushNotification>> response) =>
				{

					var result = response.Result;

					// On the first load the adapter is created and attached. Later loads replace
					// the items on the same adapter.
					if (_adapter == null)
					{
						_adapter = new CustomListAdapter<PushNotification>(result, GetView);
						_adapter.NoContentText = "No Notifications yet.";
						_adapter.Items = result;
						lvNotifications.Adapter = _adapter;
					}
					else
					{
						_adapter.Items = _adapter.AllItems = result;

						_adapter.NotifyDataSetChanged();

						lvNotifications.Adapter = _adapter;
					}

					// Runs after every load, refreshes included, so anything just listed is then
					// marked read on the server.
					MarkRead();

					if (srRefresh.Refreshing)
					{
						srRefresh.Refreshing = false;
					}

					HideProgressDialog();
				});
		}
		/// <summary>
		/// Dates are stored in UTC and shown in local time, split into a date label in "M/d/yyyy"
		/// and a time label in "h:mm tt", for example "2:05 PM".
		/// </summary>
		View GetView(PushNotification item, int position, View convertView, ViewGroup parent)
		{
			View row = convertView;

			// A recycled row may carry the read style, so an unread item gets a fresh row.
			if (row == null || !item.IsRead)
			{
				row = Activity.LayoutInflater.Inflate(Resource.Layout.item_notifications, null);

				(row as ViewGroup).SetViewFont();
			}

			row.FindViewById<TextView>(Resource.Id.lblTitle).Text = item.Title;
			row.FindViewById<TextView>(Resource.Id.lblMessage).Text = item.Message;

			var date = item.DateCreatedUtc;

			// convert the date to local time
			date = date.ToLocalTime();

			row.FindViewById<TextView>(Resource.Id.lblDate).Text = date.ToString("M/d/yyyy");

			date = item.DateCreatedUtc;

			// convert the date to local time
			date = date.ToLocalTime();

			row.FindViewById<TextView>(Resource.Id.lblTime).Text = date.ToString("h:mm tt");

			// Read items get a grey title, light grey date, time and message, and an italic
			// message; unread rows keep the layout's default look.
			if (item.IsRead)
			{
				row.FindViewById<ImageView>(Resource.Id.ivIcon).SetImageResource(Resource.Drawable.icon_notification_new);

				row.FindViewById<TextView>(Resource.Id.lblTitle).SetTextColor(Color.Rgb(97, 97, 99));

				row.FindViewById<TextView>(Resource.Id.lblDate).SetTextColor(Color.Rgb(205, 205, 205));
				row.FindViewById<TextView>(Resource.Id.lblTime).SetTextColor(Color.Rgb(205, 205, 205));
				row.FindViewById<TextView>(Resource.Id.lblMessage).SetTextColor(Color.Rgb(205, 205, 205));
				row.FindViewById<TextView>(Resource.Id.lblMessage).SetTypeface(null, TypefaceStyle.Italic);
			}

			return row;
		}

		void AddListClickEvent()
		{
			lvNotifications.ItemClick += (sender, e) =>
			{
				// The position indexes Items, which is the same list the adapter displays.
				var item = _adapter.Items[e.Position];

				Intent i = new Intent(Activity, typeof(NotificationDetailsActivity));

				i.PutExtra("Notification", JsonConvert.SerializeObject(item));

				StartActivity(i);
			};
		}
		void MarkRead()
		{
			Task task = new ServiceApi().MarkNotificationsRead();

			task.HandleError(ProgressDialogActivity);

			task.OnSucess(ProgressDialogActivity, (Task response) =>
				{
					MainActivity.Instance?.GetNotifications();
				});
		}

		void SwipeRefresh()
		{
			srRefresh.Refresh += (sender, e) =>
					{
						// The spinner is switched off in GetData's success callback once the new
						// list is shown.
						srRefresh.Refreshing = true;

						GetData();



					};
		}

		void AddMenuClickEvent()
		{
			btnMenu.Click += (sender, e) =>
			{
				(Activity as MainActivity).dlDrawer.OpenDrawer((Activity as MainActivity).flMenuContainer);
			};
		}
	}
}
