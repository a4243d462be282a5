/*
 * Shows a side menu listing the sections of the edition saved in settings, and lets the user drill
 * into a second-level list for a section. A top-level tap either opens a drill-down list or, for a
 * Pdf section, reports it to the host. The _type field records which list is on show, and the
 * click handler, Filter, Toggle and UpdateMenu all branch on it to pick one of four adapters. The
 * host is told about selections only through the MenuItemClick callback, which gets a kind string
 * and an id. OnViewCreated loads data and attaches handlers only when an edition id is saved.
 * Otherwise it opens the editions screen and leaves the menu empty and inert. After the top-level
 * list loads, the PDFs it names are downloaded in the background into the documents folder.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using static Android.Views.View;
using System;
using System.Linq;
using Mobile.Extensions.Android.Extensions;
using FenviTra.Shared.Service;
using System.Collections.Generic;
using FenviTra.Android.Fragments.Base;
using Mobile.Extensions.Android.Adapters;
using FenviTra.Poco.Models;
using FenviTra.Poco.Enums;
using System.Threading.Tasks;
using System.Net.Http;
using System.IO;
using Android.OS.Strictmode;
using Melvalio.Poco.Models.Catalog;
using Plugin.Settings;
using Newtonsoft.Json;
using FenviTra.Android.Activities.Editions;
using FenviTra.Android.Activities.Login;
using Android.Views.InputMethods;

namespace FenviTra.Android.Fragments.Menu
{
    public class MenuFragment : BaseFragment
    {
        private ListView lvMenu { get; set; }
        private ImageButton btnMenu { get; set; }
        private ImageButton btnLogout { get; set; }
        private EditText txtSearch { get; set; }
        private ProgressBar pbSpinner { get; set; }
        private ImageButton btnBack { get; set; }
        private LinearLayout llFilter { get; set; }
        private TextView lblEditionName { get; set; }
        private ImageButton btnEditions { get; set; }
        private LinearLayout llBack { get; set; }
        private LinearLayout llMenu { get; set; }
        private LinearLayout llShowOwned { get; set; }
        private LinearLayout llShowNew { get; set; }
        private ImageView imgOwnedCheckbox { get; set; }
        private ImageView imgNewCheckbox { get; set; }

        /// <summary>
        /// _adapter holds the top-level sections. Each of the other three holds one kind of
        /// drill-down list and is replaced by a new adapter on every load of that list, so it holds
        /// whichever list of its kind was loaded last.
        /// </summary>
        private CustomListAdapter<SectionMobileViewModel> _adapter = null;
        private CustomListAdapter<CaliberMobileViewModel> _adapterSubsection = null;
        private CustomListAdapter<BulletGuideCaliberRecord> _adapterGuideSection = null;
        private CustomListAdapter<FileUploadViewModel> _adapterPdfCollectionSection = null;
        /// <summary>
        /// Caches the top-level sections between loads. GetData calls the service only while this
        /// is null, and RefreshMenu clears it to force a new fetch.
        /// </summary>
        private List<SectionMobileViewModel> _mainMenuList = null;
        /// <summary>
        /// Called with a kind and an id. The kind is "ReloadingData", "BulletGuide",
        /// "PdfCollection", the Pdf type name, or "Close" with an empty id.
        /// </summary>
        public Action<string, string> MenuItemClick = null;
        public static MenuFragment Instance;
        /// <summary>
        /// Pdf here stands for the top-level menu as a whole. The other values mean the drill-down
        /// list of that type is on show.
        /// </summary>
        private SectionType _type;
        /// <summary>
        /// Keeps the reloading data section last opened so UpdateMenu can fetch it again.
        /// </summary>
        private string _sectionId;
        /// <summary>
        /// The owned and new filter ticks. The back button resets both to false together with their
        /// images.
        /// </summary>
        private bool _showOwned;
        private bool _showNew;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Assigned before any view exists, so UpdateMenu, reachable through Instance, checks
            // lvMenu for null before reloading.
            Instance = this;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated without a parent, so the layout attributes on the XML root are not resolved
            // against the container.
            View view = inflater.Inflate(Resource.Layout.fragment_menu, null);
            this.PopulateViewProperties(view);
            // An empty click handler makes the root view clickable, so taps on blank parts of the
            // menu are consumed instead of reaching views beneath it.
            view.Click += delegate
            {
                return;
            };
            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            //check to see clear user selected edition
            if(string.IsNullOrEmpty(CrossSettings.Current.GetValueOrDefault("EditionId", "")))
            {
                // With no saved edition nothing below runs: no data is loaded and no button or
                // list handler is attached in this pass.
                Intent intent = new Intent(this.Activity, typeof(EditionsActivity));
                StartActivity(intent);
            }
            else
            {
                // The same button serves as login for unregistered users. LogoutClickEvent makes
                // the same check when it is tapped.
                if(ServiceApi.RegisteredUser())
                {
                    btnLogout.SetImageResource(Resource.Drawable.logout_listen);
                }
                else
                {
                    btnLogout.SetImageResource(Resource.Drawable.login);
                }

                // Every setup step below adds its handler with +=, so running this sequence again
                // on the same views would attach each handler twice.
                AddCloseClickEvent();
                GetEditionInfo();
                GetData();
                SetupSearch();
                SetupToggle();
                MenuItemClickEvent();
                AddMenuBackClickEvent();
                LogoutClickEvent();
                AddEditionsClick();
            }
        }

        private void GetEditionInfo()
        {
            string editionId = CrossSettings.Current.GetValueOrDefault("EditionId", "");
            // The pattern repeats for every service call here: HandleError reports failures, and
            // OnSucess receives the finished task, whose Result is read inside the callback.
            var request = new ServiceApi(false).GetEdition(editionId);
            request.HandleError(ProgressDialogActivity, showError: true);
            request.OnSucess(ProgressDialogActivity, delegate (Task<Melvalio.Poco.Models.Catalog.EditionViewModel> response)
            {
                var edition = response.Result;
                
                lblEditionName.Text = edition.Name;
            });
        }

        private void GetData()
        {
            // These four lines restore the top-level layout: the filter and back bars are hidden,
            // and the menu bar and spinner are shown until data arrives.
            llFilter.Visibility = ViewStates.Gone;
            llBack.Visibility = ViewStates.Gone;
            llMenu.Visibility = ViewStates.Visible;
            pbSpinner.Visibility = ViewStates.Visible;
            // Setting Pdf makes every switch on _type treat the list as the top-level menu,
            // whatever types the sections inside it have.
            _type = SectionType.Pdf;

            string editionId = CrossSettings.Current.GetValueOrDefault("EditionId", "");

            //try to get main menu from api if null
            if (_mainMenuList == null)
            {
                var request = new ServiceApi(false).GetSections(editionId, false);
                request.HandleError(ProgressDialogActivity, showError: true);
                request.OnSucess(ProgressDialogActivity, delegate (Task<List<SectionMobileViewModel>> response)
                {
                    pbSpinner.Visibility = ViewStates.Invisible;
                    // The cached list becomes the source for later calls to this method.
                    // PreDownloadPdfsAsync is started only on this fetched path, never on the
                    // cached one.
                    _mainMenuList = response.Result;
                    // The adapter is created only on the first load. Later loads swap its Items,
                    // so the one instance keeps serving the top-level list.
                    if (_adapter == null)
                    {
                        _adapter = new CustomListAdapter<SectionMobileViewModel>(_mainMenuList, GetView);
                        lvMenu.Adapter = _adapter;
                    }
                    else
                    {
                        _adapter.Items = _mainMenuList;
                        _adapter.NotifyDataSetChanged();
                        // The adapter must be set again because drill-down loads put another
                        // adapter, or null, on the list.
                        lvMenu.Adapter = _adapter;
                    }

                    //predownload pdfs
                    PreDownloadPdfsAsync();
                });
            }
            else
            {
                // This is the cached path taken by the back button: no request is made, and Items
                // is reset to the whole cached list. This also drops any search narrowing left on
                // the top-level menu.
                pbSpinner.Visibility = ViewStates.Invisible;
                _adapter.Items = _mainMenuList;
                _adapter.NotifyDataSetChanged();
                lvMenu.Adapter = _adapter;
            }
        }

        /// <summary>
        /// GetData does not await this method. It walks the Pdf sections and saves each file under
        /// its PdfBlob name in the documents folder.
        /// </summary>
        private async void PreDownloadPdfsAsync()
        {
            //download all pdfs
            var pdfs = _mainMenuList.Where(i => i.Type == SectionType.Pdf);
            // With using var the client is disposed when the method finishes. Because of the
            // awaits, that happens after the last download, not when GetData returns.
            using var webClient = new HttpClient();
            var documentsFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);

            foreach (SectionMobileViewModel i in pdfs)
            {
                string filename = i.PdfBlob;

                // combine the filename with the Files directory 
                var fullPath = Path.Combine(documentsFolder, filename);

                // A PdfBlob that resolves outside the documents folder is skipped, for example a
                // name containing "../" or a rooted path, which Path.Combine returns unchanged.
                if (!IsInsideFolder(documentsFolder, fullPath))
                {
                    continue;
                }

                // A file already present is never fetched again; only missing files are
                // downloaded.
                if (!File.Exists(fullPath))
                {
                    Directory.CreateDirectory(documentsFolder);

                    try
                    {
                        // Downloads run one at a time. A failed download or write is printed to
                        // the console, and the loop moves on to the next section.
                        Byte[] webData = await webClient.GetByteArrayAsync(i.PdfUrl);

                        //then download pdf
                        File.WriteAllBytes(fullPath, webData);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                    }
                }
            }
        }

        private static bool IsInsideFolder(string folder, string path)
        {
            // An empty folder means the current directory. The trailing separator keeps a sibling
            // from matching: with root "/data/Documents/", the path "/data/Documents2/a.pdf" does
            // not start with it.
            string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                root += Path.DirectorySeparatorChar;
            }
            // GetFullPath collapses "." and ".." first, so "/data/Documents/../x.pdf" becomes
            // "/data/x.pdf" and fails the prefix test. The ordinal comparison is case-sensitive.
            return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
        }

        private void MenuItemClickEvent()
        {
            // e.Position indexes the adapter's Items, which is the filtered list, so the item
            // picked is the one shown in that row.
            lvMenu.ItemClick += delegate (object sender, AdapterView.ItemClickEventArgs e)
            {
                switch (_type)
                {
                    case SectionType.ReloadingData:
                        CaliberMobileViewModel subSectionItem = _adapterSubsection.Items[e.Position];
                        // The caliber id is saved to settings before the host is notified, so it
                        // is already stored when the callback runs.
                        CrossSettings.Current.AddOrUpdateValue("CaliberId", subSectionItem.Id);
                        MenuItemClick?.Invoke("ReloadingData", subSectionItem.Id);
                        break;
                    case SectionType.BulletGuide:
                        BulletGuideCaliberRecord bulletGuide = _adapterGuideSection.Items[e.Position];
                        // The whole record is stored as JSON under CaliberGuide, not just its id.
                        CrossSettings.Current.AddOrUpdateValue("CaliberGuide", JsonConvert.SerializeObject(bulletGuide));
                        MenuItemClick?.Invoke("BulletGuide", bulletGuide.Id);
                        break;
                    case SectionType.PdfCollection:
                        var pdfCollectionSubsection = _adapterPdfCollectionSection.Items[e.Position];
                        MenuItemClick?.Invoke("PdfCollection", pdfCollectionSubsection.Id);
                        break;
                    default:
                        var selectedMenuItem = _adapter.Items[e.Position];
                        SectionType type = selectedMenuItem.Type;
                        // Section types not listed below are ignored on tap.
                        switch (type)
                        {
                            case SectionType.BulletGuide:
                                GetBulletGuideSections(selectedMenuItem.Id);
                                llFilter.Visibility = ViewStates.Gone;
                                break;
                            case SectionType.ReloadingData:
                                _sectionId = selectedMenuItem.Id;
                                GetReloadingDataSections(selectedMenuItem.Id);
                                // The owned/new filter bar appears only in reloading data lists,
                                // and only for registered users.
                                llFilter.Visibility = ServiceApi.RegisteredUser() ? ViewStates.Visible : ViewStates.Gone;
                                break;
                            case SectionType.Pdf:
                                // The full section is saved as JSON under "Pdf" before the host is
                                // told, and Type.ToString() passes "Pdf" as the kind.
                                CrossSettings.Current.AddOrUpdateValue("Pdf", JsonConvert.SerializeObject(selectedMenuItem));
                                MenuItemClick?.Invoke(selectedMenuItem.Type.ToString(), selectedMenuItem.Id);
                                break;
                            case SectionType.PdfCollection:
                                llFilter.Visibility = ViewStates.Gone;
                                GetFreeDataSections(selectedMenuItem.Id);
                                break;
                        }
                        break;
                }
            };
        }

        /// <summary>
        /// Row callback for the top-level menu. Android hands back recycled rows in convertView, so
        /// the title and badge are set on every call, not only when a row is first inflated.
        /// </summary>
        private View GetView(SectionMobileViewModel item, int position, View convertView, ViewGroup parent)
        {
            var CurrentView = convertView;

            if (CurrentView == null)
            {
                var inflater = Activity.LayoutInflater;

                CurrentView = inflater.Inflate(Resource.Layout.listitem_menu, null);
                (CurrentView as ViewGroup).SetViewFont();
            }

            //set icon
            if (item.Type == SectionType.Pdf || item.Type == SectionType.PdfCollection)
            {
                CurrentView.FindViewById<ImageView>(Resource.Id.imgType).SetImageResource(Resource.Drawable.poster);
            }
            else if (item.Type == SectionType.BulletGuide)
            {
                CurrentView.FindViewById<ImageView>(Resource.Id.imgType).SetImageResource(Resource.Drawable.bullet);
            }
            else if (item.Type == SectionType.ReloadingData)
            {
                CurrentView.FindViewById<ImageView>(Resource.Id.imgType).SetImageResource(Resource.Drawable.reloading);
            }

            //set menu name
            CurrentView.FindViewById<TextView>(Resource.Id.lblTitle).Text = item.Name;

            //set badge
            CurrentView.FindViewById<ImageView>(Resource.Id.imgNewBadge).Visibility = item.ContainsNewCalibers ? ViewStates.Visible : ViewStates.Gone;

            return CurrentView;
        }

        /// <summary>
        /// The list is cleared and the drill-down layout shown at once; the list fills when the
        /// response arrives. _type is set before the request returns.
        /// </summary>
        private void GetBulletGuideSections(string sectionId)
        {
            pbSpinner.Visibility = ViewStates.Visible;
            lvMenu.Adapter = null;

            var request = new ServiceApi(false).GetBulletGuideSections(sectionId);
            request.HandleError(ProgressDialogActivity, showError: true);
            request.OnSucess(ProgressDialogActivity, delegate (Task<List<BulletGuideCaliberRecord>> response)
            {
                pbSpinner.Visibility = ViewStates.Invisible;
                // A new adapter is built for each response, so AllItems, which search works from,
                // is this section's records.
                _adapterGuideSection = new CustomListAdapter<BulletGuideCaliberRecord>(response.Result, GetGuideView);
                _adapterGuideSection.NoContentText = "Nothing Found";
                lvMenu.Adapter = _adapterGuideSection;
            });

            _type = SectionType.BulletGuide;

            llBack.Visibility = ViewStates.Visible;
            llMenu.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Row callback for bullet guide records. It shares the sub-row layout with the other two
        /// drill-down lists.
        /// </summary>
        private View GetGuideView(BulletGuideCaliberRecord item, int position, View convertView, ViewGroup parent)
        {
            var CurrentView = convertView;

            if (CurrentView == null)
            {
                var inflater = Activity.LayoutInflater;

                CurrentView = inflater.Inflate(Resource.Layout.listitem_menusub, null);
                (CurrentView as ViewGroup).SetViewFont();
            }

            var label = CurrentView.FindViewById<TextView>(Resource.Id.lblCaliber);
            SetSubSectionName(CurrentView, item.Name);

            //add new label
            if (item.Type == "Lead Handgun")
            {
                // Only records whose Type equals "Lead Handgun" exactly (case-sensitive) show the
                // New label. The else branch hides it on recycled rows.
                CurrentView.FindViewById<TextView>(Resource.Id.lblNew).Visibility = ViewStates.Visible;
            }
            else
            {
                CurrentView.FindViewById<TextView>(Resource.Id.lblNew).Visibility = ViewStates.Gone;
            }

            return CurrentView;
        }

        private void GetReloadingDataSections(string sectionId)
        {
            // These steps mirror GetBulletGuideSections. Here the response also goes back through
            // the filter ticks and search text.
            pbSpinner.Visibility = ViewStates.Visible;
            lvMenu.Adapter = null;

            var request = new ServiceApi(false).GetCaliberRecords(sectionId);
            request.HandleError(ProgressDialogActivity, showError: true);
            request.OnSucess(ProgressDialogActivity, delegate (Task<List<CaliberMobileViewModel>> response)
            {
                pbSpinner.Visibility = ViewStates.Invisible;
                _adapterSubsection = new CustomListAdapter<CaliberMobileViewModel>(response.Result, GetReloadingView);
                _adapterSubsection.NoContentText = "Nothing Found";
                lvMenu.Adapter = _adapterSubsection;
                // The ticked filters, or the search text, still apply to the new list.
                Toggle();
                if (!string.IsNullOrEmpty(txtSearch.Text)) Filter();
            });

            // Set before the response arrives, so UpdateMenu already sees ReloadingData while the
            // list is loading.
            _type = SectionType.ReloadingData;

            llBack.Visibility = ViewStates.Visible;
            llMenu.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// The checkmark marks purchased calibers. The badge marks calibers that are viewable
        /// before publishing or flagged new, the same test Toggle's new filter uses.
        /// </summary>
        private View GetReloadingView(CaliberMobileViewModel item, int position, View convertView, ViewGroup parent)
        {
            var CurrentView = convertView;

            if (CurrentView == null)
            {
                var inflater = Activity.LayoutInflater;

                CurrentView = inflater.Inflate(Resource.Layout.listitem_menusub, null);
                (CurrentView as ViewGroup).SetViewFont();
            }

            var label = CurrentView.FindViewById<TextView>(Resource.Id.lblCaliber);
            SetSubSectionName(CurrentView, item.Name);

            CurrentView.FindViewById<ImageView>(Resource.Id.imgCheckmark).Visibility = item.Purchased ? ViewStates.Visible : ViewStates.Gone;

            //set new badge visibility
            CurrentView.FindViewById<ImageView>(Resource.Id.imgNewBadge).Visibility = (item.ViewablePrePublish || item.IsNew.Value) ? ViewStates.Visible : ViewStates.Gone;

            return CurrentView;
        }

        /// <summary>
        /// Lists the files of a PdfCollection section. Tapping one reports its id to the host.
        /// </summary>
        private void GetFreeDataSections(string sectionId)
        {
            pbSpinner.Visibility = ViewStates.Visible;
            lvMenu.Adapter = null;

            var request = new ServiceApi(false).GetFreeSections(sectionId);
            request.HandleError(ProgressDialogActivity, showError: true);
            request.OnSucess(ProgressDialogActivity, delegate (Task<List<FileUploadViewModel>> response)
            {
                pbSpinner.Visibility = ViewStates.Invisible;
                _adapterPdfCollectionSection = new CustomListAdapter<FileUploadViewModel>(response.Result, GetFreeSectionView);
                _adapterPdfCollectionSection.NoContentText = "Nothing Found";
                lvMenu.Adapter = _adapterPdfCollectionSection;
            });

            _type = SectionType.PdfCollection;

            llBack.Visibility = ViewStates.Visible;
            llMenu.Visibility = ViewStates.Gone;
        }

        private View GetFreeSectionView(FileUploadViewModel item, int position, View convertView, ViewGroup parent)
        {
            var CurrentView = convertView;

            if (CurrentView == null)
            {
                var inflater = Activity.LayoutInflater;

                CurrentView = inflater.Inflate(Resource.Layout.listitem_menusub, null);
                (CurrentView as ViewGroup).SetViewFont();
            }

            CurrentView.FindViewById<TextView>(Resource.Id.lblCaliber).Text = item.Name;
            // Files never show the checkmark. The badge that follows is shown when the file was
            // created under 30 days ago in UTC: 29.9 days shows it, 30.0 does not.
            CurrentView.FindViewById<ImageView>(Resource.Id.imgCheckmark).Visibility = ViewStates.Gone;

            //label new
            CurrentView.FindViewById<ImageView>(Resource.Id.imgNewBadge).Visibility = ((DateTime.UtcNow - item.DateCreatedUtc).TotalDays < 30) ? ViewStates.Visible : ViewStates.Gone;

            return CurrentView;
        }

        /// <summary>
        /// Splits the name at "(" so the main label gets the part before it and the note gets the
        /// bracketed rest. For example, "9mm Luger (Lead)" gives "9mm Luger " and "(Lead)". Without
        /// "(", the note is hidden, which resets recycled rows.
        /// </summary>
        private void SetSubSectionName(View view, string name)
        {
            if (name.Contains("("))
            {
                string[] nameParts = name.Split('(');
                view.FindViewById<TextView>(Resource.Id.lblCaliber).Text = nameParts[0];
                view.FindViewById<TextView>(Resource.Id.lblCaliberNote).Text = ("(" + nameParts[1]);
                view.FindViewById<TextView>(Resource.Id.lblCaliberNote).Visibility = ViewStates.Visible;
            }
            else
            {
                view.FindViewById<TextView>(Resource.Id.lblCaliber).Text = name;
                view.FindViewById<TextView>(Resource.Id.lblCaliberNote).Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Fetches the open reloading data list again, and the callback re-applies the ticks and
        /// search. It does nothing in other lists or before the view exists.
        /// </summary>
        public void UpdateMenu()
        {
            if((_type == SectionType.ReloadingData) && (lvMenu != null))
            {
                GetReloadingDataSections(_sectionId);
            }
        }

        /// <summary>
        /// Forces a fresh fetch of the top-level menu and shows it, whichever list was open.
        /// </summary>
        public void RefreshMenu()
        {
            _mainMenuList = null;
            GetData();
        }

        private void AddMenuBackClickEvent()
        {
            // Clearing the text fires TextChanged, so Filter runs once more against the list being
            // left before GetData shows the top-level menu.
            btnBack.Click += delegate (object sender, EventArgs e)
            {
                //reset menu
                txtSearch.Text = "";
                llFilter.Visibility = ViewStates.Gone;
                _showOwned = false;
                _showNew = false;
                imgOwnedCheckbox.SetImageResource(Resource.Drawable.checkmark_box_off);
                imgNewCheckbox.SetImageResource(Resource.Drawable.checkmark_box_off);
                GetData();
            };
        }

        /// <summary>
        /// Filtering runs on every text change. The keyboard's action key only hides the keyboard.
        /// </summary>
        private void SetupSearch()
        {
            txtSearch.TextChanged += delegate (object sender, global::Android.Text.TextChangedEventArgs e)
            {
                Filter();
            };

            txtSearch.EditorAction += delegate (object sender, TextView.EditorActionEventArgs e)
            {
                InputMethodManager imm = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(txtSearch.WindowToken, 0);
            };
        }

        /// <summary>
        /// Narrows the adapter on show to items whose name contains the search text, ignoring case,
        /// for example "lug" keeps "9mm Luger". Each case starts from AllItems, so deleting text
        /// brings items back.
        /// </summary>
        private void Filter()
        {
            // Before the main menu, or the section list on show, has loaded no adapter exists,
            // so typing does nothing.
            if (_adapter == null || (_type == SectionType.ReloadingData && _adapterSubsection == null)
                || (_type == SectionType.BulletGuide && _adapterGuideSection == null)
                || (_type == SectionType.PdfCollection && _adapterPdfCollectionSection == null))
            {
                return;
            }

            //check to see if anything is entered in search
            if (string.IsNullOrEmpty(txtSearch.Text))
            {
                // An empty search puts the adapter's full AllItems back as its Items.
                switch (_type)
                {
                    case SectionType.ReloadingData:
                        _adapterSubsection.Items = _adapterSubsection.AllItems;
                        break;
                    case SectionType.BulletGuide:
                        _adapterGuideSection.Items = _adapterGuideSection.AllItems;
                        break;
                    case SectionType.PdfCollection:
                        _adapterPdfCollectionSection.Items = _adapterPdfCollectionSection.AllItems;
                        break;
                    default:
                        _adapter.Items = _adapter.AllItems;
                        break;
                }
            }
            else
            {
                var searchText = txtSearch.Text.ToLower();
                switch (_type)
                {
                    case SectionType.ReloadingData:
                        _adapterSubsection.Items = _adapterSubsection.AllItems.Where(m => m.Name.ToLower().Contains(searchText)).ToList();
                        break;
                    case SectionType.BulletGuide:
                        _adapterGuideSection.Items = _adapterGuideSection.AllItems.Where(m => m.Name.ToLower().Contains(searchText)).ToList();
                        break;
                    case SectionType.PdfCollection:
                        _adapterPdfCollectionSection.Items = _adapterPdfCollectionSection.AllItems.Where(m => m.Name.ToLower().Contains(searchText)).ToList();
                        break;
                    default:
                        _adapter.Items = _adapter.AllItems.Where(m => m.Name.ToLower().Contains(searchText)).ToList();
                        break;

                }
            }

            // Only the adapter matching _type is notified, since only it was changed above.
            switch (_type)
            {
                case SectionType.ReloadingData:
                    _adapterSubsection.NotifyDataSetChanged();
                    break;
                case SectionType.BulletGuide:
                    _adapterGuideSection.NotifyDataSetChanged();
                    break;
                case SectionType.PdfCollection:
                    _adapterPdfCollectionSection.NotifyDataSetChanged();
                    break;
                default:
                    _adapter.NotifyDataSetChanged();
                    break;
            }
        }

        private void SetupToggle()
        {
            // Each filter row flips its own tick, updates the tick image and reapplies both ticks
            // through Toggle.
            llShowOwned.Click += delegate (object sender, EventArgs e)
            {
                _showOwned = !_showOwned;
                imgOwnedCheckbox.SetImageResource(_showOwned ? Resource.Drawable.checkmark_on : Resource.Drawable.checkmark_box_off);
                Toggle();
            };

            llShowNew.Click += delegate (object sender, EventArgs e)
            {
                _showNew = !_showNew;
                imgNewCheckbox.SetImageResource(_showNew ? Resource.Drawable.checkmark_on : Resource.Drawable.checkmark_box_off);
                Toggle();
            };
        }

        /// <summary>
        /// Acts only on the reloading data list. Owned alone keeps purchased items, new alone keeps
        /// pre-publish or new items, both keep any of these, and neither keeps all. Each case
        /// starts from AllItems.
        /// </summary>
        private void Toggle()
        {
            // Returns until a reloading data list has loaded at least once.
            if(_adapterSubsection == null)
            {
                return;
            }

            if (_type == SectionType.ReloadingData)
            {
                if (_showOwned && !_showNew)
                {
                    _adapterSubsection.Items = _adapterSubsection.AllItems.Where(m => m.Purchased == true).ToList();
                }
                else if (!_showOwned && _showNew)
                {
                    _adapterSubsection.Items = _adapterSubsection.AllItems.Where(m => m.ViewablePrePublish == true || m.IsNew.Value).ToList();
                }
                else if (_showOwned && _showNew)
                {
                    _adapterSubsection.Items = _adapterSubsection.AllItems.Where(m => m.Purchased == true || m.ViewablePrePublish == true || m.IsNew.Value).ToList();
                }
                else
                {
                    _adapterSubsection.Items = _adapterSubsection.AllItems;
                }
            }

            _adapterSubsection.NotifyDataSetChanged();
        }

        private void AddCloseClickEvent()
        {
            //menu close
            btnMenu.Click += delegate (object sender, EventArgs e)
            {
                // "Close" with an empty id asks the host to close the menu.
                MenuItemClick?.Invoke("Close", "");
            };
        }

        private void LogoutClickEvent()
        {
            // Registered users confirm in a dialog before Logout runs. Others, who see the login
            // icon, go straight to Logout.
            btnLogout.Click += delegate (object sender, EventArgs e)
            {
                if (ServiceApi.RegisteredUser())
                {
                    global::Android.App.AlertDialog.Builder builder = new global::Android.App.AlertDialog.Builder(this.Activity);
                    builder.SetTitle("Logout");
                    builder.SetMessage("Would you like to logout?");
                    builder.SetPositiveButton("Logout", (s2, e2) => { Logout(); });
                    builder.SetNegativeButton("Cancel", (s2, e2) => { /* Do nothing */ });
                    builder.Show();
                }
                else
                {
                    Logout();
                }
            };
        }

        private void AddEditionsClick()
        {
            //edition click
            btnEditions.Click += delegate (object sender, EventArgs e)
            {
                // Opens the edition picker. This handler does not reload the menu; RefreshMenu
                // does that.
                Intent intent = new Intent(this.Activity, typeof(EditionsActivity));
                StartActivity(intent);
            };
        }
    }
}
