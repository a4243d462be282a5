/*
 * Shows reloading data for one bullet grain weight. The grain and caliber come from app settings,
 * and the header labels are filled from them. Two service requests then run side by side: one
 * fetches the bullet cards for a grid, the other the velocity table. A progress dialog opens
 * first, and the scroll view holding the table stays invisible until the table arrives. When the
 * table has velocities, three adapters build the velocity header, the charge-weight rows and a
 * powder column that starts with a heading row. Otherwise a note names another grain weight whose
 * data applies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using FenviTra.Android.CustomViews;
using Mobile.Extensions.Android.Adapters;
using Mobile.Extensions.Android.Extensions;
using Newtonsoft.Json;
using Plugin.Settings;
using Square.Picasso;
using FenviTra.Poco.Models;
using FenviTra.Shared.Service;

namespace FenviTra.Android.Activities.ReloadingBullets
{
    [Activity(Label = "ReloadingBulletsActivity")]
    public class ReloadingBulletsActivity : BaseActivity
    {
        /// <summary>
        /// Created on first load and then kept; later loads only replace AllItems.
        /// </summary>
        CustomListAdapter<GrainBulletRecord> _adapter;
        /// <summary>
        /// Holds the table's velocities, bound to lvVelocity by GetTableHeader.
        /// </summary>
        CustomListAdapter<decimal> _velocitiesAdapter;
        CustomListAdapter<VelocityEntry> _entryAdapter;
        /// <summary>
        /// Holds the powder names behind a leading heading row; built by GetPowderData.
        /// </summary>
        CustomListAdapter<string> _powderAdapter;

        // Models
        VelocityTable _velocityTable;
        /// <summary>
        /// Deserialised from the Grain setting in SetupViewProperties. Its Id keys both service
        /// requests, so it must be set before GetData and GetTable run.
        /// </summary>
        GrainViewModel _grain;
        /// <summary>
        /// From the CaliberName setting; shown in the header and matched in GetPowderData.
        /// </summary>
        string _caliberName;

        /* 
         * Setup Controls
         */
        ExpandableHeightGridView gvGrainBullets { get; set; }
        ScrollView svReloadingData { get; set; }
        ImageButton btnBack { get; set; }
        TextView lblCaliberName { get; set; }
        TextView lblGrainName { get; set; }
        TextView lblSectionalDensity { get; set; }
        TextView lblDiameter { get; set; }
        TextView lblDiscontinued { get; set; }

        Button btnNote { get; set; }
        TextView lblNote { get; set; }

        ListView lvVelocity { get; set; }
        ExpandableHeightListView lvEntries { get; set; }
        ExpandableHeightListView lvPowders { get; set; }

        LinearLayout llCaseTrimNote { get; set; }
        LinearLayout llVelocityTable { get; set; }
        LinearLayout llReferToNote { get; set; }
        TextView lblReferNote { get; set; }

        TextView lblTrimNoteTitle { get; set; }
        TextView lblTrimNoteBody { get; set; }


        LinearLayout llFooterNote { get; set; }
        TextView lblFooterNote { get; set; }

        TextView lblReducedLoad { get; set; }

        TextView lblStoreLink { get; set; }


        protected override void OnCreate(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.act_reloading_bullets);
            this.PopulateViewProperties<ReloadingBulletsActivity>();

            // Invisible rather than Gone, so the layout keeps its space. GetTable's success
            // handler makes it visible once the velocity table is in.
            svReloadingData.Visibility = ViewStates.Invisible;

            // Must come first, because it sets _grain, whose Id GetData and GetTable send to the
            // service.
            SetupViewProperties();
            GetData();
            AddBackClickEvent();
            // Started without waiting for GetData, so both requests are in flight together.
            GetTable();
            AddStoreLinkClick();

        }

        private void SetupViewProperties()
        {
            // The Grain key must hold a serialised GrainViewModel. With the empty default the
            // result is null, and _grain.Name below would throw.
            _grain = JsonConvert.DeserializeObject<GrainViewModel>(CrossSettings.Current.GetValueOrDefault("Grain", "", null));
            _caliberName = CrossSettings.Current.GetValueOrDefault("CaliberName", "", null);

            lblCaliberName.Text = _caliberName;
            lblGrainName.Text = _grain.Name + " Grain Bullets";
            lblSectionalDensity.Text = "Sectional Density: " + _grain.SectionalDensity.ToString();
            // An inch mark is appended to the diameter; for example, 0.308 shows as Diameter:
            // 0.308".
            lblDiameter.Text = "Diameter: " + _grain.Diameter + "\"";


            // The note box appears only when both title and body are non-empty. Double quotes
            // around the title are stripped, so a title stored as "Note" with quotes shows as
            // Note.
            if(!string.IsNullOrEmpty(_grain.NoteTitle) && !string.IsNullOrEmpty(_grain.NoteBody)) {
                llCaseTrimNote.Visibility = ViewStates.Visible;
                lblTrimNoteTitle.Text = _grain.NoteTitle.TrimStart('"').TrimEnd('"');
                lblTrimNoteBody.Text = _grain.NoteBody;
            }

            if(!string.IsNullOrEmpty(_grain.FooterNote)) {
                llFooterNote.Visibility = ViewStates.Visible;
                lblFooterNote.Text = _grain.FooterNote;
            }
                

        }

        private void AddStoreLinkClick()
        {
            lblStoreLink.Click += (sender, e) =>
            {
                var id = "com.obnolia.melvalio";
                // The store app's market: link is tried first. If starting that intent throws, for
                // example when no app handles market: links, the same id is opened as a web page
                // instead.
                try
                {
                    StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse("market://details?id=" + id)));
                }
                catch (Exception)
                {
                    StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse("http://play.google.com/store/apps/details?id=" + id)));
                }
            };
        }

        private void GetData()
        {
            // Both this handler and GetTable's hide the dialog, so it closes when the first of the
            // two requests succeeds.
            ShowProgressDialog(true);
            var service = new ServiceApi(false);

            var task = service.GetGrainBullets(_grain.Id);
            task.HandleError(this, true);
            task.OnSucess(this, response =>
            {
                var result = response.Result;
                // The adapter is made once with GetView as its row builder; repeat calls only swap
                // AllItems.
                if(_adapter == null)
                {
                    _adapter = new CustomListAdapter<GrainBulletRecord>(result, GetView);
                    _adapter.NoContentText = "No Bullets";
                }
                gvGrainBullets.Adapter = _adapter;
                _adapter.AllItems = result;
                gvGrainBullets.IsExpanded = true;
                HideProgressDialog();
            });
        }
        /// <summary>
        /// Builds or refreshes one bullet card. A non-null convertView is a recycled card, so every
        /// label and visibility below is set on each bind, not only on inflation.
        /// </summary>
        private View GetView(GrainBulletRecord item, int position, View convertView, ViewGroup parent)
        {
            View view = convertView;

            if (view == null)
            {
                view = LayoutInflater.Inflate(Resource.Layout.li_grain_bullet_record, null);
                (view as ViewGroup).SetViewFont();

                // The handler is attached only when a card is first inflated. It therefore finds
                // its item through view.Tag at click time; capturing item would show the wrong
                // note once the card is recycled for another position.
                view.FindViewById<LinearLayout>(Resource.Id.btnNote).Click += (sender, e) =>
                {

                    var selected = _adapter.Items[(int)view.Tag];

                    // Tapping a card without a note does nothing.
                    if(!string.IsNullOrEmpty(selected.Note))
                    {
                        View layout = LayoutInflater.Inflate(Resource.Layout.pop_note_view, null);
                        (layout as ViewGroup).SetViewFont();

                        AlertDialog modal = new AlertDialog.Builder(this)
                              .SetView(layout)
                              .Create();

                        layout.FindViewById<TextView>(Resource.Id.Body).Text = selected.Note;
                        layout.FindViewById<TextView>(Resource.Id.Body).Click += (s2,e2) =>
                        {
                            // The body only opens the support page when the note text contains
                            // that link fragment, compared in lower case.
                            if(selected.Note.ToLower().Contains("melvalio.example/bc"))
                            {
                                var intent = new Intent(Intent.ActionView);
                                intent.SetData(global::Android.Net.Uri.Parse("https://www.melvalio.example/support/ballistic-coefficient"));
                                StartActivity(intent);
                            }
                        };

                        // The close button and the dismiss area both close the same dialog.
                        ImageButton btnClose = layout.FindViewById<ImageButton>(Resource.Id.btnBack);
                        btnClose.Click += (sender2, e2) =>
                        {
                            modal.Dismiss();
                        };

                        RelativeLayout btnDismiss = layout.FindViewById<RelativeLayout>(Resource.Id.btnDismiss);
                        btnDismiss.Click += (sender2, e2) =>
                        {
                            modal.Dismiss();
                        };

                        modal.Show();

                    }
                };
            }
            // Refreshed on every bind so the click handler above reads the current position.
            view.Tag = position;

            // Set both ways because a recycled card may still carry the previous item's state.
            if(!string.IsNullOrEmpty(item.Note))
            {
                view.FindViewById<TextView>(Resource.Id.lblNote).Visibility = ViewStates.Visible;
            }
            else
            {
                view.FindViewById<TextView>(Resource.Id.lblNote).Visibility = ViewStates.Gone;
            }

            // The image is requested only when a URL is present, scaled to fit inside 325 by 85;
            // without one, a recycled row's pending load is cancelled and its picture cleared.
            if(!string.IsNullOrEmpty(item.Url))
            {
                Picasso.With(this).Load(item.Url).Resize(325, 85).CenterInside().Into(view.FindViewById<ImageView>(Resource.Id.BulletImage));
            }
            else
            {
                Picasso.With(this).Load((string)null).Into(view.FindViewById<ImageView>(Resource.Id.BulletImage));
            }
            view.FindViewById<TextView>(Resource.Id.lblBulletTitle).Text = item.Name;
            view.FindViewById<TextView>(Resource.Id.lblItemNumber).Text = "Item No." + item.Sku;
            view.FindViewById<TextView>(Resource.Id.lblCOL).Text = "C.O.L.: " + item.CartridgeOverallLength.ToString() + "\"";
            view.FindViewById<TextView>(Resource.Id.lblSD).Text = "SD: " + item.SectionalDensity;
            view.FindViewById<TextView>(Resource.Id.lblG1BC).Text = "G1 BC: " + item.G1BallisticCoefficient.ToString();
            // The G7 line appears only for a value that is present and non-zero; null and 0 both
            // hide it.
            if(item.G7BallisticCoefficient.HasValue && item.G7BallisticCoefficient != 0)
            {
                view.FindViewById<TextView>(Resource.Id.lblG7BC).Visibility = ViewStates.Visible;
                view.FindViewById<TextView>(Resource.Id.lblG7BC).Text = "G7 BC: " + item.G7BallisticCoefficient.ToString();
            }
            else
            {
                view.FindViewById<TextView>(Resource.Id.lblG7BC).Visibility = ViewStates.Gone;
            }
            

            if(item.IsDiscontinued)
            {
                view.FindViewById<TextView>(Resource.Id.lblDiscontinued).Visibility = ViewStates.Visible;
            }
            else
            {
                view.FindViewById<TextView>(Resource.Id.lblDiscontinued).Visibility = ViewStates.Gone;
            }


            return view;
        }

        /// <summary>
        /// Measures every card and takes the tallest height. When the items fill more than one row,
        /// that height is multiplied by the row count. For example, 7 items in 3 columns give
        /// ceil(7 / 3) = 3 rows, so the height is 3 × the tallest card. With 3 or fewer items, the
        /// height is just the tallest card.
        /// </summary>
        private void CaluculateGridViewHeight()
        {
            var colunms = gvGrainBullets.NumColumns; ;
            // Held as a double so the division below is not integer division.
            double itemCount = _adapter.Count;
            var rowCount = 0;
            var maxHeight = 0;

            for (int i = 0; i < _adapter.Items.Count; i++)
            { 
                View view = _adapter.GetView(i, null, gvGrainBullets);

                // Zero specs are the unspecified measure mode, so each card reports its natural
                // size.
                view.Measure(0, 0);
                if (maxHeight < view.MeasuredHeight)
                {
                    maxHeight = view.MeasuredHeight;
                }

            }
            if (itemCount > colunms)
            {
                rowCount = (int)Math.Ceiling(itemCount / colunms);
                maxHeight = maxHeight * rowCount;
            }

            var layParams = gvGrainBullets.LayoutParameters;
            layParams.Height = maxHeight;
            gvGrainBullets.LayoutParameters = layParams;
        }

        /// <summary>
        /// Runs alongside GetData. Its success handler reveals the scroll view and chooses between
        /// the velocity table and the refer-to note.
        /// </summary>
        private void GetTable()
        {
            var service = new ServiceApi(false);

            var task = service.GetVelocityTable(_grain.Id);
            task.HandleError(this, true);
            task.OnSucess(this, response =>
            {
                svReloadingData.Visibility = ViewStates.Visible;
                HideProgressDialog();

                _velocityTable = response.Result;

                // No velocities means this grain has no load table of its own. The table is hidden
                // and the note points to another weight; for example, ReferToGrain 150 reads NOTE:
                // USE 150 GRAIN POWDER DATA FOR LOADING THESE BULLETS.
                if (_velocityTable.Velocities.Count() == 0) {
                    llVelocityTable.Visibility = ViewStates.Gone;
                    llReferToNote.Visibility = ViewStates.Visible;
                    lblReferNote.Text = "NOTE: USE " + _grain.ReferToGrain + " GRAIN POWDER DATA FOR LOADING THESE BULLETS";
                }

                else
                {
                    // All three builders read _velocityTable, which was just assigned.
                    GetTableHeader();
                    GetTableData();
                    GetPowderData();
                }
            });
        }

        private void GetTableHeader()
        {
            // The same create-once pattern as the bullet grid.
            if (_velocitiesAdapter == null)
            {
                _velocitiesAdapter = new CustomListAdapter<decimal>(_velocityTable.Velocities, GetHeaderView);
                _velocitiesAdapter.NoContentText = "";
            }
            lvVelocity.Adapter = _velocitiesAdapter;
            _velocitiesAdapter.AllItems = _velocityTable.Velocities;
        }

        /// <summary>
        /// Each row ignores item and lays the whole velocity list across up to nine columns.
        /// Columns are only ever made visible here, so columns past the velocity count keep the
        /// visibility the layout gives them.
        /// </summary>
        private View GetHeaderView(decimal item, int position, View convertView, ViewGroup parent)
        {
            View view = convertView;

            if (view == null)
            {
                view = LayoutInflater.Inflate(Resource.Layout.li_tableheader_col, null);
                (view as ViewGroup).SetViewFont();
            }


            List<LinearLayout> cols = new List<LinearLayout>()
            {
               view.FindViewById<LinearLayout>(Resource.Id.llCol1),
               view.FindViewById<LinearLayout>(Resource.Id.llCol2),
               view.FindViewById<LinearLayout>(Resource.Id.llCol3),
               view.FindViewById<LinearLayout>(Resource.Id.llCol4),
               view.FindViewById<LinearLayout>(Resource.Id.llCol5),
               view.FindViewById<LinearLayout>(Resource.Id.llCol6),
               view.FindViewById<LinearLayout>(Resource.Id.llCol7),
               view.FindViewById<LinearLayout>(Resource.Id.llCol8),
               view.FindViewById<LinearLayout>(Resource.Id.llCol9),
            };

            List<TextView> labels = new List<TextView>()
            {
                view.FindViewById<TextView>(Resource.Id.lblCol1),
                view.FindViewById<TextView>(Resource.Id.lblCol2),
                view.FindViewById<TextView>(Resource.Id.lblCol3),
                view.FindViewById<TextView>(Resource.Id.lblCol4),
                view.FindViewById<TextView>(Resource.Id.lblCol5),
                view.FindViewById<TextView>(Resource.Id.lblCol6),
                view.FindViewById<TextView>(Resource.Id.lblCol7),
                view.FindViewById<TextView>(Resource.Id.lblCol8),
                view.FindViewById<TextView>(Resource.Id.lblCol9)
                };

            // Index i maps to column i + 1, so the list must hold at most nine velocities. The
            // format drops trailing zeros: 2850.50 shows as 2850.5 and 3000.00 as 3000.
            for(int i=0;i<_velocityTable.Velocities.Count();i++)
            {
                cols[i].Visibility = ViewStates.Visible;
                labels[i].Text = _velocityTable.Velocities[i].ToString("#####.##");
            }

            return view;
        }

        private void GetPowderData()
        {
            // The first row is a heading placeholder. The powder list therefore has one more row
            // than the table has entries, and each powder follows the heading in entry order.
            List<string> rows = new List<string>();
            rows.Add("Powder");

            foreach(var veloc in _velocityTable.Entries)
            {
                // For one caliber and grain combination, two particular powders are starred and
                // the reduced-load notice is shown. The caliber is matched in lower case but the
                // grain name case-sensitively. The asterisk is appended to the entry object
                // itself, so it stays on that VelocityEntry.
                if (_caliberName.ToLower().Contains("375 h & h magnum") && _grain.Name.Contains("220-225"))
                {
                    if(veloc.PowderName.ToLower().Contains("imr sr-4759") || veloc.PowderName.ToLower().Contains("accurate 5744"))
                    {
                        veloc.PowderName += "*";
                    }
                    lblReducedLoad.Visibility = ViewStates.Visible;
                }
                rows.Add(veloc.PowderName);
            }

            if(_powderAdapter == null)
            {
                _powderAdapter = new CustomListAdapter<string>(rows, GetPowderView);
            }

            lvPowders.Adapter = _powderAdapter;
            _powderAdapter.AllItems = rows;
            lvPowders.IsExpanded = true;
        }

        /// <summary>
        /// Position 0 is always drawn as the grey heading cell with white text; other positions
        /// show the powder name in plain colours.
        /// </summary>
        private View GetPowderView(string item, int position, View convertView, ViewGroup parent)
        {
            View view = convertView;

            if (view == null)
            {
                view = LayoutInflater.Inflate(Resource.Layout.li_tablecol1_item, null);
                (view as ViewGroup).SetViewFont();
            }
            if(position == 0)
            {
                view.FindViewById<TextView>(Resource.Id.lblItem).Text = "Powder";
                view.FindViewById<TextView>(Resource.Id.lblItem).SetTextColor(Color.White);
                view.FindViewById<LinearLayout>(Resource.Id.llT1Col).SetBackgroundColor(Color.ParseColor("#BBBBBD"));
            }
            else
            {
                view.FindViewById<TextView>(Resource.Id.lblItem).Text = item;
                // A recycled header row gets the plain cell colours back.
                view.FindViewById<TextView>(Resource.Id.lblItem).SetTextColor(Color.ParseColor("#636361"));
                view.FindViewById<LinearLayout>(Resource.Id.llT1Col).SetBackgroundColor(Color.White);
            }


            return view;
        }

        private void GetTableData()
        {
            if (_entryAdapter == null)
            {
                _entryAdapter = new CustomListAdapter<VelocityEntry>(_velocityTable.Entries, GetDataView);
            }
            lvEntries.Adapter = _entryAdapter;
            _entryAdapter.AllItems = _velocityTable.Entries;
            lvEntries.IsExpanded = true;
        }

        /// <summary>
        /// Fills one table row with its charge weights, one per column, and highlights every cell
        /// equal to the row's last non-empty weight.
        /// </summary>
        private View GetDataView(VelocityEntry item, int position, View convertView, ViewGroup parent)
        {
            View view = convertView;

            if (view == null)
            {
                view = LayoutInflater.Inflate(Resource.Layout.li_tablecol_item, null);
                (view as ViewGroup).SetViewFont();
            }

            List<LinearLayout> cols = new List<LinearLayout>()
            {
               view.FindViewById<LinearLayout>(Resource.Id.llDataCol1),
               view.FindViewById<LinearLayout>(Resource.Id.llDataCol2),
               view.FindViewById<LinearLayout>(Resource.Id.llDataCol3),
               view.FindViewById<LinearLayout>(Resource.Id.llDataCol4),
               view.FindViewById<LinearLayout>(Resource.Id.llDataCol5),
               view.FindViewById<LinearLayout>(Resource.Id.llDataCol6),
               view.FindViewById<LinearLayout>(Resource.Id.llDataCol7),
               view.FindViewById<LinearLayout>(Resource.Id.llDataCol8),
               view.FindViewById<LinearLayout>(Resource.Id.llDataCol9),
            };

            List<TextView> labels = new List<TextView>()
            {
                view.FindViewById<TextView>(Resource.Id.lblDataCol1),
                view.FindViewById<TextView>(Resource.Id.lblDataCol2),
                view.FindViewById<TextView>(Resource.Id.lblDataCol3),
                view.FindViewById<TextView>(Resource.Id.lblDataCol4),
                view.FindViewById<TextView>(Resource.Id.lblDataCol5),
                view.FindViewById<TextView>(Resource.Id.lblDataCol6),
                view.FindViewById<TextView>(Resource.Id.lblDataCol7),
                view.FindViewById<TextView>(Resource.Id.lblDataCol8),
                view.FindViewById<TextView>(Resource.Id.lblDataCol9),
            };

            // For example, weights 41.0, 43.5, 46.0 and an empty cell select 46.0, so the third
            // column turns red; any earlier cell with the same text turns red as well.
            string selectedWeight = item.Weights.Where(i => !string.IsNullOrEmpty(i)).LastOrDefault();

            // As in the header, at most nine weights fit. Both branches set each cell's colours,
            // so a recycled row loses an old highlight.
            for (int i = 0; i < item.Weights.Count();i++)
            {
                cols[i].Visibility = ViewStates.Visible;
                labels[i].Text = item.Weights[i];
                if(item.Weights[i] == selectedWeight)
                {
                    cols[i].SetBackgroundColor(Color.ParseColor("#D22630"));
                    labels[i].SetTextColor(Color.White);
                }
                else
                {
                    cols[i].SetBackgroundColor(Color.White);
                    labels[i].SetTextColor(Color.ParseColor("#636361"));
                }
            }

            return view;
        }

        private void AddBackClickEvent()
        {
            btnBack.Click += (sender, e) =>
            {
                Finish();
            };
        }
    }
}
