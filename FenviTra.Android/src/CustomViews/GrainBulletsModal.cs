/*
 * Builds a dialog that shows a caliber's name and the bullet grain weights fetched for its id. The
 * constructor inflates the layout, applies the font, finds the views, creates the dialog and
 * starts the request right away, so the data may still be loading, or already loaded, when Show is
 * called. The close area only dismisses the dialog.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using FenviTra.Poco.Models;
using FenviTra.Shared.Service;
using Mobile.Extensions.Android;
using Mobile.Extensions.Android.Extensions;
using Mobile.Extensions.Android.Interfaces;

namespace FenviTra.Android.CustomViews
{
    public class GrainBulletsModal
    {
        private Activity _context;
        private Dialog _dialog;
        private IActivityProgresDialog _activityProgresDialog;
        private CaliberMobileViewModel _model;

        TextView lblCaliberName { get; set; }
        TextView lblGrainBullets { get; set; }
        LinearLayout llClose { get; set; }
        ProgressBar pbLoading { get; set; }

        public GrainBulletsModal(Activity context, CaliberMobileViewModel model, IActivityProgresDialog activityProgresDialog)
        {
            _context = context;
            _model = model;
            _activityProgresDialog = activityProgresDialog;

            var view = _context.LayoutInflater.Inflate(Resource.Layout.dialog_grain_bullets, null);

            //Set the font of all the views in the ViewGroup
            (view as ViewGroup).SetViewFont();
            lblCaliberName = view.FindViewById<TextView>(Resource.Id.lblCaliberName);
            lblGrainBullets = view.FindViewById<TextView>(Resource.Id.lblGrainBullets);
            llClose = view.FindViewById<LinearLayout>(Resource.Id.llClose);
            pbLoading = view.FindViewById<ProgressBar>(Resource.Id.pbLoading);

            _dialog = new AlertDialog.Builder(_context).SetView(view).Create();

            lblCaliberName.Text = _model.Name;
            GetData();


            AddCloseClick();
        }

        void GetData()
        {
            // The list label stays hidden and the spinner visible until the success callback swaps
            // them back.
            lblGrainBullets.Visibility = ViewStates.Gone;
            pbLoading.Visibility = ViewStates.Visible;

            // The request asks for the grains of this caliber's id; errors go to the
            // progress-dialog handler rather than to the success callback.
            var task = new ServiceApi(true).GetGrains(_model.Id);
            task.HandleError<List<GrainViewModel>>(_activityProgresDialog);
            task.OnSucess<List<GrainViewModel>>(_activityProgresDialog, response =>
            {                
                var list = response.Result;

                foreach (var item in list)
                {
                    // Each entry is appended on its own line, so names "55" and "62" give "55
                    // Grain Bullets\n62 Grain Bullets\n".
                    lblGrainBullets.Text += $"{item.Name} Grain Bullets\n";
                }

                lblGrainBullets.Visibility = ViewStates.Visible;
                pbLoading.Visibility = ViewStates.Gone;
            });
        }

        void AddCloseClick()
        {
            // The click handler is attached only once, from the constructor, so each instance
            // dismisses its own dialog.
            llClose.Click += (sender, e) => 
            {
                _dialog.Dismiss();
            };
        }

        public void Show()
        {
            _dialog.Show();
        }
    }
}
