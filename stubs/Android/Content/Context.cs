// Stand-in for Android.Content.Context: the base of Activity and Application; resources, assets, services, starting activities.
using System;
using Android.App;
using Android.Content.Res;
using Android.Runtime;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string NotificationService = "notification";

        static readonly Resources resources = new Resources();
        static readonly AssetManager assets = new AssetManager();

        public Context() { }
        public Context(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public virtual Resources Resources => resources;
        public virtual AssetManager Assets => assets;
        public virtual string PackageName => Device.PackageName;

        public virtual object GetSystemService(string name)
        {
            // Only these two names give a service here; Android also serves others, such as
            // "clipboard" or "connectivity", where this returns null.
            switch (name)
            {
                case InputMethodService: return new Android.Views.InputMethods.InputMethodManager();
                case NotificationService: return new NotificationManager();
                default: return null;
            }
        }

        public virtual void StartActivity(Intent intent) => Device.Launch(this, intent, -1, null);
    }
}
