// Stand-in for Android.App.Fragment, FragmentManager and FragmentTransaction: a committed transaction runs on the UI
// thread, putting each fragment's view into the activity's container view with that id; back-stack entries can be popped.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public class Fragment : Java.Lang.Object
    {
        internal bool Created;

        public Activity Activity { get; internal set; }
        public View View { get; internal set; }
        public Bundle Arguments { get; set; }
        /// <summary>
        /// An unattached fragment fails here with a NullReferenceException, where Android throws an
        /// IllegalStateException.
        /// </summary>
        public Resources Resources => Activity.Resources;
        public FragmentManager FragmentManager => Activity?.FragmentManager;

        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }

        public void StartActivity(Intent intent) => Activity.StartActivity(intent);

        /// <summary>The result comes back to this fragment's OnActivityResult.</summary>
        public void StartActivityForResult(Intent intent, int requestCode) => Device.Launch(Activity, intent, requestCode, this);
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly Activity activity;
        readonly List<(int Container, Fragment Fragment)> added = new List<(int, Fragment)>();
        readonly Stack<FragmentTransaction> backStack = new Stack<FragmentTransaction>();

        internal FragmentManager(Activity activity) { this.activity = activity; }

        /// <summary>The fragments in the activity now, in the order they were added.</summary>
        public IList<Fragment> Fragments => added.Select(a => a.Fragment).ToList();
        public int BackStackEntryCount => backStack.Count;

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        public void PopBackStack() => Device.Post(() =>
        {
            if (backStack.Count == 0 || activity.IsDestroyed) return;
            var transaction = backStack.Pop();
            foreach (var op in Enumerable.Reverse(transaction.Ops))
            {
                Detach(op.Fragment, false);
                foreach (var removed in op.Removed) Attach(op.Container, removed);
            }
        });

        internal void Run(FragmentTransaction transaction)
        {
            if (activity.IsDestroyed) return;
            foreach (var op in transaction.Ops)
            {
                if (op.Replace)
                {
                    foreach (var old in added.Where(a => a.Container == op.Container).Select(a => a.Fragment).ToList())
                    {
                        Detach(old, transaction.OnBackStack);
                        op.Removed.Add(old);
                    }
                }
                Attach(op.Container, op.Fragment);
            }
            if (transaction.OnBackStack) backStack.Push(transaction);
        }

        void Attach(int containerId, Fragment fragment)
        {
            var container = activity.FindViewById(containerId) as ViewGroup
                ?? throw new InvalidOperationException("No view found for id " + activity.Resources.GetResourceEntryName(containerId) + " for fragment " + fragment.GetType().Name);
            fragment.Activity = activity;
            added.Add((containerId, fragment));
            // OnCreate runs only on a fragment's first attach; on Android, a fragment removed
            // without the back stack is destroyed and gets OnCreate again if it is added anew.
            if (!fragment.Created)
            {
                fragment.Created = true;
                fragment.OnCreate(null);
            }
            var view = fragment.OnCreateView(LayoutInflater.From(activity), container, null);
            fragment.View = view;
            if (view == null) return;
            container.AddView(view);
            fragment.OnViewCreated(view, null);
        }

        void Detach(Fragment fragment, bool kept)
        {
            added.RemoveAll(a => a.Fragment == fragment);
            fragment.View?.Parent?.RemoveView(fragment.View);
            fragment.View = null;
            if (!kept) fragment.Activity = null;
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        internal class Op
        {
            public int Container;
            public Fragment Fragment;
            public bool Replace;
            public List<Fragment> Removed = new List<Fragment>();
        }

        static int commits;
        readonly FragmentManager manager;
        internal readonly List<Op> Ops = new List<Op>();
        internal bool OnBackStack;

        internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

        public FragmentTransaction Add(int containerViewId, Fragment fragment)
        {
            Ops.Add(new Op { Container = containerViewId, Fragment = fragment });
            return this;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            Ops.Add(new Op { Container = containerViewId, Fragment = fragment, Replace = true });
            return this;
        }

        /// <summary>
        /// This stub ignores the name; Android keeps it so that a pop can target that entry.
        /// </summary>
        public FragmentTransaction AddToBackStack(string name)
        {
            OnBackStack = true;
            return this;
        }

        public int Commit()
        {
            Device.Post(() => manager.Run(this));
            // Android returns the back-stack entry id, or a negative number when AddToBackStack
            // was not called; this stub always returns a positive running count.
            return ++commits;
        }
    }
}
