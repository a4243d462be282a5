// Stand-in for Android.Webkit (Mono.Android): a WebView records the url it was asked to load (nothing is fetched)
// and then, on the UI thread, tells its WebViewClient the page finished.
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
	public class WebView : View
	{
		WebViewClient _client;

		public WebView(Context context) : base(context) { }
		public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public WebSettings Settings { get; } = new WebSettings();
		public string Url { get; private set; }

		public void SetWebViewClient(WebViewClient client) { _client = client; }

		public void LoadUrl(string url)
		{
			// A javascript: url runs a script in the page shown: no navigation, no page-finished call.
			if (url.StartsWith("javascript:")) return;
			Url = url;
			var client = _client;
			if (client != null) Device.Post(() => client.OnPageFinished(this, url));
		}
	}

	public class WebViewClient : Java.Lang.Object
	{
		public virtual void OnPageFinished(WebView view, string url) { }
	}

	public class WebSettings : Java.Lang.Object
	{
		public enum PluginState { On, OnDemand, Off }

		public bool JavaScriptEnabled { get; set; }
		public bool AllowFileAccess { get; set; } = true;
		public PluginState Plugins { get; private set; } = PluginState.Off;

		public void SetPluginState(PluginState state) { Plugins = state; }
	}
}
