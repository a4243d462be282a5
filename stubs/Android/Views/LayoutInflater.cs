// Stand-in for Android.Views.LayoutInflater (Mono.Android): builds views from the app's layout XML, read at run time
// from <app dir>/Resources/layout/<entry name>.xml. Plain element names are Android.Widget/Views/Webkit types;
// dotted names are the type whose [Register] name matches, else the type with that full name (ignoring case).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
	public class LayoutInflater : Java.Lang.Object
	{
		static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>();

		LayoutInflater(Context context) { Context = context; }

		public Context Context { get; }

		public static LayoutInflater From(Context context) => new LayoutInflater(context);

		public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var name = Context.Resources.GetResourceEntryName(resource);
			var view = CreateView(XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "layout", name + ".xml")).Root);
			if (root == null || !attachToRoot) return view;
			root.AddView(view);
			return root;
		}

		View CreateView(XElement element)
		{
			var attrs = new LayoutAttributes(element);
			var view = (View)Activator.CreateInstance(ResolveType(element.Name.LocalName), Context, (IAttributeSet)attrs);
			view.LayoutParameters = new ViewGroup.LayoutParams(ParseSize(attrs["layout_width"]), ParseSize(attrs["layout_height"]));
			var id = attrs["id"];
			if (id != null)
			{
				var value = Context.Resources.GetIdentifier(id.Substring(id.IndexOf('/') + 1), "id", Context.PackageName);
				if (value != 0) view.Id = value;
			}
			view.ApplyAttributes(attrs);
			// A <requestFocus> child is dropped without focusing its parent, as Android would do,
			// and elements Android handles such as <include> or <merge> fail here as unknown
			// classes.
			foreach (var child in element.Elements().Where(c => c.Name.LocalName != "requestFocus"))
				((ViewGroup)view).AddView(CreateView(child));
			return view;
		}

		static int ParseSize(string value)
		{
			if (value == null || value == "wrap_content") return ViewGroup.LayoutParams.WrapContent;
			if (value == "match_parent" || value == "fill_parent") return ViewGroup.LayoutParams.MatchParent;
			// Keeps the leading digits only, so "48dp" gives 48 without unit or density
			// conversion; Android converts dimensions to pixels.
			var digits = new string(value.TakeWhile(char.IsDigit).ToArray());
			return digits.Length > 0 ? int.Parse(digits) : ViewGroup.LayoutParams.WrapContent;
		}

		static Type ResolveType(string name)
		{
			lock (Types)
			{
				if (Types.TryGetValue(name, out var known)) return known;
				var own = typeof(View).Assembly;
				var type = name.Contains('.')
					? FindByName(name)
					: own.GetType("Android.Widget." + name) ?? own.GetType("Android.Views." + name) ?? own.GetType("Android.Webkit." + name);
				if (type == null || !typeof(View).IsAssignableFrom(type))
					throw new InvalidOperationException("Error inflating class " + name);
				return Types[name] = type;
			}
		}

		static Type FindByName(string name)
		{
			var assemblies = new[] { Device.AppAssembly, typeof(View).Assembly }.Concat(AppDomain.CurrentDomain.GetAssemblies());
			foreach (var assembly in assemblies.Where(a => a != null && !a.IsDynamic).Distinct())
			{
				var views = LoadableTypes(assembly).Where(t => typeof(View).IsAssignableFrom(t)).ToList();
				var type = views.FirstOrDefault(t => t.GetCustomAttribute<RegisterAttribute>(false)?.Name.Replace('/', '.') == name)
					?? views.FirstOrDefault(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase));
				if (type != null) return type;
			}
			return null;
		}

		static IEnumerable<Type> LoadableTypes(Assembly assembly)
		{
			try { return assembly.GetTypes(); }
			catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
		}
	}

	// The attributes of one layout element, by their android: name.
	internal class LayoutAttributes : IAttributeSet
	{
		const string AndroidNs = "http://schemas.android.com/apk/res/android";
		readonly XElement _element;

		public LayoutAttributes(XElement element) { _element = element; }

		public string this[string name] => _element.Attribute(XName.Get(name, AndroidNs))?.Value;

		public string GetAttributeValue(string namespaceUri, string name) => _element.Attribute(XName.Get(name, namespaceUri ?? ""))?.Value;
	}
}
