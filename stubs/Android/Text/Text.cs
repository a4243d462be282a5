// Stand-in for Android.Text (Mono.Android): text-change event arguments and input types.
using System;

namespace Android.Text
{
	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(string text) { Text = text; }
		public string Text { get; }
	}

	[Flags]
	public enum InputTypes
	{
		Null = 0,
		ClassText = 1,
		TextVariationPassword = 128,
		TextVariationVisiblePassword = 144,
	}
}
