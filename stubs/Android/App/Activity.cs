// Stand-in for Android.App.Activity: one screen; Device runs its lifecycle on the UI thread, keeps the back stack and
// delivers results to the caller when it finishes.
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public class Activity : Context
    {
        enum State { New, Created, Started, Resumed, Paused, Stopped, Destroyed }

        State state;
        Window window;
        FragmentManager fragmentManager;

        public Intent Intent { get; set; }
        public bool IsFinishing { get; private set; }
        public bool IsDestroyed => state == State.Destroyed;
        public Window Window => window ?? (window = new Window(this));
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public FragmentManager FragmentManager => fragmentManager ?? (fragmentManager = new FragmentManager(this));

        internal Activity ResultTo;
        internal Fragment ResultFragment;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;

        static void Dispatch(Action<Application.IActivityLifecycleCallbacks> call) => Device.Application?.Dispatch(call);

        protected virtual void OnCreate(Bundle savedInstanceState) => Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
        protected virtual void OnStart() => Dispatch(c => c.OnActivityStarted(this));
        protected virtual void OnResume() => Dispatch(c => c.OnActivityResumed(this));
        protected virtual void OnPause() => Dispatch(c => c.OnActivityPaused(this));
        protected virtual void OnStop() => Dispatch(c => c.OnActivityStopped(this));
        protected virtual void OnDestroy() => Dispatch(c => c.OnActivityDestroyed(this));
        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }

        /// <summary>
        /// Always passes a null Bundle, as on a first launch; this stub never restores saved state.
        /// </summary>
        internal void PerformCreate() { state = State.Created; OnCreate(null); }
        internal void PerformStart() { if (state == State.Created || state == State.Stopped) { state = State.Started; OnStart(); } }
        internal void PerformResume() { if (state == State.Started || state == State.Paused) { state = State.Resumed; OnResume(); } }
        internal void PerformPause() { if (state == State.Resumed) { state = State.Paused; OnPause(); } }
        internal void PerformStop() { PerformPause(); if (state == State.Started || state == State.Paused) { state = State.Stopped; OnStop(); } }

        internal void PerformDestroy()
        {
            if (state == State.Destroyed) return;
            PerformStop();
            IsFinishing = true;
            state = State.Destroyed;
            Device.Dialogs.RemoveAll(d => d.Context == this);
            OnDestroy();
        }

        internal void DeliverResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        /// <summary>
        /// Android pops the fragment back stack at once here, but this stub posts the pop, so
        /// BackStackEntryCount is still unchanged when this returns.
        /// </summary>
        public virtual void OnBackPressed()
        {
            if (FragmentManager.BackStackEntryCount > 0) FragmentManager.PopBackStack();
            else Finish();
        }

        public void RunOnUiThread(Action action)
        {
            if (Device.IsUiThread) action();
            else Device.Post(action);
        }

        public void SetContentView(int layoutResID) => SetContentView(LayoutInflater.From(this).Inflate(layoutResID, null));

        public void SetContentView(View view) => Window.SetContentView(view);

        public View FindViewById(int id) => Window.ContentView?.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public bool RequestWindowFeature(WindowFeatures featureId) => Window.RequestFeature(featureId);

        public void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            Device.Post(() => Device.Remove(this));
        }

        public void SetResult(Result resultCode) => SetResult(resultCode, null);

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        public void StartActivityForResult(Intent intent, int requestCode) => Device.Launch(this, intent, requestCode, null);
    }
}
