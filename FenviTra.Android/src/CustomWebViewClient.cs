/*
 * Forwards a WebView's page-finished event to callbacks supplied by the creating screen. After the
 * base handling, it runs the finished-page callback and then the popout-hiding callback.
 */
using System;
using Android.App;
using Android.Webkit;

namespace FenviTra.Android
{
    public class CustomWebViewClient : WebViewClient
    {
        Activity _activity;
        Action _pageFinished;
        Action _pageLoadStarted;
        Action _hidePopout;

        public CustomWebViewClient(Activity activity, Action pageLoadStarted, Action pageFinished, Action hidePopout)
        {
            _activity = activity;
            _pageFinished = pageFinished;
            _pageLoadStarted = pageLoadStarted;
            _hidePopout = hidePopout;
        }

        public override void OnPageFinished(global::Android.Webkit.WebView view, string url)
        {
            base.OnPageFinished(view, url);

            // Both calls use ?., so a caller may pass null for either callback.
            _pageFinished?.Invoke();
            _hidePopout?.Invoke();
        }
    }
}
