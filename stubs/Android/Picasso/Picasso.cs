// Stand-in for Square.Picasso (Picasso binding): Into shows the placeholder, then loads the url through the
// downloader the app gave the singleton, off the UI thread, and records the url on the ImageView once loaded.
// A failed load is swallowed (the placeholder stays), as Picasso does.
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Widget;

namespace Square.Picasso
{
	public interface IDownloader
	{
		DownloaderResponse Load(Android.Net.Uri uri, int networkPolicy);
		void Shutdown();
	}

	public interface ITransformation
	{
		string Key { get; }
		Bitmap Transform(Bitmap source);
	}

	public class DownloaderResponse : Java.Lang.Object
	{
		public DownloaderResponse(Stream stream, bool loadedFromCache, long contentLength) { InputStream = stream; }

		public Stream InputStream { get; }
	}

	public class Picasso : Java.Lang.Object
	{
		static Picasso singleton;

		Picasso(IDownloader downloader) { Downloader = downloader; }

		internal IDownloader Downloader { get; }

		public static Picasso With(Context context) => singleton ?? (singleton = new Picasso(null));

		// Replaces any earlier instance (Picasso throws instead), so an app can be started again in one process.
		public static void SetSingletonInstance(Picasso picasso) { singleton = picasso; }

		public RequestCreator Load(string path)
		{
			if (path != null && path.Trim().Length == 0) throw new ArgumentException("Path must not be empty.");
			return new RequestCreator(this, path, 0);
		}

		public RequestCreator Load(int resourceId) => new RequestCreator(this, null, resourceId);

		public class Builder : Java.Lang.Object
		{
			IDownloader _downloader;

			public Builder(Context context) { }

			public Builder Downloader(IDownloader downloader) { _downloader = downloader; return this; }

			public Picasso Build() => new Picasso(_downloader);
		}
	}

	public class RequestCreator : Java.Lang.Object
	{
		readonly Picasso _picasso;
		readonly string _url;
		readonly int _resourceId;
		int _placeholder;

		internal RequestCreator(Picasso picasso, string url, int resourceId)
		{
			_picasso = picasso;
			_url = url;
			_resourceId = resourceId;
		}

		public RequestCreator Placeholder(int placeholderResId) { _placeholder = placeholderResId; return this; }
		public RequestCreator Fit() => this;
		public RequestCreator Resize(int targetWidth, int targetHeight) => this;
		public RequestCreator CenterInside() => this;
		public RequestCreator CenterCrop() => this;

		public void Into(ImageView target)
		{
			if (_resourceId != 0) { target.SetImageResource(_resourceId); return; }
			if (_placeholder != 0) target.SetImageResource(_placeholder);
			if (_url == null) return;
			if (Device.IsUiThread) LoadInto(target);
			else Device.Post(() => LoadInto(target));
		}

		// async void on the UI thread, so the device counts the load as pending work until it ends.
		async void LoadInto(ImageView target)
		{
			try
			{
				var downloader = _picasso.Downloader ?? throw new InvalidOperationException("No downloader");
				await Task.Run(() =>
				{
					using (var response = downloader.Load(Android.Net.Uri.Parse(_url), 0))
					using (var stream = response.InputStream)
						stream.CopyTo(Stream.Null);
				});
				target.SetImageUrl(_url);
			}
			catch (Exception)
			{
			}
		}
	}
}
