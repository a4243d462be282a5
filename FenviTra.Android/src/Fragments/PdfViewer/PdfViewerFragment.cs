/*
 * Displays a catalog PDF in a WebView through the Google Docs viewer. The fragment's Arguments
 * choose the source: a non-empty "PdfId" loads a free section, using its Url and a blank title;
 * otherwise "SectionId" loads a section, using its Name as the title and its PdfUrl. LoadPdf
 * configures the WebView and a CustomWebViewClient whose three callbacks show the spinner, hide
 * it, and run a script on the loaded page.
 */
using Android.Widget;
using Android.OS;
using Android.Views;
using Melvalio.Poco.Models.Catalog;
using FenviTra.Android.Fragments.Base;
using FenviTra.Poco.Models;
using FenviTra.Shared.Service;
using Mobile.Extensions.Android.Extensions;
using Android.Webkit;

namespace FenviTra.Android.Fragments.PdfViewer
{
    public class PdfViewerFragment : BaseFragment
    {
        #region Properties
        ImageButton btnMenu { get; set; }
        ImageButton btnNotifications { get; set; }
        WebView wvPdfViewer { get; set; }
        TextView lblTitle { get; set; }
        ProgressBar pbSpinner { get; set; }
        #endregion
        #region Initialization
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Runs before OnViewCreated, which reads the view properties from this layout.
            var view = inflater.Inflate(Resource.Layout.PdfViewerLayout, null);
            this.PopulateViewProperties(view);
            return view;
        }
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            AddMenuClickEvent();
            GetData();
        }
        #endregion
        #region Data
        private void GetData()
        {
            ShowProgressDialog(true);
            // Arguments must be set by whoever creates this fragment; both null and empty "PdfId"
            // fall through to the section path.
            string pdfId = Arguments.GetString("PdfId");
            if(string.IsNullOrEmpty(pdfId))
            {
                string sectionId = Arguments.GetString("SectionId");
                var data = new ServiceApi(false).GetSection(sectionId);
                data.HandleError(ProgressDialogActivity, closeOnError: true);
                data.OnSucess(ProgressDialogActivity, (response) =>
                {
                    // The dialog closes as soon as the metadata arrives, and pbSpinner then covers
                    // the page load inside the WebView.
                    HideProgressDialog();
                    var section = response.Result;
                    lblTitle.Text = section.Name;
                    LoadPdf(section.PdfUrl);
                });
            }
            else
            {
                var data = new ServiceApi(false).GetFreeSection(pdfId);
                data.HandleError(ProgressDialogActivity, closeOnError: true);
                data.OnSucess(ProgressDialogActivity, (response) =>
                {
                    HideProgressDialog();
                    var section = response.Result;
                    // A free section sets no name here, so the title is cleared.
                    lblTitle.Text = "";
                    LoadPdf(section.Url);
                });
            }
        }
        private async void LoadPdf(string url)
        {
            // File access is turned off, while JavaScript stays on because both the viewer page
            // and the injected toolbar script need it.
            wvPdfViewer.Settings.AllowFileAccess = false;
            wvPdfViewer.Settings.JavaScriptEnabled = true;
            wvPdfViewer.Settings.SetPluginState(WebSettings.PluginState.Off);
            // The first callback shows the spinner and the second hides it. The third runs a
            // script that removes the first element with role "toolbar" from the viewer page.
            wvPdfViewer.SetWebViewClient(new CustomWebViewClient(Activity, () =>
            {
                pbSpinner.Visibility = ViewStates.Visible;
            }, () =>
            {
                pbSpinner.Visibility = ViewStates.Gone;
            }, () =>
            {
                wvPdfViewer.LoadUrl(@"javascript:(function() { document.querySelector('[role=""toolbar""]').remove();})()");
            }));
            // The viewer takes the PDF's address in its url query parameter and renders it
            // embedded.
            var google = "https://docs.google.com/gview?embedded=true&url=";
            // The PDF url is encoded, so its own query string stays part of it.
            wvPdfViewer.LoadUrl(google + System.Uri.EscapeDataString(url));
        }
        #endregion
        #region Events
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
