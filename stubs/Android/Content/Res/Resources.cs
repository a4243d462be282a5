// Stand-in for Android.Content.Res.Resources and AssetManager: ids come from the app's generated Resource class
// (found by reflection in Device.AppAssembly), assets from the Assets folder beside the build.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;

namespace Android.Content.Res
{
    public class Resources
    {
        static readonly string[] kinds = { "Id", "Layout", "Drawable" };

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        static (Assembly Assembly, Type Type) cache;

        static Type ResourceClass()
        {
            var assembly = Device.AppAssembly;
            var known = cache;
            if (known.Assembly != assembly)
                cache = known = (assembly, assembly?.GetTypes().FirstOrDefault(t => t.Name == "Resource" && !t.IsNested));
            return known.Type;
        }

        static Type Kind(string defType)
        {
            if (string.IsNullOrEmpty(defType)) return null;
            var name = char.ToUpperInvariant(defType[0]) + defType.Substring(1);
            return ResourceClass()?.GetNestedType(name);
        }

        /// <summary>The value of Resource.{defType}.{name}, or 0 when there is none (defPackage is not used).</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            var field = Kind(defType)?.GetField(name ?? "", BindingFlags.Public | BindingFlags.Static);
            return field == null ? 0 : (int)field.GetValue(null);
        }

        /// <summary>The name of the Resource field holding this id (Id first, then Layout, Drawable, the rest); null if none.</summary>
        public string GetResourceEntryName(int resid)
        {
            var root = ResourceClass();
            if (root == null) return null;
            var types = kinds.Select(k => root.GetNestedType(k)).Where(t => t != null).Concat(root.GetNestedTypes().Where(t => !kinds.Contains(t.Name)));
            foreach (var type in types)
                foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
                    if (field.FieldType == typeof(int) && (int)field.GetValue(null) == resid)
                        return field.Name;
            return null;
        }
    }

    public class AssetManager
    {
        public Stream Open(string fileName) => File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
    }
}
