/*
 * Creates a new user note or edits an existing one, chosen by whether the intent carries a
 * non-empty "SelectedNote" id. OnCreate builds empty caliber and note objects; SetupView fills
 * them from intent extras, wires every handler and, when editing, calls GetData to replace them
 * with the server copy. The caliber can be changed through SelectCaliberActivity, whose result
 * comes back in OnActivityResult. Save and delete close the screen with Result.Ok only after the
 * service call succeeds. _unsavedChanges is shared by the text, caliber and back handlers to
 * decide whether leaving needs a prompt.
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

namespace FenviTra.Android.Activities.AddNote
{
    [Activity(Label = "AddNoteActivity")]
    public class AddNoteActivity : BaseActivity
    {
        CaliberRecord _caliber;
        UserNoteViewModel _note;
        /// <summary>
        /// Set by any text edit or caliber pick and cleared only in GetData; decides whether back
        /// (or delete on a new note) closes at once or goes through AlertUnsavedChanges.
        /// </summary>
        bool _unsavedChanges;

        #region View Bindings
        ImageButton btnBack { get; set; }
        Button btnSave { get; set; }
        Button btnDelete { get; set; }
        LinearLayout llSelectCaliber { get; set; }
        TextView lblCaliberName { get; set; }
        TextView txtNoteEntry { get; set; }
        TextView lblCreatedDate { get; set; }
        TextView lblCharacterCount { get; set; }
        #endregion View Bindings

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.add_note_view);

            // Runs after SetContentView and before SetupView, whose handlers all use the binding
            // properties.
            this.PopulateViewProperties();

            _caliber = new CaliberRecord();
            _note = new UserNoteViewModel();

            SetupView();
        }

        private void SetupView()
        {
            // A null or empty "SelectedNote" extra means a new note, and the checks below treat it
            // that way.
            _note.Id = Intent.GetStringExtra("SelectedNote");
            _caliber.Id = Intent.GetStringExtra("CaliberId");
            _caliber.Name = Intent.GetStringExtra("CaliberName");

            // Handlers are attached before GetData starts, so TextChanged is already live when the
            // loaded text is written.
            AddBackClickEvent();
            SelectCaliber();
            AddSaveClickEvent();
            AddDeleteClickEvent();
            AddChangedEvents();

            if (!string.IsNullOrEmpty(_note.Id))
            {
                GetData();
                // Only an existing note gets the "Delete" label; for a new note the same button
                // acts as back (see AddDeleteClickEvent).
                btnDelete.Text = "Delete";
            }
            else
            {
                // A new note only displays the current local time here; nothing is stored in
                // _note.
                lblCreatedDate.Text = DateTime.Now.ToLocalTime().ToString("MM/dd/yyyy h:mm tt");
            }

            // A caliber passed by the caller is shown preselected; when editing, GetData later
            // overwrites it with the server's values.
            if (!string.IsNullOrEmpty(_caliber.Name))
            {
                lblCaliberName.Text = _caliber.Name;
                lblCaliberName.SetTextColor(Color.Black);
            }
        }

        /// <summary>
        /// Replaces _note with the server copy. Loading the text is not a change.
        /// </summary>
        private void GetData()
        {
            ShowProgressDialog();

            var service = new ServiceApi();
            var task = service.GetUserNote(_note.Id);
            task.HandleError(this, true);
            task.OnSucess(this, response =>
                   {
                       _note = response.Result;
                       _caliber.Id = _note.CaliberId;
                       _caliber.Name = _note.CaliberName;

                       lblCaliberName.Text = _note.CaliberName;
                       lblCaliberName.SetTextColor(Color.Black);
                       txtNoteEntry.Text = _note.TextEntry;
                       // Must come after the txtNoteEntry.Text assignment, because that assignment
                       // fires TextChanged and would mark the freshly loaded note as changed.
                       _unsavedChanges = false;
                       lblCreatedDate.Text = _note.DateCreatedUtc.ToLocalTime().ToString("MM/dd/yyyy h:mm tt");
                       UpdateCharacterCount();

                       HideProgressDialog();
                   });
        }

        private void SelectCaliber()
        {
            llSelectCaliber.Click += (sender, e) =>
            {
                var intent = new Intent(this, typeof(SelectCaliberActivity));
                // Request code 1 is the one OnActivityResult checks to receive the picked caliber.
                StartActivityForResult(intent, 1);
            };
        }

        private void AddSaveClickEvent()
        {
            btnSave.Click += (sender, e) =>
             {
                 ShowProgressDialog();

                 // The progress dialog is already showing, so this branch hides it before the
                 // alert. A whitespace-only entry passes this check.
                 if (string.IsNullOrEmpty(_caliber.Id) || string.IsNullOrEmpty(txtNoteEntry.Text))
                 {
                     HideProgressDialog();
                     var builder = new AlertDialog.Builder(this);
                     builder.SetTitle("Error");
                     builder.SetMessage("A caliber and entry are required to save.");
                     builder.SetPositiveButton("OK", (s2, e2) => { });
                     builder.Show();
                     return;
                 }

                 // Values are copied into _note only after validation passes, so a rejected save
                 // leaves _note as it was.
                 _note.CaliberId = _caliber.Id;
                 _note.TextEntry = txtNoteEntry.Text;

                 var service = new ServiceApi();
                 var task = service.SaveOrUpdateUserNote(_note);
                 task.HandleError(this, true);
                 task.OnSucess(this, response =>
                    {
                        HideProgressDialog();
                        // The screen closes with Result.Ok only after the service call succeeds.
                        SetResult(Result.Ok);
                        Finish();
                    });
             };
        }

        private void AddDeleteClickEvent()
        {
            btnDelete.Click += (sender, e) =>
             {
                 // A new note has nothing to delete, so the button falls back to the
                 // unsaved-changes check, like back.
                 if(string.IsNullOrEmpty(_note.Id))
                 {
                     CheckForUnsavedChanges();
                     return;
                 }
                 var builder = new AlertDialog.Builder(this);
                 builder.SetTitle("Delete");
                 builder.SetMessage("Are you sure you want to permanently delete this note?");
                 builder.SetPositiveButton("Confirm", (s2, e2) =>
                 {
                     // Deletion runs only on Confirm; Cancel does nothing.
                     DeleteNote();
                 });
                 builder.SetNegativeButton("Cancel", (s2, e2) => { });
                 builder.Show();
             };
        }

        private void DeleteNote()
        {
            ShowProgressDialog();

            var service = new ServiceApi();
            var task = service.DeleteUserNote(_note.Id);
            task.HandleError(this, true);
            task.OnSucess(this, response =>
                {
                    HideProgressDialog();
                    SetResult(Result.Ok);
                    Finish();
                });
        }

        private void AddChangedEvents()
        {
           // Also fires for the text loaded by GetData, which is why GetData clears the flag
           // afterwards.
           txtNoteEntry.TextChanged += (sender, e) =>
            {
                _unsavedChanges = true;
                UpdateCharacterCount();
            };
        }

        private void CheckForUnsavedChanges()
        {
            // Closes immediately only when nothing has changed; otherwise it calls the inherited
            // AlertUnsavedChanges.
            if (_unsavedChanges)
                AlertUnsavedChanges();
            else
                Finish();
        }

        private void UpdateCharacterCount()
        {
            // With 512 characters it shows "512/512" in gray and save stays enabled; at 513 it
            // shows "513/512" in red and save is disabled at half opacity. The save handler does
            // not check length itself.
            var length = txtNoteEntry.Text.Length;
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
            // Other request codes and a cancelled picker are ignored. A picked caliber replaces
            // _caliber entirely and counts as an unsaved change.
            if (requestCode == 1 && resultCode == Result.Ok)
            {
                _caliber = data.GetObject<CaliberRecord>("PickedCaliber");
                lblCaliberName.Text = _caliber.Name;
                lblCaliberName.SetTextColor(Color.Black);
                _unsavedChanges = true;
            }
        }
    }
}
