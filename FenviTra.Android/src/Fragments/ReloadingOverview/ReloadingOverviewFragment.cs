/*
 * Shows one caliber's reference data, loaded from a service by the Id that settings hold under
 * "CaliberId", and then runs a chain of requests that may unlock the caliber's edition. GetData
 * fills the labels, then calls GetUser; after that, CheckOwnedEdition, CheckCaliberCount and
 * UnlockEdition run only as long as each step's condition holds. The progress dialog shown at the
 * start is hidden by whichever step ends the chain. The click handlers registered in OnViewCreated
 * read the shared _caliber, _user and _editionId fields and pass the caliber on through settings
 * keys or intent extras. Any screen started with request code 0 that returns Ok reloads the page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using FenviTra.Android.Activities.AddNote;
using FenviTra.Android.Activities.AddRangeLog;
using FenviTra.Android.Activities.Purchase;
using FenviTra.Android.Activities.SelectWeight;
using FenviTra.Android.Fragments.Base;
using FenviTra.Android.Fragments.Errata;
using FenviTra.Android.Fragments.Notes;
using FenviTra.Android.Fragments.RangeLog;
using Melvalio.SDK.Services;
using Mobile.Extensions.Android.Extensions;
using Newtonsoft.Json;
using FenviTra.Poco.Models;
using Melvalio.Poco.Models.Users;
using Melvalio.Poco.Enums;
using Melvalio.Poco.Models.Authentication;
using Plugin.Settings;
using Square.Picasso;
using FenviTra.Shared.Service;

namespace FenviTra.Android.Fragments.ReloadingOverview
{
    /// <summary>
    /// Every layout property below is used without a null check, so each one must be filled from
    /// the inflated view before OnViewCreated registers its handlers.
    /// </summary>
    public class ReloadingOverviewFragment : BaseFragment
    {
        /// <summary>
        /// Until the service response arrives, this holds a stub with only Id set; after that, the
        /// response object replaces it. Every click handler reads the current instance.
        /// </summary>
        CaliberMobileViewModel _caliber;
        /// <summary>
        /// Set only in GetUser, which runs after the caliber has loaded. The select weight handler
        /// reads its subscription end date.
        /// </summary>
        MyInfoViewModel _user;
        /// <summary>
        /// Read again on each GetData call. The ownership, count, unlock and edition status
        /// requests all send this value.
        /// </summary>
        string _editionId;

        #region Layout Objects

        /// <summary>
        /// Filled by the PopulateViewProperties call in OnCreateView, not by hand.
        /// </summary>
        ImageButton btnMenu { get; set; }
        ImageButton btnAdd { get; set; }
        ImageButton btnErrata { get; set; }
        LinearLayout llRangeLog { get; set; }
        LinearLayout llMyNotes { get; set; }
        RelativeLayout rlSelectWeight { get; set; }
        RelativeLayout rlRangeBadge { get; set; }
        TextView lblRangeLogBadge { get; set; }
        RelativeLayout rlNotesBadge { get; set; }
        TextView lblMyNotesBadge { get; set; }
        ImageView imgCaliberDiagram { get; set; }
        TextView lblCaliberName { get; set; }
        TextView lblGunType { get; set; }
        TextView lblGunName { get; set; }
        TextView lblGunName2 { get; set; }
        LinearLayout llSecondGun { get; set; }
        TextView lblBarrel { get; set; }
        TextView lblBarrel2 { get; set; }
        LinearLayout llSecondBarrel { get; set; }
        TextView lblCase { get; set; }
        TextView lblPrimer { get; set; }
        TextView lblPrimer2 { get; set; }
        LinearLayout llSecondPrimer { get; set; }
        TextView lblBulletDiameter { get; set; }
        TextView lblMaxCOL { get; set; }
        TextView lblMaxCaseLength { get; set; }
        TextView lblCaseTrimLength { get; set; }
        TextView lblDescription { get; set; }
        ImageButton btnMyFavorite { get; set; }
        ProgressBar pbFavorite { get; set; }
        TextView lblFooterNote { get; set; }
        TextView lblUpdated { get; set; }
        TextView lblEdition { get; set; }
        TextView lblSection { get; set; }

        #endregion

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The view is inflated without a parent, and the fragment framework attaches the
            // returned view. PopulateViewProperties then binds the layout properties declared
            // above.
            var view = inflater.Inflate(Resource.Layout.ReloadingOverview, null);
            view.PopulateViewProperties(this);

            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            // GetData only starts an asynchronous load. The handlers are attached right after it,
            // so a tap can arrive before _caliber and _user hold server data.
            GetData();
            AddMenuClickEvent();
            QuickAdd();
            AddRangeLogClickEvent();
            AddMyNotesClickEvent();
            AddSelectWeightClickEvent();
            AddAddFavoriteClickEvent();
            AddErrataClickEvent();
            AddReferenceCaliberClick();
        }

        void GetData()
        {
            // On success paths this dialog stays up through GetUser and the edition checks. It is
            // hidden by whichever step ends the chain.
            ProgressDialogActivity?.ShowProgressDialog();

            _editionId = CrossSettings.Current.GetValueOrDefault("EditionId", "", null);
            _caliber = new CaliberMobileViewModel();
            // The Id comes from settings, so AddReferenceCaliberClick can switch calibers by
            // writing this key before navigating.
            _caliber.Id = CrossSettings.Current.GetValueOrDefault("CaliberId", "", null);

            Task<CaliberMobileViewModel> t = new ServiceApi(false).GetCaliber(_caliber.Id);
            t.HandleError(ProgressDialogActivity);
            t.OnSucess(ProgressDialogActivity, response =>
            {
                _caliber = response.Result;
                // The errata button is only ever made visible here, never hidden again, so a
                // reload keeps it shown.
                if (_caliber.HasErrata)
                {
                    btnErrata.Visibility = ViewStates.Visible;
                }
                // Stores the loaded name under "CaliberName" so that it is available from
                // settings.
                CrossSettings.Current.AddOrUpdateValue("CaliberName", _caliber.Name, null);

                Picasso.With(Activity).Load(_caliber.PictureUrl).Into(imgCaliberDiagram);
                lblCaliberName.Text = _caliber.Name;
                lblCase.Text = _caliber.Case;
                // The diameter is appended unformatted, while the three lengths below get exactly
                // three decimals: a value of 2.1 shows as 2.100 followed by an inch mark.
                lblBulletDiameter.Text = _caliber.BulletDiameter + "\"";
                lblMaxCOL.Text = _caliber.MaxCartridgeOverallLength.ToString("0.000") + "\"";
                lblMaxCaseLength.Text = _caliber.MaxCaseLength.ToString("0.000") + "\"";
                lblCaseTrimLength.Text = _caliber.CaseTrimLength.ToString("0.000") + "\"";
                lblDescription.Text = _caliber.Description;
                lblGunType.Text = _caliber.GunType.ToString() + ":";

                // With two or more guns, the first two are shown, each with its grain range in
                // parentheses, and the second row is revealed; any further guns are not shown.
                // With one gun only its name is shown, and with none the label is blank.
                if (_caliber.Guns.Count > 1)
                {
                    llSecondGun.Visibility = ViewStates.Visible;
                    lblGunName.Text = _caliber.Guns[0].Name + " (" + _caliber.Guns[0].GrainRange + ")";
                    lblGunName2.Text = _caliber.Guns[1].Name + " (" + _caliber.Guns[1].GrainRange + ")";
                }
                else
                {
                    lblGunName.Text = _caliber.Guns.Count == 0 ? "" : _caliber.Guns[0].Name;
                }

                // Same rule as for guns, but showing each barrel's twist: two or more reveal the
                // second row with grain ranges, one shows the twist alone, zero shows blank.
                if (_caliber.Barrels.Count > 1)
                {
                    llSecondBarrel.Visibility = ViewStates.Visible;
                    lblBarrel.Text = _caliber.Barrels[0].BarrelTwist + " (" + _caliber.Barrels[0].GrainRange + ")";
                    lblBarrel2.Text = _caliber.Barrels[1].BarrelTwist + " (" + _caliber.Barrels[1].GrainRange + ")";
                }
                else
                {
                    lblBarrel.Text = _caliber.Barrels.Count == 0 ? "" : _caliber.Barrels[0].BarrelTwist;
                }

                // Same rule again for primers: the first two are shown with grain ranges, a single
                // primer shows its name only, and none leaves the label blank.
                if (_caliber.Primers.Count > 1)
                {
                    llSecondPrimer.Visibility = ViewStates.Visible;
                    lblPrimer.Text = _caliber.Primers[0].Name + " (" + _caliber.Primers[0].GrainRange + ")";
                    lblPrimer2.Text = _caliber.Primers[1].Name + " (" + _caliber.Primers[1].GrainRange + ")";
                }
                else
                {
                    lblPrimer.Text = _caliber.Primers.Count == 0 ? "" : _caliber.Primers[0].Name;
                }

                // The footer is only overwritten when a note exists; otherwise it keeps whatever
                // text it already has.
                if (!string.IsNullOrEmpty(_caliber.Note))
                {
                    lblFooterNote.Text = _caliber.Note;
                }

                // The "Last Updated" line appears only when the record changed after it was
                // created. The UTC time is converted to local time and shown as month/day/year.
                if (_caliber.DateLastModifiedUtc > _caliber.DateCreatedUtc)
                {
                    lblUpdated.Text = "Last Updated on " + _caliber.DateLastModifiedUtc.ToLocalTime().ToString("MM/dd/yyyy");
                }

                // Registered users get the favorite star state and badges; a badge container is
                // shown only for a count above zero. Unregistered users get blank badge texts, and
                // the containers are not touched.
                if (ServiceApi.RegisteredUser())
                {
                    if (_caliber.Favorite)
                    {
                        btnMyFavorite.SetImageResource(Resource.Drawable.star_on);
                    }
                    else
                    {
                        btnMyFavorite.SetImageResource(Resource.Drawable.star_off);
                    }

                    if (_caliber.RangeLogsCount > 0)
                    {
                        rlRangeBadge.Visibility = ViewStates.Visible;
                        lblRangeLogBadge.Text = _caliber.RangeLogsCount.ToString();
                    }
                    if (_caliber.UserNotesCount > 0)
                    {
                        rlNotesBadge.Visibility = ViewStates.Visible;
                        lblMyNotesBadge.Text = _caliber.UserNotesCount.ToString();
                    }
                }
                else
                {
                    lblRangeLogBadge.Text = "";
                    lblMyNotesBadge.Text = "";
                }

                lblEdition.Text = _caliber.EditionName;
                lblSection.Text = _caliber.SectionName;

                // Chaining GetUser from inside the success callback makes the user load start only
                // after the caliber has loaded.
                GetUser();
            });
        }

        void GetUser()
        {
            // Called while GetData's dialog is still showing, so the dialog covers both loads.
            ProgressDialogActivity?.ShowProgressDialog();

            Task<MyInfoViewModel> t = new UserService().GetMyInfoAsync();
            t.HandleError(ProgressDialogActivity);
            t.OnSucess(ProgressDialogActivity, response =>
            {
                _user = response.Result;
                // Example: a registered user whose subscription ended yesterday, or who has none,
                // goes on to the ownership check and the dialog stays up. A user with an active
                // subscription, or any unregistered user, ends the chain here.
                if (_user.CatalogSubscriptionEndDateUtc == null || _user.CatalogSubscriptionEndDateUtc < DateTime.UtcNow)
                {
                    if (ServiceApi.RegisteredUser())
                    {
                        CheckOwnedEdition();
                        return;
                    }
                }

                ProgressDialogActivity?.HideProgressDialog();
            });
        }

        void CheckOwnedEdition()
        {
            // An owned edition ends the chain. An unowned one leads to counting the calibers
            // bought in that edition.
            Task<bool> t = new ServiceApi(false).IsEditionOwned(_editionId);
            t.HandleError(ProgressDialogActivity);
            t.OnSucess(ProgressDialogActivity, response =>
            {
                var isOwned = response.Result;
                if (!isOwned)
                {
                    CheckCaliberCount();
                    return;
                }

                ProgressDialogActivity?.HideProgressDialog();
            });
        }

        void CheckCaliberCount()
        {
            Task<int> t = new ServiceApi(false).GetPurchasedCaliberCount(_editionId);
            t.HandleError(ProgressDialogActivity);
            t.OnSucess(ProgressDialogActivity, response =>
            {
                var count = response.Result;
                // A count of 20 or more triggers the unlock request; 19 or fewer simply hides the
                // dialog.
                if (count >= 20)
                {
                    UnlockEdition();
                    return;
                }

                ProgressDialogActivity?.HideProgressDialog();
            });
        }
        void UnlockEdition()
        {
            // After the unlock succeeds, the dialog is hidden, a confirmation modal is shown, and
            // GetData reloads the page. That reload shows the dialog again and runs the whole
            // chain once more.
            Task t = new ServiceApi(false).UnlockEdition(_editionId);
            t.HandleError(ProgressDialogActivity);
            t.OnSucess(ProgressDialogActivity, response =>
            {
                ProgressDialogActivity?.HideProgressDialog();

                View view = Activity.LayoutInflater.Inflate(Resource.Layout.EditionUnlockedModal, null);
                (view as ViewGroup).SetViewFont();
                var modal = new AlertDialog.Builder(Activity).SetView(view).Create();
                view.FindViewById<Button>(Resource.Id.btnOk).Click += (sender2, e2) =>
                {
                    modal.Dismiss();
                };
                modal.Show();

                GetData();
            });
        }


        void AddReferenceCaliberClick()
        {
            // Tapping the footer does nothing unless the caliber has a reference caliber.
            // Otherwise its Id is written under "CaliberId", the key GetData reads, before
            // MainActivity is asked to show ReloadingData for that Id.
            lblFooterNote.Click += (sender, e) =>
            {
                if (!string.IsNullOrEmpty(_caliber.ReferenceCaliberId))
                {
                    CrossSettings.Current.AddOrUpdateValue("CaliberId", _caliber.ReferenceCaliberId, null);
                    MainActivity.Instance?.MenuItemClick("ReloadingData", _caliber.ReferenceCaliberId);
                }
            };
        }
        /// <summary>
        /// The button is swapped for a spinner while the request runs, which stops repeat taps. The
        /// local Favorite flag and the icon change only after the server confirms; a failure brings
        /// the button back.
        /// </summary>
        void AddAddFavoriteClickEvent()
        {
            btnMyFavorite.Click += (sender, e) =>
            {
                if (ServiceApi.RegisteredUser())
                {
                    btnMyFavorite.Visibility = ViewStates.Gone;
                    pbFavorite.Visibility = ViewStates.Visible;

                    // The current Favorite flag chooses the request, so each confirmed tap flips
                    // the state.
                    if (_caliber.Favorite)
                    {
                        Task t = new ServiceApi(false).RemoveFavoriteCaliber(_caliber.Id);
                        // The failure callback runs on the UI thread through RunOnUiThread to hide
                        // the spinner and restore the button. The local flag and the icon stay
                        // unchanged.
                        t.HandleError(ProgressDialogActivity, true, failed => ProgressDialogActivity.RunOnUiThread(() => { pbFavorite.Visibility = ViewStates.Gone; btnMyFavorite.Visibility = ViewStates.Visible; }));
                        t.OnSucess(ProgressDialogActivity, response =>
                        {
                            _caliber.Favorite = false;
                            pbFavorite.Visibility = ViewStates.Gone;
                            btnMyFavorite.Visibility = ViewStates.Visible;
                            btnMyFavorite.SetImageResource(Resource.Drawable.star_off);
                        });
                    }
                    else
                    {
                        Task t = new ServiceApi(false).SetFavoriteCaliber(_caliber.Id);
                        t.HandleError(ProgressDialogActivity, true, failed => ProgressDialogActivity.RunOnUiThread(() => { pbFavorite.Visibility = ViewStates.Gone; btnMyFavorite.Visibility = ViewStates.Visible; }));
                        t.OnSucess(ProgressDialogActivity, response =>
                        {
                            _caliber.Favorite = true;
                            pbFavorite.Visibility = ViewStates.Gone;
                            btnMyFavorite.Visibility = ViewStates.Visible;
                            btnMyFavorite.SetImageResource(Resource.Drawable.star_on);
                        });
                    }
                }
                else
                {
                    AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
                    alert.SetTitle("Add Favorite");
                    alert.SetMessage("This feature is only for registered users. Would you like to login?");
                    alert.SetPositiveButton("Login", (s2, e2) =>
                    {
                        // The Login choice calls the base class Logout. The other
                        // unregistered-user dialogs below use the same pattern.
                        Logout();
                    });
                    alert.SetNegativeButton("Cancel", (s2, e2) =>
                    {
                    });

                    alert.Show();
                }
            };
        }

        void AddMenuClickEvent()
        {
            btnMenu.Click += (sender, e) =>
            {
                ((MainActivity)Activity).dlDrawer.OpenDrawer(((MainActivity)Activity).flMenuContainer);
            };
        }

        void QuickAdd()
        {
            btnAdd.Click += (sender, e) =>
            {
                if (ServiceApi.RegisteredUser())
                {
                    // The modal offers three buttons; each one dismisses the modal first.
                    View view = Activity.LayoutInflater.Inflate(Resource.Layout.QuickAddModal, null);
                    (view as ViewGroup).SetViewFont();
                    var dialog = new AlertDialog.Builder(Activity).SetView(view).Create();
                    dialog.Show();

                    view.FindViewById<Button>(Resource.Id.btnRangeLog).Click += (sender2, e2) =>
                    {
                        dialog.Dismiss();

                        Intent intent = new Intent(Activity, typeof(AddRangeLogActivity));
                        intent.PutExtra("CaliberName", _caliber.Name);
                        intent.PutExtra("CaliberId", _caliber.Id);
                        // Request code 0 routes the result to OnActivityResult, which reloads the
                        // page so the badge counts update after a log or note is added.
                        StartActivityForResult(intent, 0);
                    };

                    view.FindViewById<Button>(Resource.Id.btnNote).Click += (sender2, e2) =>
                    {
                        dialog.Dismiss();

                        Intent intent = new Intent(Activity, typeof(AddNoteActivity));
                        intent.PutExtra("CaliberName", _caliber.Name);
                        intent.PutExtra("CaliberId", _caliber.Id);
                        StartActivityForResult(intent, 0);
                    };

                    view.FindViewById<Button>(Resource.Id.btnCancel).Click += (sender2, e2) =>
                    {
                        dialog.Dismiss();
                    };
                }
                else
                {
                    AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
                    alert.SetTitle("Quick Add");
                    alert.SetMessage("This feature is only for registered users. Would you like to login?");
                    alert.SetPositiveButton("Login", (s2, e2) =>
                    {
                        Logout();
                    });
                    alert.SetNegativeButton("Cancel", (s2, e2) =>
                    {
                    });

                    alert.Show();
                }
            };
        }

        void AddErrataClickEvent()
        {
            btnErrata.Click += (sender, e) =>
            {
                // The whole caliber is serialized to JSON under "ErrataFilter" in settings, which
                // is how it reaches the errata screen; no fragment arguments are used.
                Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("ErrataFilter", JsonConvert.SerializeObject(_caliber), null);

                ErrataFragment fragment = new ErrataFragment();
                // Replaces the shared container and adds the transaction to the back stack, so
                // Back returns to this overview.
                FragmentManager.BeginTransaction().AddToBackStack("Errata").Replace(Resource.Id.flContainer, fragment).Commit();
            };
        }

        void AddRangeLogClickEvent()
        {
            llRangeLog.Click += (sender, e) =>
            {
                if (ServiceApi.RegisteredUser())
                {
                    // Passes the caliber as JSON under "RangeLogFilter" before showing the range
                    // log list in the same container.
                    Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("RangeLogFilter", JsonConvert.SerializeObject(_caliber), null);

                    RangeLogFragment fragment = new RangeLogFragment();
                    FragmentManager.BeginTransaction().AddToBackStack("RangeLog").AddToBackStack("RangeLog").Replace(Resource.Id.flContainer, fragment).Commit();
                }
                else
                {
                    AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
                    alert.SetTitle("Range Logs");
                    alert.SetMessage("Please login to access your Range Logs for this caliber.");
                    alert.SetPositiveButton("Login", (s2, e2) =>
                    {
                        Logout();
                    });
                    alert.SetNegativeButton("Cancel", (s2, e2) =>
                    {
                    });

                    alert.Show();
                }
            };
        }

        void AddMyNotesClickEvent()
        {
            llMyNotes.Click += (sender, e) =>
            {
                if (ServiceApi.RegisteredUser())
                {
                    // Passes the caliber as JSON under "NotesFilter", the same way the range log
                    // and errata screens receive it.
                    Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("NotesFilter", JsonConvert.SerializeObject(_caliber), null);

                    NotesFragment fragment = new NotesFragment();
                    FragmentManager.BeginTransaction().AddToBackStack("Notes").Replace(Resource.Id.flContainer, fragment).Commit();
                }
                else
                {
                    AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
                    alert.SetTitle("Notes");
                    alert.SetMessage("Please login to access your Notes for this caliber.");
                    alert.SetPositiveButton("Login", (s2, e2) =>
                    {
                        Logout();
                    });
                    alert.SetNegativeButton("Cancel", (s2, e2) =>
                    {
                    });

                    alert.Show();
                }
            };
        }

        void AddSelectWeightClickEvent()
        {
            rlSelectWeight.Click += (sender, e) =>
            {
                if (ServiceApi.RegisteredUser())
                {
                    // Access is granted when the caliber is purchased or the subscription end date
                    // is set and not yet past. Example: an unpurchased caliber with an expired
                    // subscription falls through to the edition status request.
                    if (_caliber.Purchased == true || (_user.CatalogSubscriptionEndDateUtc != null && _user.CatalogSubscriptionEndDateUtc >= DateTime.UtcNow))
                    {
                        Intent intent = new Intent(Activity, typeof(SelectWeightActivity));
                        intent.PutExtra("CaliberId", _caliber.Id);
                        // Started without a result, so returning from weight selection does not
                        // reload this page.
                        StartActivity(intent);
                    }
                    else
                    {
                        Task<EditionStatus> t = new ServiceApi(false).GetEditionStatusAsync(_editionId);
                        t.HandleError(ProgressDialogActivity);
                        t.OnSucess(ProgressDialogActivity, response =>
                        {
                            var status = response.Result;
                            // A retired edition only shows a notice; any other status opens the
                            // purchase screen with the caliber as JSON.
                            if (status == EditionStatus.Retired)
                            {
                                new AlertDialog.Builder(Activity).SetTitle("Retired Edition").SetMessage("This edition has been retired due to a new edition being released. To purchase and view the latest reloading data for this cartridge, please refer to the latest edition.").SetPositiveButton("OK", (s2, e2) =>
                                {
                                }).Show();
                            }
                            else
                            {
                                Intent intent = new Intent(Activity, typeof(PurchaseActivity));
                                intent.PutExtra("PurchaseCaliber", JsonConvert.SerializeObject(_caliber));
                                // Request code 0 means a successful purchase returns Ok, which
                                // reloads the page to show the new purchase state.
                                StartActivityForResult(intent, 0);
                            }

                        });
                    }
                }
                else
                {
                    AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
                    alert.SetTitle("Select Weight");
                    alert.SetMessage("Please login to explore bullets for this caliber.");
                    alert.SetPositiveButton("Login", (s2, e2) =>
                    {
                        Logout();
                    });
                    alert.SetNegativeButton("Cancel", (s2, e2) =>
                    {
                    });

                    alert.Show();
                }
            };
        }

        public override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Range log, note and purchase all start with request code 0. Any of them returning Ok
            // re-runs GetData, with its progress dialog and the edition check chain.
            if (requestCode == 0 && resultCode == Result.Ok)
            {
                GetData();
            }
        }
    }
}
