/*
 * Creates a new range log or edits an existing one, chosen by whether the intent carries a
 * non-empty "SelectedRangeLog" id. OnCreate builds empty caliber and log objects; SetupView fills
 * them from intent extras, attaches every handler and, when editing, starts GetData to load the
 * server copy. A caliber and a title are required to save; the text entry may be empty but is
 * limited to 512 characters by UpdateCharacterCount. SelectCaliberActivity returns a new caliber
 * through OnActivityResult under request code 1. _unsavedChanges links the edit, caliber and back
 * handlers so leaving prompts only after a change.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Android.Content.PM;
using Android.Graphics;
using Mobile.Extensions.Android.Extensions;
using FenviTra.Poco.Models;
using Android.Views;
using FenviTra.Shared.Service;
using FenviTra.Android.Activities.SelectCaliber;
using Text = Android.Text;

namespace FenviTra.Android.Activities.AddRangeLog
{
    [Activity(Label = "AddRangeLogActivity")]
    public class AddRangeLogActivity : BaseActivity
    {
        CaliberRecord _caliber;
        RangeLogViewModel _log;
        /// <summary>
        /// Set by title or entry edits and by a caliber pick; only GetData clears it.
        /// </summary>
        bool _unsavedChanges;

        #region View Bindings
        ImageButton btnBack { get; set; }
        Button btnSave { get; set; }
        Button btnDelete { get; set; }
        LinearLayout llSelectCaliber { get; set; }
        TextView lblCaliberName { get; set; }
        TextView txtTitle { get; set; }
        TextView txtTextEntry { get; set; }
        TextView lblCreatedDate { get; set; }
        TextView lblCharacterCount { get; set; }
        LinearLayout llDateCreated { get; set; }
        #endregion View Bindings

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.add_range_log_view);

            // Must follow SetContentView and precede SetupView, whose handlers use the binding
            // properties.
            this.PopulateViewProperties();

            _caliber = new CaliberRecord();
            _log = new RangeLogViewModel();

            SetupView();
        }

        private void SetupView()
        {
            // A null or empty "SelectedRangeLog" extra puts the screen in create mode for every
            // check below.
            _log.Id = Intent.GetStringExtra("SelectedRangeLog");
            _caliber.Id = Intent.GetStringExtra("CaliberId");
            _caliber.Name = Intent.GetStringExtra("CaliberName");

            AddBackClickEvent();
            AddSaveClickEvent();
            AddDeleteClickEvent();
            SelectCaliber();
            // Change handlers exist before GetData's asynchronous result arrives, so the loaded
            // title and text trigger them.
            AddChangedEvents();

            if (!string.IsNullOrEmpty(_log.Id))
            {
                GetData();
                // In create mode the button keeps its layout label and acts as back (see
                // AddDeleteClickEvent).
                btnDelete.Text = "Delete";
            }
            else
            {
                // Display only; the shown creation time is not written into _log.
                lblCreatedDate.Text = DateTime.Now.ToLocalTime().ToString("MM/dd/yyyy h:mm tt");
            }

            // A caliber supplied by the caller appears preselected; in edit mode GetData's result
            // replaces it.
            if (!string.IsNullOrEmpty(_caliber.Name))
            {
                lblCaliberName.Text = _caliber.Name;
                lblCaliberName.SetTextColor(Color.Black);
            }
        }

        /// <summary>
        /// Replaces _log with the server copy, so fields set on the old object are lost. Loading the
        /// text is not a change.
        /// </summary>
        private void GetData()
        {
            ShowProgressDialog();

            var service = new ServiceApi();
            var task = service.GetRangeLog(_log.Id);
            task.HandleError(this, true);
            task.OnSucess(this, response =>
                   {
                       _log = response.Result;
                       _caliber.Id = _log.CaliberId;
                       _caliber.Name = _log.CaliberName;

                       lblCaliberName.Text = _log.CaliberName;
                       lblCaliberName.SetTextColor(Color.Black);
                       txtTitle.Text = _log.Title;
                       txtTextEntry.Text = _log.TextEntry;
                       // Reset after both txtTitle and txtTextEntry are assigned, since each
                       // assignment fires its TextChanged handler and sets the flag.
                       _unsavedChanges = false;
                       lblCreatedDate.Text = _log.DateCreatedUtc.ToLocalTime().ToString("MM/dd/yyyy h:mm tt");
                       UpdateCharacterCount();

                       HideProgressDialog();
                   });
        }

        private void SelectCaliber()
        {
            llSelectCaliber.Click += (sender, e) =>
            {
                var intent = new Intent(this, typeof(SelectCaliberActivity));
                // Request code 1 pairs this launch with the check in OnActivityResult.
                StartActivityForResult(intent, 1);
            };
        }

        private void AddSaveClickEvent()
        {
            btnSave.Click += (sender, e) =>
             {
                 ShowProgressDialog();

                 // Unlike the title, txtTextEntry may be empty. The progress dialog shown above
                 // has to be hidden before the alert on this path.
                 if (string.IsNullOrEmpty(_caliber.Id) || string.IsNullOrEmpty(txtTitle.Text))
                 {
                     HideProgressDialog();
                     var builder = new AlertDialog.Builder(this);
                     builder.SetTitle("Error");
                     builder.SetMessage("A caliber and title are required to save.");
                     builder.SetPositiveButton("OK", (s2, e2) => { });
                     builder.Show();
                     return;
                 }

                 // _log is modified only once validation passes.
                 _log.CaliberId = _caliber.Id;
                 _log.Title = txtTitle.Text;
                 _log.TextEntry = txtTextEntry.Text;

                 var service = new ServiceApi();
                 var task = service.SaveOrUpdateRangeLog(_log);
                 task.HandleError(this, true);
                 task.OnSucess(this, response =>
                    {
                        HideProgressDialog();
                        // The caller gets Result.Ok and the screen closes only when the service
                        // call succeeds; errors go through HandleError instead.
                        SetResult(Result.Ok);
                        Finish();
                    });
             };
        }

        private void AddDeleteClickEvent()
        {
            btnDelete.Click += (sender, e) =>
            {
                // With no id there is nothing on the server to remove, so the button behaves like
                // back.
                if (string.IsNullOrEmpty(_log.Id))
                {
                    CheckForUnsavedChanges();
                    return;
                }
                var builder = new AlertDialog.Builder(this);
                builder.SetTitle("Delete");
                builder.SetMessage("Are you sure you want to permanently delete this range log?");
                builder.SetPositiveButton("Confirm", (s2, e2) => 
                {
                    // Runs only after Confirm.
                    DeleteRangeLog();
                });
                builder.SetNegativeButton("Cancel", (s2, e2) => { });
                builder.Show();
            };
        }

        private void DeleteRangeLog()
        {
            ShowProgressDialog();

            var service = new ServiceApi();
            var task = service.DeleteRangeLog(_log.Id);
            task.HandleError(this, true);
            task.OnSucess(this, response =>
                {
                    HideProgressDialog();
                    SetResult(Result.Ok);
                    Finish();
                });
        }

        /// <summary>
        /// Any title or entry change counts as unsaved; GetData clears the flag after loading.
        /// </summary>
        private void AddChangedEvents()
        {
            // Title edits mark the log dirty but do not refresh the counter, which counts only the
            // text entry.
            txtTitle.TextChanged += (sender, e) =>
            {
                _unsavedChanges = true;
            };
            txtTextEntry.TextChanged += (sender, e) =>
            {
                _unsavedChanges = true;
                UpdateCharacterCount();
            };
        }

        private void CheckForUnsavedChanges()
        {
            // Without changes the screen closes directly; with changes the inherited
            // AlertUnsavedChanges handles it.
            if (_unsavedChanges)
                AlertUnsavedChanges();
            else
                Finish();
        }

        private void UpdateCharacterCount()
        {
            // With 300 characters the label reads "300/512" in gray with save enabled; at 600 it
            // reads "600/512" in red and save is disabled at half opacity. The save handler relies
            // on this instead of checking length.
            var length = txtTextEntry.Text.Length;
            lblCharacterCount.Text = $"{length}/512";
            if (length > 512)
            {
                lblCharacterCount.SetTextColor(Color.Rgb(210, 38, 48));
                btnSave.Enabled = false;
                btnSave.Alpha = 0.5f;
            }
            else
            {
                lblCharacterCount.SetTextColor(Color.Rgb(156, 156, 156));
                btnSave.Enabled = true;
                btnSave.Alpha = 1;
            }
        }

        private void AddBackClickEvent()
        {
            btnBack.Click += (sender, e) =>
            {
                CheckForUnsavedChanges();
            };
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // A cancelled picker or another request code leaves the current caliber unchanged.
            if (requestCode == 1 && resultCode == Result.Ok)
            {
                // The whole record is replaced with the picked one, and the choice counts as an
                // unsaved change.
                _caliber = data.GetObject<CaliberRecord>("PickedCaliber");
                lblCaliberName.Text = _caliber.Name;
                lblCaliberName.SetTextColor(Color.Black);
                _unsavedChanges = true;
            }
        }
    }
}
