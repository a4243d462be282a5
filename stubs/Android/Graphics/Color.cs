// Stand-in for Android.Graphics.Color (Mono.Android): an ARGB colour value.
using System;
using System.Globalization;

namespace Android.Graphics
{
	public struct Color
	{
		public Color(int r, int g, int b) : this(r, g, b, 255) { }
		public Color(int r, int g, int b, int a) { R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a; }

		public byte R { get; }
		public byte G { get; }
		public byte B { get; }
		public byte A { get; }

		public static Color Black => new Color(0, 0, 0);
		public static Color White => new Color(255, 255, 255);
		public static Color LightGray => new Color(211, 211, 211);
		public static Color Transparent => new Color(0, 0, 0, 0);

		public static Color Rgb(int r, int g, int b) => new Color(r, g, b);

		// "#RRGGBB" or "#AARRGGBB", as Android accepts.
		public static Color ParseColor(string colorString)
		{
			// Colour names such as "red" throw here, though Android's parseColor also accepts a
			// set of named colours.
			if (colorString == null || colorString[0] != '#' || (colorString.Length != 7 && colorString.Length != 9))
				throw new ArgumentException("Unknown color");
			uint v = uint.Parse(colorString.Substring(1), NumberStyles.HexNumber);
			if (colorString.Length == 7) v |= 0xFF000000;
			return new Color((int)(v >> 16) & 255, (int)(v >> 8) & 255, (int)v & 255, (int)(v >> 24));
		}

		public override string ToString() => $"#{A:x2}{R:x2}{G:x2}{B:x2}";
	}
}
