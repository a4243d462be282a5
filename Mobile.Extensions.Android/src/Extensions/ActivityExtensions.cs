/*
 * Shared view helpers for activities. PopulateViewProperties fills view-typed properties by
 * matching each property name to a resource id, then applies a font to the content tree.
 * SetViewFont walks view groups recursively and sets the typeface on text views, buttons and check
 * boxes. It uses CustomTypeface when one is set and otherwise falls back to the cached Avenir
 * font.
 */
using System.Linq;
using System.Reflection;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace Mobile.Extensions.Android.Extensions
{
    public static class ActivityExtensions
    {
        public static Typeface CustomTypeface;
        static Typeface avenirBook;
        public static Typeface AvenirBook
        {
            get
            {
                // The font is loaded from the app's assets on first access only and then reused.
                avenirBook = avenirBook ?? Typeface.CreateFromAsset(global::Android.App.Application.Context.Assets, "Avenir-Book.ttf");
                return avenirBook;
            }
        }

        public static void PopulateViewProperties<T>(this T activity) where T : global::Android.App.Activity
        {
            // IsSubclassOf excludes properties declared exactly as View. Each remaining property,
            // public or not, is matched by name, so a property named title binds to the id
            // resource title.
            var props = activity.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(m => m.PropertyType.IsSubclassOf(typeof(View))).ToList();
            // GetIdentifier returns 0 when no id has that name.
            props.ForEach((obj) => obj.SetValue(activity, activity.FindViewById(activity.Resources.GetIdentifier(obj.Name, "id", activity.PackageName))));
            SetViewFont(activity);
        }

        public static void SetViewFont(this global::Android.App.Activity activity)
        {
            ViewGroup root = activity.Window.DecorView.FindViewById(global::Android.Resource.Id.Content) as ViewGroup;
            if (root != null)
            {
                SetViewFont(root);
            }
        }

        public static void SetViewFont(this ViewGroup viewGroup)
        {
            for (int i = 0; i < viewGroup.ChildCount; i++)
            {
                var child = viewGroup.GetChildAt(i);

                if (child is ViewGroup)
                {
                    SetViewFont(child as ViewGroup);
                }
                else
                {
                    SetViewFont(child);
                }
            }
        }

        public static void SetViewFont(this View view)
        {
            // A group passed in as a plain View is sent on to the ViewGroup overload so that its
            // children are visited.
            if (view is ViewGroup) { SetViewFont(view as ViewGroup); return; }
            // This reads the backing field, not the AvenirBook property, so the fallback applies
            // only after something has read AvenirBook once; with neither font available, views
            // are left unchanged.
            var font = CustomTypeface ?? avenirBook;
            if (font == null)
                return;

            TextView tv = view as TextView;
            if(tv != null)
                tv.SetTypeface(font, tv.Typeface?.Style ?? TypefaceStyle.Normal);

            Button button = view as Button;
            if (button != null)
                button.SetTypeface(font, button.Typeface?.Style ?? TypefaceStyle.Normal);

            CheckBox checkBox = view as CheckBox;
            if (checkBox != null)
                checkBox.SetTypeface(font, checkBox.Typeface?.Style ?? TypefaceStyle.Normal);
        }
    }
}
