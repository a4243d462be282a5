// Stand-in for Android.Graphics bitmaps and drawing (Mono.Android): plain objects with sizes; nothing is drawn.
namespace Android.Graphics
{
	public class Bitmap : Java.Lang.Object
	{
		public enum Config { Argb8888 }

		Config _config;

		Bitmap(int width, int height, Config config) { Width = width; Height = height; _config = config; }

		public int Width { get; }
		public int Height { get; }

		public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height) =>
			x == 0 && y == 0 && width == source.Width && height == source.Height ? source : new Bitmap(width, height, source._config);

		public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height, config);

		public Config GetConfig() => _config;

		/// <summary>
		/// Does nothing here; on Android a recycled bitmap can no longer be drawn or read.
		/// </summary>
		public void Recycle() { }
	}

	public class Canvas
	{
		public Canvas(Bitmap bitmap) { }
		public void DrawCircle(float cx, float cy, float radius, Paint paint) { }
	}

	public class Paint
	{
		public bool AntiAlias { get; set; }
		public Shader SetShader(Shader shader) => shader;
	}

	public class Shader
	{
		public enum TileMode { Clamp }
	}

	public class BitmapShader : Shader
	{
		public BitmapShader(Bitmap bitmap, TileMode tileX, TileMode tileY) { }
	}
}
