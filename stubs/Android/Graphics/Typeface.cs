// Stand-in for Android.Graphics.Typeface (Mono.Android): a font by its asset path and style; the font file is not read.
using Android.Content.Res;

namespace Android.Graphics
{
	public enum TypefaceStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldItalic = 3,
	}

	public class Typeface
	{
		Typeface(string assetPath, TypefaceStyle style) { AssetPath = assetPath; Style = style; }

		public string AssetPath { get; }
		public TypefaceStyle Style { get; }

		public static Typeface CreateFromAsset(AssetManager mgr, string path) => new Typeface(path, TypefaceStyle.Normal);

		internal static Typeface Create(Typeface family, TypefaceStyle style) => new Typeface(family?.AssetPath, style);
	}
}
