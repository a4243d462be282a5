/*
 * Shows the signed-in user's favorites in a list, or a login warning for anyone who is not
 * registered. OnCreateView inflates the layout, and OnViewCreated then wires the menu button and,
 * for registered users only, fetches favorites through ServiceApi and binds them via a
 * CustomListAdapter that uses GetView to build each row. Tapping a row writes that item's Id to
 * the "CaliberId" setting and swaps a ReloadingOverviewFragment into flContainer on the back
 * stack. The fetch callback and the click handler share _adapter, and the click handler reads its
 * Items by position.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using FenviTra.Android.Fragments.Base;
using FenviTra.Android.Fragments.PdfViewer;
using FenviTra.Android.Fragments.ReloadingOverview;
using FenviTra.Poco.Models;
using FenviTra.Shared.Service;
using Mobile.Extensions.Android.Adapters;
using Mobile.Extensions.Android.Extensions;

namespace FenviTra.Android.Fragments.Favorites
{
    public class FavoritesFragment : BaseFragment
    {
        /// <summary>
        /// Null until the first successful fetch creates it; later fetches reuse this instance and
        /// replace its Items.
        /// </summary>
        CustomListAdapter<CaliberMobileViewModel> _adapter;

        #region Properties
        ImageButton btnMenu { get; set; }
        ListView lvFavorites { get; set; }
        RelativeLayout rlLoginWarning { get; set; }
        #endregion
        #region Initialization
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Runs before OnViewCreated, which reads btnMenu, lvFavorites and rlLoginWarning from
            // this view.
            var view = inflater.Inflate(Resource.Layout.FavoritesLayout, null);
            this.PopulateViewProperties(view);
            return view;
        }
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            AddMenuClickEvent();
            // The list click is wired only in this branch, so unregistered users get the menu
            // button and the warning and nothing else.
            if (ServiceApi.RegisteredUser())
            {
                GetData();
                AddListClickEvent();
            }
            else
            {
                rlLoginWarning.Visibility = ViewStates.Visible;
            }
        }
        #endregion
        #region Data
        private void GetData()
        {
            // Shown before the request starts and hidden only in the success callback below.
            ShowProgressDialog(true);
            var data = new ServiceApi(false).GetFavorites();
            data.HandleError(ProgressDialogActivity, closeOnError: true);
            data.OnSucess(ProgressDialogActivity, (response) =>
            {
                var items = response.Result;
                // The first response builds the adapter and attaches it to the list; a repeat load
                // takes the else branch instead.
                if (_adapter == null)
                {
                    _adapter = new CustomListAdapter<CaliberMobileViewModel>(items, GetView);
                    _adapter.NoContentText = "No Favorites Yet.";
                    _adapter.Items = items;
                    lvFavorites.Adapter = _adapter;
                }
                else
                {
                    // Replacing Items alone does not redraw the list, so NotifyDataSetChanged
                    // follows.
                    _adapter.Items = items;
                    _adapter.NotifyDataSetChanged();
                    lvFavorites.Adapter = _adapter;
                }
                HideProgressDialog();
            });
        }
        /// <summary>
        /// The ListView passes a recycled row in convertView when one is free, so a new row is
        /// inflated and given the font only when it is null.
        /// </summary>
        private View GetView(CaliberMobileViewModel item, int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                view = Activity.LayoutInflater.Inflate(Resource.Layout.FavoritesListRow, null);
                (view as ViewGroup).SetViewFont();
            }
            // All three fields are set on every call, so a recycled row never keeps the previous
            // item's name, edition or purchased icon.
            view.FindViewById<TextView>(Resource.Id.tbvName).Text = item.Name;
            view.FindViewById<TextView>(Resource.Id.tbvEdition).Text = item.EditionName;
            view.FindViewById<ImageView>(Resource.Id.ivPurchased).Visibility = item.Purchased ? ViewStates.Visible : ViewStates.Gone;
            return view;
        }
        #endregion
        #region Events
        private void AddListClickEvent()
        {
            lvFavorites.ItemClick += (sender, e) =>
            {
                // e.Position indexes the same Items list the adapter displays; MyAccountFragment
                // writes this same "CaliberId" key too.
                Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("CaliberId", _adapter.Items[e.Position].Id);
                var fragment = new ReloadingOverviewFragment();
                // Because the transaction is on the back stack, Back returns to this list.
                FragmentManager.BeginTransaction()
                 .AddToBackStack("ReloadingData")
                 .Replace(Resource.Id.flContainer, fragment)
                 .Commit();
            };
        }
        private void AddMenuClickEvent()
        {
            // The cast assumes MainActivity hosts this fragment.
            btnMenu.Click += (sender, e) =>
            {
                (Activity as MainActivity).dlDrawer.OpenDrawer((Activity as MainActivity).flMenuContainer);
            };
        }
        #endregion
    }
}
