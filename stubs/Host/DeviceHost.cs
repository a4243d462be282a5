// The device's part at launch (no Android counterpart): creates the app's [Application], starts the MainLauncher
// activity, runs the user's commands on the stand-in device and prints the screen as text. Tests drive it in-process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Plugin.PushNotifications;
using Plugin.PushNotifications.Abstractions;

namespace Host
{
    public class DeviceHost
    {
        readonly Assembly app;
        int toastMark, urlMark, errorMark;

        /// <summary>app: the app's assembly; null = the one (loaded or beside the host) holding an [Application] class.</summary>
        public DeviceHost(Assembly app = null) { this.app = app; }

        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>Launch: a fresh device state, the application's OnCreate, then the MainLauncher activity. Returns the screen.</summary>
        public string Start()
        {
            Device.Reset();
            ClearPushHandlers();
            // The app's files folder (Personal/MyDocuments) exists on a device; here it is ~/Documents.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify));
            toastMark = urlMark = errorMark = 0;
            var applicationType = FindApplication();
            var assembly = applicationType.Assembly;
            ClearStaticHandlers(assembly);
            var launcher = assembly.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>(false)?.MainLauncher == true);
            Device.Invoke(() =>
            {
                Device.AppAssembly = assembly;
                Device.PackageName = ManifestPackage() ?? assembly.GetName().Name.ToLowerInvariant();
                var application = (Application)Activator.CreateInstance(applicationType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
                Device.Application = application;
                application.OnCreate();
                application.StartActivity(new Intent(application, launcher).AddFlags(ActivityFlags.NewTask));
            });
            Device.WaitForIdle(Timeout);
            return Screen();
        }

        /// <summary>Runs one command line, waits until the device is idle and returns the screen (a failed command starts with "! ").</summary>
        public string Run(string command)
        {
            var (toasts, urls, errors) = Device.Invoke(() => (Device.Toasts.Count, Device.OpenedUrls.Count, Device.Errors.Count));
            (toastMark, urlMark, errorMark) = (toasts, urls, errors);
            string failure = null;
            try { Execute(command.Trim()); }
            catch (Exception e) { failure = "! " + (e is TargetInvocationException t ? t.InnerException : e).Message + "\n"; }
            Device.WaitForIdle(Timeout);
            return failure + Screen();
        }

        public string Screen() => Device.Invoke(Render);

        /// <summary>quit: the app's task ends and the device is cleared.</summary>
        public void Stop() => Device.Reset();

        void Execute(string line)
        {
            var word = line.Split(' ')[0].ToLowerInvariant();
            var rest = line.Length > word.Length ? line.Substring(word.Length + 1).Trim() : "";
            var args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (word)
            {
                case "":
                case "show":
                    return;
                case "type":
                    {
                        var text = rest.Length > args[0].Length ? rest.Substring(args[0].Length + 1) : "";
                        Device.Invoke(() =>
                        {
                            var view = Usable<TextView>(args[0]);
                            view.RequestFocus();
                            // The text arrives in one assignment, so TextChanged fires once for
                            // the whole string, where typing on an Android device fires it for
                            // each keystroke.
                            view.Text = text;
                        });
                        return;
                    }
                case "click":
                    Device.Invoke(() => ClickTarget(args[0]).PerformClick());
                    return;
                case "switch":
                    // Sets Checked directly, so CheckedChange runs but click handlers do not,
                    // unlike a tap on an Android switch, which goes through performClick.
                    Device.Invoke(() => Usable<CompoundButton>(args[0]).Checked = args[1] == "on");
                    return;
                case "pull":
                    Device.Invoke(() => Usable<Android.Support.V4.Widget.SwipeRefreshLayout>(args[0]).PerformRefresh());
                    return;
                case "row":
                    Device.Invoke(() =>
                    {
                        var list = Usable<AdapterView>(args[0]);
                        var position = int.Parse(args[1]);
                        var row = list.GetChildAt(position) ?? throw new ArgumentException("no row " + position + " in " + args[0]);
                        // Android ignores a tap on a disabled row; here the command fails instead.
                        if (!list.Adapter.IsEnabled(position)) throw new ArgumentException("row " + position + " is disabled");
                        list.PerformItemClick(row, position, list.Adapter.GetItemId(position));
                    });
                    return;
                case "back":
                    Device.Invoke(() =>
                    {
                        var dialog = Device.OpenDialog;
                        if (dialog == null) Device.CurrentActivity?.OnBackPressed();
                        else if (dialog.Cancelable) dialog.Dismiss();
                    });
                    return;
                case "dialog":
                    Device.Invoke(() =>
                    {
                        var dialog = Device.OpenDialog as AlertDialog ?? throw new ArgumentException("no dialog open");
                        dialog.Press(rest);
                    });
                    return;
                case "start":
                    Device.Invoke(() => Application.Context.StartActivity(LaunchIntent(args)));
                    return;
                case "push":
                    {
                        var parts = rest.Split('|');
                        var push = new PushNotificationEventArgs { Title = parts[0], Message = parts.Length > 1 ? parts[1] : "" };
                        foreach (var pair in parts.Skip(2).Select(p => p.Split('=', 2)))
                            push.Data[pair[0]] = pair.Length > 1 ? pair[1] : "";
                        CrossPushNotifications.Current.Deliver(push);
                        return;
                    }
                case "pushclick":
                    CrossPushNotifications.Current.Click(CrossPushNotifications.Current.Shown.LastOrDefault() ?? throw new ArgumentException("no notification shown"));
                    return;
                case "scan":
                    Device.Invoke(() => Device.ScannedCode = rest);
                    return;
                case "quit":
                    Stop();
                    return;
                default:
                    throw new ArgumentException("unknown command: " + word);
            }
        }

        static Intent LaunchIntent(string[] args)
        {
            var target = args[0];
            Intent intent;
            if (target.Contains("://")) intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(target));
            else
            {
                var type = Device.AppAssembly.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && string.Equals(t.Name, target, StringComparison.OrdinalIgnoreCase))
                    ?? throw new ArgumentException("no activity " + target);
                intent = new Intent(Application.Context, type);
            }
            intent.AddFlags(ActivityFlags.NewTask);
            foreach (var pair in args.Skip(1).Select(a => a.Split('=', 2)))
            {
                var value = pair.Length > 1 ? pair[1] : "";
                if (bool.TryParse(value, out var flag)) intent.PutExtra(pair[0], flag);
                else if (int.TryParse(value, out var number)) intent.PutExtra(pair[0], number);
                else intent.PutExtra(pair[0], value);
            }
            return intent;
        }

        // "<viewId>" or "<listViewId>:<row>:<viewId>" (a view inside a list row).
        static View ClickTarget(string target)
        {
            var parts = target.Split(':');
            if (parts.Length == 1) return Usable<View>(target);
            var list = Usable<AdapterView>(parts[0]);
            var row = list.GetChildAt(int.Parse(parts[1])) ?? throw new ArgumentException("no row " + parts[1] + " in " + parts[0]);
            var view = row.FindViewById(Id(parts[2])) ?? throw new ArgumentException("no view " + parts[2] + " in that row");
            return CheckUsable(view, target);
        }

        static int Id(string name)
        {
            var id = Application.Context.Resources.GetIdentifier(name, "id", Application.Context.PackageName);
            return id != 0 ? id : throw new ArgumentException("no id " + name);
        }

        /// <summary>The view with that id: in the open dialogs first (top down), then the current activity's open drawers,
        /// then the activity; a shown one before a hidden one. It must be shown and enabled, as a finger needs.</summary>
        static T Usable<T>(string name) where T : View
        {
            var id = Id(name);
            var decor = Device.CurrentActivity?.Window.DecorView;
            var roots = Enumerable.Reverse(Device.Dialogs).Select(DialogView).Concat(decor != null ? OpenDrawers(decor) : Enumerable.Empty<View>()).Append(decor).Where(r => r != null);
            var found = roots.SelectMany(r => Walk(r)).Where(v => v.Id == id).ToList();
            var view = found.FirstOrDefault(IsShown) ?? found.FirstOrDefault() ?? throw new ArgumentException("no view " + name + " on screen");
            if (!(view is T)) throw new ArgumentException(name + " is a " + view.GetType().Name + ", not a " + typeof(T).Name);
            return (T)CheckUsable(view, name);
        }

        static View CheckUsable(View view, string name)
        {
            // A touch on a hidden or disabled view does nothing on Android; here the command fails
            // with a message naming the view.
            if (!IsShown(view)) throw new ArgumentException(name + " is not visible");
            if (!view.Enabled) throw new ArgumentException(name + " is disabled");
            return view;
        }

        static View DialogView(Dialog dialog) => (dialog as AlertDialog)?.View;

        static bool IsShown(View view)
        {
            for (var v = view; v != null; v = v.Parent)
                if (v.Visibility != ViewStates.Visible) return false;
            return true;
        }

        /// <summary>The drawers (children of a DrawerLayout) open under root.</summary>
        static IEnumerable<View> OpenDrawers(View root) => Walk(root).OfType<Android.Support.V4.Widget.DrawerLayout>()
            .SelectMany(d => Enumerable.Range(0, d.ChildCount).Select(d.GetChildAt).Where(d.IsDrawerOpen));

        static IEnumerable<View> Walk(View view)
        {
            yield return view;
            if (view is ViewGroup group)
                for (int i = 0; i < group.ChildCount; i++)
                    foreach (var child in Walk(group.GetChildAt(i))) yield return child;
        }

        string Render()
        {
            var s = new StringBuilder();
            var activity = Device.CurrentActivity;
            s.AppendLine("activity: " + (activity?.GetType().Name ?? "(none)"));
            if (activity != null)
            {
                var fragments = activity.FragmentManager.Fragments;
                if (fragments.Count > 0) s.AppendLine("fragments: " + string.Join(" ", fragments.Select(f => f.GetType().Name)));
                RenderViews(s, activity.Window.DecorView, "  ");
            }
            foreach (var dialog in Device.Dialogs)
            {
                var alert = dialog as AlertDialog;
                s.Append("dialog: " + dialog.GetType().Name);
                if (alert?.Title != null) s.Append(" title=" + Quote(alert.Title));
                if (alert?.Message != null) s.Append(" message=" + Quote(alert.Message));
                if (alert?.Buttons.Count > 0) s.Append(" buttons=" + string.Join(",", alert.Buttons.Select(b => "[" + b.Text + "]")));
                s.AppendLine();
                if (alert?.View != null) RenderViews(s, alert.View, "  ");
            }
            foreach (var n in Plugin.PushNotifications.CrossPushNotifications.Current.Shown) s.AppendLine("notification: " + Quote(n.Title) + " " + Quote(n.Message));
            foreach (var t in Device.Toasts.Skip(toastMark)) s.AppendLine("toast: " + Quote(t));
            foreach (var u in Device.OpenedUrls.Skip(urlMark)) s.AppendLine("url: " + u);
            foreach (var e in Device.Errors.Skip(errorMark)) s.AppendLine("error: " + e.GetType().Name + ": " + e.Message);
            return s.ToString();
        }

        static void RenderViews(StringBuilder s, View root, string indent)
        {
            foreach (var view in Walk(root))
            {
                if (view.Id <= 0 || IsInRow(view)) continue;
                var name = view.Context.Resources.GetResourceEntryName(view.Id);
                if (name == null) continue;
                s.Append(indent + name + " " + view.GetType().Name);
                if (view is TextView tv) s.Append(" " + Quote(tv.Text));
                if (view is CompoundButton cb) s.Append(cb.Checked ? " checked" : " unchecked");
                if (view is Android.Support.V4.Widget.DrawerLayout) s.Append(OpenDrawers(view).Any() ? " open" : " closed");
                if (view is Android.Webkit.WebView web && web.Url != null) s.Append(" url=" + Quote(web.Url));
                if (view.Visibility != ViewStates.Visible) s.Append(" " + view.Visibility.ToString().ToLowerInvariant());
                else if (!IsShown(view)) s.Append(" hidden");
                if (!view.Enabled) s.Append(" disabled");
                if (view is AdapterView list)
                {
                    s.AppendLine(" rows=" + list.ChildCount);
                    for (int i = 0; i < list.ChildCount; i++)
                        s.AppendLine(indent + "  [" + i + "] " + string.Join(" | ", Walk(list.GetChildAt(i)).OfType<TextView>().Where(t => IsShown(t) && t.Text.Length > 0).Select(RowText)));
                }
                else s.AppendLine();
            }
        }

        static string RowText(TextView view)
        {
            var name = view.Id > 0 ? view.Context.Resources.GetResourceEntryName(view.Id) : null;
            return (name != null ? name + "=" : "") + Quote(view.Text);
        }

        static bool IsInRow(View view)
        {
            for (var v = view.Parent; v != null; v = v.Parent)
                if (v is AdapterView) return true;
            return false;
        }

        static string Quote(string text) => "\"" + (text ?? "").Replace("\n", "\\n") + "\"";

        Type FindApplication()
        {
            IEnumerable<Assembly> candidates = app != null ? new[] { app } : AppDomain.CurrentDomain.GetAssemblies()
                .Concat(Directory.GetFiles(AppContext.BaseDirectory, "*.dll").Select(TryLoad).Where(a => a != null));
            foreach (var assembly in candidates.Distinct())
            {
                Type[] types;
                try { types = assembly.GetTypes(); } catch (Exception) { continue; }
                var found = types.FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>(false) != null);
                if (found != null) return found;
            }
            throw new InvalidOperationException("No [Application] class found");
        }

        static Assembly TryLoad(string path)
        {
            try { return Assembly.Load(AssemblyName.GetAssemblyName(path)); } catch { return null; }
        }

        static string ManifestPackage()
        {
            var path = Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
            return File.Exists(path) ? XDocument.Load(path).Root?.Attribute("package")?.Value : null;
        }

        /// <summary>A new app process starts with no push handlers: drop those an earlier start in this process attached.</summary>
        static void ClearPushHandlers()
        {
            foreach (var field in typeof(PushNotificationService).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
                field.SetValue(CrossPushNotifications.Current, null);
        }

        /// <summary>Nor with the static event handlers of the app and its libraries (the stand-ins' state is Device's).</summary>
        static void ClearStaticHandlers(Assembly app)
        {
            var standIns = new[] { typeof(Device).Assembly, typeof(PushNotificationService).Assembly };
            var assemblies = app.GetReferencedAssemblies().Select(name => { try { return Assembly.Load(name); } catch { return null; } })
                .Where(a => a != null && !standIns.Contains(a) && a.Location.StartsWith(AppContext.BaseDirectory)).Append(app);
            // Only static event handler fields are reset; other static fields keep values from an
            // earlier start, whereas a new Android process begins with every static freshly
            // initialised.
            foreach (var type in assemblies.SelectMany(a => a.GetTypes()).Where(t => !t.ContainsGenericParameters && !t.IsDefined(typeof(CompilerGeneratedAttribute))))
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => !f.IsLiteral && !f.IsInitOnly && (f.FieldType == typeof(EventHandler) || f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(EventHandler<>))))
                    field.SetValue(null, null);
        }
    }
}
