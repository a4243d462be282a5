// Stand-in for Android.Views.InputMethods (Mono.Android): there is no soft keyboard, so hiding it does nothing.
using Android.OS;

namespace Android.Views.InputMethods
{
	public enum HideSoftInputFlags
	{
		None = 0,
	}

	public enum ImeAction
	{
		None = 1,
		Go = 2,
		Search = 3,
		Send = 4,
		Next = 5,
		Done = 6,
	}

	public class InputMethodManager : Java.Lang.Object
	{
		public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => false;
	}
}
