/*
 * Fragment version of view binding: a fragment's view-typed properties are filled by name from its
 * inflated view, and the view tree gets the shared font pass.
 */
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Views;
using Android.Widget;
using Android.Graphics;

namespace Mobile.Extensions.Android.Extensions
{
    public static class FragmentExtensions
    {
        public static void PopulateViewProperties<T>(this T fragment, View view) where T : global::Android.App.Fragment
        {
            var props = fragment.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(m => m.PropertyType.IsSubclassOf(typeof(View))).ToList();
            // Ids are resolved in the activity's package but searched inside the given view, so
            // call this after inflation and while the fragment is attached.
            props.ForEach((obj) => obj.SetValue(fragment, view.FindViewById(fragment.Resources.GetIdentifier(obj.Name, "id", fragment.Activity.PackageName))));
            ActivityExtensions.SetViewFont(view as ViewGroup);
        }

        public static void PopulateViewProperties(this View view, global::Android.App.Fragment fragment)
        {
            // Same binding as above, with the view as receiver.
            fragment.PopulateViewProperties(view);
        }
    }
}
