/*
 * Drives the Android extension library on a simulated device. Each test builds adapters, workers
 * and pickers on the UI thread with Device.Invoke, waits for the queue with Device.WaitForIdle,
 * then reads what was drawn or which activity is current. The constructor and Dispose reset the
 * device, so every test starts with the test assembly as the app. The worker tests share one path:
 * build a worker with a selected value, complete its data task, click its area, and see the picker
 * open with the items and selection as extras. In the pick tests the picker's Ok result comes back
 * through PickActivity.Picked into the same worker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Mobile.Extensions.Android.Activities;
using Mobile.Extensions.Android.Adapters;
using Mobile.Extensions.Android.Dropdown;
using Mobile.Extensions.Android.Extensions;
using Mobile.Extensions.Android.Models;
using Newtonsoft.Json;
using Xunit;

namespace Tests.AndroidExtensions
{
    // The app resource class the stand-in reads ids and layout names from (the test assembly is the app here).
    public static class Resource
    {
        /// <summary>
        /// The constants share their names with BindActivity's view properties; the binding test
        /// expects each property to be filled from the view whose id has the same name.
        /// </summary>
        public static class Id { public const int txtName = 0x7f0a0001; public const int swOn = 0x7f0a0002; public const int btnGo = 0x7f0a0003; }
        /// <summary>
        /// Layout that BindActivity inflates before binding.
        /// </summary>
        public static class Layout { public const int bind_test = 0x7f030001; }
    }

    /// <summary>
    /// Has no members of its own; tests launch it when they only need a live ExtensionsBaseActivity
    /// to host views and workers.
    /// </summary>
    public class PlainActivity : ExtensionsBaseActivity { }

    /// <summary>
    /// Its view properties are filled from the inflated layout. txtMissing has no matching id, so
    /// the test expects it to stay null. swOn is private and is read back through SwitchOn, so the
    /// test shows that non-public properties are bound too.
    /// </summary>
    public class BindActivity : ExtensionsBaseActivity
    {
        public TextView txtName { get; set; }
        Switch swOn { get; set; }
        public Button btnGo { get; set; }
        public EditText txtMissing { get; set; }
        public bool SwitchOn => swOn.Checked;

        /// <summary>
        /// PopulateViewProperties has to come after SetContentView, because the views it looks up
        /// exist only once the layout has been inflated.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.bind_test);
            PopulateViewProperties();
        }
    }

    /// <summary>
    /// A single-choice picker specialised to DropDownItem; DropDownListWorker starts it when its
    /// area is clicked.
    /// </summary>
    public class StatePicker : BaseListSelectionActivity<DropDownItem> { }

    /// <summary>
    /// The multi-select counterpart, started by MultiSelectListWorker.
    /// </summary>
    public class StatesPicker : BaseMultiSelectActivity<DropDownItem> { }

    // A caller as in the README: it hands an Ok result to its worker.
    public class PickActivity : ExtensionsBaseActivity
    {
        /// <summary>
        /// Set by a test after the worker exists, so the intent a picker returns can be passed back
        /// into that worker.
        /// </summary>
        public Action<Intent> Picked;

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Results other than Ok are dropped, so the worker's selection changes only when the
            // picker finished with Ok.
            if (resultCode == Result.Ok) Picked(data);
        }
    }

    public class ExtensionsTests : IDisposable
    {
        /// <summary>
        /// Limit passed to every WaitForIdle call in this class.
        /// </summary>
        static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);
        /// <summary>
        /// Shared items whose ids "1" and "2" are what the selected-value calls and the label
        /// checks refer to; Open expects the Items extra to hold exactly these names in this order.
        /// </summary>
        static readonly List<DropDownItem> States = new List<DropDownItem> { new DropDownItem { Id = "1", DisplayName = "Ohio" }, new DropDownItem { Id = "2", DisplayName = "Utah" } };

        public ExtensionsTests()
        {
            // Resetting first clears activities and dialogs left by another test. The app assembly
            // and package are then set on the UI thread, so the activities under test read their
            // ids from the Resource class above.
            Device.Reset();
            Device.Invoke(() => { Device.AppAssembly = typeof(Resource).Assembly; Device.PackageName = "tests"; });
        }

        /// <summary>
        /// Resets again so the next test starts from a clean device.
        /// </summary>
        public void Dispose() => Device.Reset();

        /// <summary>
        /// Starts T through the application context, waits until the start has been handled, and
        /// fails unless T is then the current activity.
        /// </summary>
        static T Launch<T>() where T : Activity
        {
            Device.Invoke(() => Application.Context.StartActivity(new Intent(Application.Context, typeof(T))));
            Device.WaitForIdle(Timeout);
            return Assert.IsType<T>(Device.CurrentActivity);
        }

        // Shows the adapter in a list; Rows returns what the list drew.
        static ListView Show(IListAdapter adapter)
        {
            // The list is created on the UI thread, and the wait lets it lay out rows; the
            // adapter's load callbacks are checked only after that.
            var list = Device.Invoke(() => new ListView(Application.Context) { Adapter = adapter });
            Device.WaitForIdle(Timeout);
            return list;
        }

        /// <summary>
        /// Reads the shown children on the UI thread in position order, so index i is the i-th
        /// drawn row.
        /// </summary>
        static List<View> Rows(ListView list) => Device.Invoke(() => Enumerable.Range(0, list.ChildCount).Select(list.GetChildAt).ToList());

        /// <summary>
        /// Each item becomes a plain TextView, which lets tests tell item rows apart from the
        /// ProgressBar rows the adapter adds itself.
        /// </summary>
        static View Row(string item, int position, View convertView, ViewGroup parent) => new TextView(parent.Context) { Text = item };

        [Fact]
        public void EmptyAdapterDrawsOneDisabledPlaceholderRow()
        {
            // With no items the adapter still reports one row: a placeholder that cannot be
            // selected.
            var adapter = new CustomListAdapter<string>(new List<string>(), Row);

            var rows = Rows(Show(adapter));

            Assert.Equal("No content yet", Assert.IsType<TextView>(Assert.Single(rows)).Text);
            Assert.False(adapter.IsEnabled(0));
        }

        [Fact]
        public void LazyLoadingAsksForTheNextPageAtTheLastRowOfEachPage()
        {
            // 25 items with a page size of 20: drawing index 19, the last row of the first page,
            // asks for page 2 of size 20, and that row shows a ProgressBar instead of its item.
            var items = Enumerable.Range(0, 25).Select(i => "item " + i).ToList();
            var pages = new List<(int, int)>();
            var adapter = new CustomListAdapter<string>(items, Row, true, 20, (page, size) => pages.Add((page, size)));

            var list = Show(adapter);
            Assert.Equal(new[] { (2, 20) }, pages);
            Assert.IsType<ProgressBar>(Rows(list)[19]);

            // Adding 20 items makes 45 in all. Index 39 now ends the second page and asks for page
            // 3. Index 19 shows "item 19" again and does not ask for page 2 a second time.
            Device.Invoke(() => { items.AddRange(Enumerable.Range(25, 20).Select(i => "item " + i)); adapter.NotifyDataSetChanged(); });
            Device.WaitForIdle(Timeout);
            var second = Rows(list);
            Assert.Equal(new[] { (2, 20), (3, 20) }, pages);
            Assert.Equal("item 19", Assert.IsType<TextView>(second[19]).Text);
            Assert.IsType<ProgressBar>(second[39]);
        }

        [Fact]
        public void InfiniteScrollLoadsMoreAndShowsASpinnerAtTheLastRow()
        {
            int loads = 0;
            // The two true flags turn on infinite scrolling. With three items, the last row (index
            // 2) is drawn as a ProgressBar instead of "c" and calls the load action once.
            var adapter = new CustomListAdapter<string>(new List<string> { "a", "b", "c" }, Row, true, true, () => loads++);

            var rows = Rows(Show(adapter));

            Assert.Equal(1, loads);
            Assert.Equal("b", Assert.IsType<TextView>(rows[1]).Text);
            Assert.IsType<ProgressBar>(rows[2]);

            // Drawn again before more items arrive, the last row does not ask again; a longer list does.
            Device.Invoke(adapter.NotifyDataSetChanged);
            Device.WaitForIdle(Timeout);
            Assert.Equal(1, loads);
            // Adding "d" makes four rows, so the new last row calls the load action a second time.
            Device.Invoke(() => { adapter.Items.Add("d"); adapter.NotifyDataSetChanged(); });
            Device.WaitForIdle(Timeout);
            Assert.Equal(2, loads);
        }

        [Fact]
        public void PopulateViewPropertiesBindsViewsByPropertyNameAndSetsTheFont()
        {
            // The typeface is static and reaches every activity, so finally clears it to keep
            // other tests from picking it up.
            ActivityExtensions.CustomTypeface = Typeface.CreateFromAsset(null, "Avenir-Book.ttf");
            try
            {
                var activity = Launch<BindActivity>();

                // Text, checked state and visibility come from the bind_test layout; the
                // typeface's asset path shows the custom font was applied to the bound TextView.
                Assert.Equal("Hello", activity.txtName.Text);
                Assert.Equal("Avenir-Book.ttf", activity.txtName.Typeface.AssetPath);
                Assert.True(activity.SwitchOn);
                Assert.Equal(ViewStates.Gone, activity.btnGo.Visibility);
                Assert.Null(activity.txtMissing);
            }
            finally { ActivityExtensions.CustomTypeface = null; }
        }

        [Fact]
        public void DropDownListWorkerShowsTheChosenNameOnceDataArrivesAndOpensThePickerWithIt()
        {
            var activity = Launch<PlainActivity>();
            // The data task is left pending, so the test can look at the worker both before and
            // after the items arrive.
            var loading = new TaskCompletionSource<List<DropDownItem>>();
            DropDownListWorker<StatePicker, DropDownItem> worker = null;
            var (label, progress, area) = Device.Invoke(() => (new TextView(activity), new ProgressBar(activity), new LinearLayout(activity)));
            // The lambda captures worker while it is still null and reads Data before any data
            // exists. The null-conditional chain falls back to "Select" in both cases.
            Device.Invoke(() => worker = new DropDownListWorker<StatePicker, DropDownItem>(activity, label, progress,
                id => worker?.Data?.FirstOrDefault(d => d.Id == id)?.DisplayName ?? "Select").SetSelectedValue("2").HasData(loading.Task).AddClickableArea(area, true, 7));
            // A click before the data arrives does not open the picker: PlainActivity stays
            // current and the label keeps its fallback.
            Device.Invoke(() => area.PerformClick());
            Device.WaitForIdle(Timeout);
            Assert.IsType<PlainActivity>(Device.CurrentActivity);
            Assert.Equal("Select", label.Text);

            // Completing the task fills Data. The label is redrawn for the selected id "2" as
            // "Utah", and the progress bar is hidden.
            loading.SetResult(States);
            Device.WaitForIdle(Timeout);
            Assert.Equal("Utah", label.Text);
            Assert.Equal(ViewStates.Gone, progress.Visibility);

            var picker = Open<StatePicker>(area);
            // The picker receives the worker's current selection as InitialSelection.
            Assert.Equal("2", picker.Intent.GetStringExtra("InitialSelection"));
            Assert.True(picker.Intent.GetBooleanExtra("SearchEnabled", false));
        }

        [Fact]
        public void MultiSelectListWorkerShowsTheChosenNamesOnceDataArrivesAndOpensThePickerWithThem()
        {
            var activity = Launch<PlainActivity>();
            var loading = new TaskCompletionSource<List<DropDownItem>>();
            MultiSelectListWorker<StatesPicker, DropDownItem> worker = null;
            var (label, area) = Device.Invoke(() => (new TextView(activity) { Text = "None" }, new LinearLayout(activity)));
            // This display function has no null guard. The label still reads "None" right after
            // construction, which shows that no display text was applied before the data arrived.
            // The progress view is null here.
            Device.Invoke(() => worker = new MultiSelectListWorker<StatesPicker, DropDownItem>(activity, label, null,
                ids => string.Join(", ", worker.Data.Where(d => ids.Contains(d.Id)).Select(d => d.DisplayName))).SetSelectedValues(new List<string> { "1", "2" }).HasData(loading.Task).AddClickableArea(area, false, 8));
            Assert.Equal("None", label.Text);

            loading.SetResult(States);
            Device.WaitForIdle(Timeout);
            Assert.Equal("Ohio, Utah", label.Text);

            var picker = Open<StatesPicker>(area);
            // For multi-select, InitialSelection holds the ids as a JSON array string.
            Assert.Equal(new[] { "1", "2" }, JsonConvert.DeserializeObject<List<string>>(picker.Intent.GetStringExtra("InitialSelection")));
        }

        [Fact]
        public void StatePickerSearchesAndReturnsTheTappedStateToTheWorker()
        {
            // PickActivity hosts the worker, so the picker's Ok result comes back through Picked.
            var activity = Launch<PickActivity>();
            DropDownListWorker<StatePicker, DropDownItem> worker = null;
            var (label, area) = Device.Invoke(() => (new TextView(activity), new LinearLayout(activity)));
            Device.Invoke(() => worker = new DropDownListWorker<StatePicker, DropDownItem>(activity, label, null,
                id => worker?.Data?.FirstOrDefault(d => d.Id == id)?.DisplayName ?? "Select").SetSelectedValue("1").HasData(Task.FromResult(States)).AddClickableArea(area, true, 7));
            // The single-choice picker returns one id under SelectedValue, and setting it on the
            // worker redraws the label.
            activity.Picked = data => worker.SetSelectedValue(data.GetStringExtra("SelectedValue"));
            Device.WaitForIdle(Timeout);

            var screen = (ViewGroup)Open<StatePicker>(area).Window.ContentView;
            // Typing "UT" filters the list down so Utah sits at position 0. Tap then checks that
            // Utah is unmarked, since "1" (Ohio) was the selection.
            Device.Invoke(() => Child<EditText>(screen).Text = "UT");
            Tap(Child<ListView>(screen), 0, "Utah", false);

            // Tapping a single-choice row finishes the picker at once and returns to the caller.
            Assert.IsType<PickActivity>(Device.CurrentActivity);
            Assert.Equal("Utah", label.Text);
        }

        [Fact]
        public void StatesPickerTogglesItemsAndReturnsTheChosenOnesOnDone()
        {
            var activity = Launch<PickActivity>();
            MultiSelectListWorker<StatesPicker, DropDownItem> worker = null;
            var (label, area) = Device.Invoke(() => (new TextView(activity), new LinearLayout(activity)));
            Device.Invoke(() => worker = new MultiSelectListWorker<StatesPicker, DropDownItem>(activity, label, null,
                ids => string.Join(", ", worker.Data.Where(d => ids.Contains(d.Id)).Select(d => d.DisplayName))).SetSelectedValues(new List<string> { "2" }).HasData(Task.FromResult(States)).AddClickableArea(area, false, 8));
            // The multi-select picker returns a list of ids under SelectedValues.
            activity.Picked = data => worker.SetSelectedValues(data.GetObject<List<string>>("SelectedValues"));
            Device.WaitForIdle(Timeout);

            var screen = (ViewGroup)Open<StatesPicker>(area).Window.ContentView;
            // With "2" preselected, Utah at position 1 starts marked and the tap clears it; Ohio
            // at position 0 starts unmarked and the tap marks it.
            Tap(Child<ListView>(screen), 1, "Utah", true);
            Tap(Child<ListView>(screen), 0, "Ohio", false);
            // The toggles stay inside the picker until Done, so the caller's label still shows
            // Utah.
            Assert.Equal("Utah", label.Text);
            // The picker's Button finishes it and returns only Ohio, the one item now marked.
            Device.Invoke(() => Child<Button>(screen).PerformClick());
            Device.WaitForIdle(Timeout);

            Assert.IsType<PickActivity>(Device.CurrentActivity);
            Assert.Equal("Ohio", label.Text);
        }

        /// <summary>
        /// Returns the first direct child of type T; First throws when there is none, so a missing
        /// control fails the test.
        /// </summary>
        static T Child<T>(ViewGroup group) => Device.Invoke(() => Enumerable.Range(0, group.ChildCount).Select(group.GetChildAt).OfType<T>().First());

        // Checks the row's name and mark, then taps it.
        static void Tap(ListView list, int position, string name, bool marked)
        {
            // Each row is a ViewGroup whose first child is the CheckBox holding the item's name
            // and mark.
            var box = Device.Invoke(() => (CheckBox)((ViewGroup)list.GetChildAt(position)).GetChildAt(0));
            Assert.Equal((name, marked), (box.Text, box.Checked));
            // The position is passed both as the position and as the row id.
            Device.Invoke(() => list.PerformItemClick(list.GetChildAt(position), position, position));
            Device.WaitForIdle(Timeout);
        }

        // Taps the worker's area and returns the picker it opened, checking that the picker got the data.
        static T Open<T>(View area) where T : Activity
        {
            Device.Invoke(() => area.PerformClick());
            Device.WaitForIdle(Timeout);
            var picker = Assert.IsType<T>(Device.CurrentActivity);
            // The picker must receive both items as JSON in list order; the names are compared
            // after deserializing.
            Assert.Equal(new[] { "Ohio", "Utah" }, JsonConvert.DeserializeObject<List<DropDownItem>>(picker.Intent.GetStringExtra("Items")).Select(d => d.DisplayName));
            return picker;
        }
    }
}
