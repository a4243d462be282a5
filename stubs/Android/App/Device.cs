// Stand-in runtime of the device (no Android type): the one UI thread and its queue, the application, the activity
// back stack, open dialogs, toasts, URLs opened in the browser and the camera's scanned code. Host and tests drive it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Android.Content;
using Plugin.CurrentActivity;

namespace Android.App
{
    public static class Device
    {
        static readonly object gate = new object();
        static readonly Queue<Action> queue = new Queue<Action>();
        static readonly TimeSpan settle = TimeSpan.FromMilliseconds(150);
        static Thread uiThread;
        static bool running;
        static int operations, requests;
        static long activity;

        static Device()
        {
            DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
            // Waiting callers (host, tests, blocking app code) must not starve the pool that runs the app's continuations.
            ThreadPool.GetMinThreads(out var workers, out var ports);
            ThreadPool.SetMinThreads(Math.Max(workers, 16), ports);
        }

        public static Application Application { get; set; }
        /// <summary>The app's assembly: its Resource class gives ids and layout names, its activities are started by intents.</summary>
        public static Assembly AppAssembly { get; set; }
        public static string PackageName { get; set; }
        /// <summary>The activity back stack, bottom first; the last one is in front.</summary>
        public static List<Activity> Activities { get; } = new List<Activity>();
        public static Activity CurrentActivity => Activities.LastOrDefault();
        /// <summary>Dialogs showing, bottom first; the last one is the open dialog.</summary>
        public static List<Dialog> Dialogs { get; } = new List<Dialog>();
        public static Dialog OpenDialog => Dialogs.LastOrDefault();
        public static List<string> Toasts { get; } = new List<string>();
        /// <summary>URLs handed to the browser (ActionView intents no app activity takes).</summary>
        public static List<string> OpenedUrls { get; } = new List<string>();
        /// <summary>What the camera sees: the code the QR scanner returns (null = the user backs out).</summary>
        public static string ScannedCode { get; set; }
        /// <summary>Exceptions that escaped work on the UI thread (a crash on a device).</summary>
        public static List<Exception> Errors { get; } = new List<Exception>();

        public static bool IsUiThread => Thread.CurrentThread == uiThread;

        public static void Post(Action action)
        {
            lock (gate)
            {
                if (uiThread == null)
                {
                    uiThread = new Thread(Loop) { IsBackground = true, Name = "UI" };
                    uiThread.Start();
                }
                queue.Enqueue(action);
                activity++;
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>Runs the action on the UI thread and waits for it; its exception is rethrown here.</summary>
        public static void Invoke(Action action)
        {
            if (IsUiThread) { action(); return; }
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() => { try { action(); } catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); } finally { done.Set(); } });
                done.Wait();
            }
            error?.Throw();
        }

        public static T Invoke<T>(Func<T> func)
        {
            T result = default(T);
            Invoke(() => { result = func(); });
            return result;
        }

        /// <summary>Waits until the UI queue is empty, no async void method on it and no HTTP request is pending, and that
        /// has held for a short settle time with no thread-pool work queued at its end. False on timeout.</summary>
        public static bool WaitForIdle(TimeSpan timeout)
        {
            if (IsUiThread) throw new InvalidOperationException("WaitForIdle on the UI thread");
            var end = DateTime.UtcNow + timeout;
            DateTime? since = null;
            long seen = -1;
            while (DateTime.UtcNow < end)
            {
                bool idle;
                long now;
                lock (gate)
                {
                    idle = queue.Count == 0 && !running && operations == 0 && requests == 0;
                    now = activity;
                }
                if (!idle || now != seen) { since = idle ? DateTime.UtcNow : (DateTime?)null; seen = now; }
                else if (DateTime.UtcNow - since >= settle && ThreadPool.PendingWorkItemCount == 0) return true;
                Thread.Sleep(10);
            }
            return false;
        }

        /// <summary>Back to a switched-off device: activities are destroyed and every list is emptied.</summary>
        public static void Reset()
        {
            Invoke(() =>
            {
                lock (gate) queue.Clear();
                foreach (var a in Activities.ToList()) a.PerformDestroy();
                Activities.Clear();
                Dialogs.Clear();
                Toasts.Clear();
                OpenedUrls.Clear();
                Errors.Clear();
                ScannedCode = null;
                Application = null;
                AppAssembly = null;
                PackageName = null;
                CrossCurrentActivity.Current.Activity = null;
                Plugin.PushNotifications.CrossPushNotifications.Current.Shown.Clear();
            });
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext());
            while (true)
            {
                Action action;
                lock (gate)
                {
                    while (queue.Count == 0) Monitor.Wait(gate);
                    action = queue.Dequeue();
                    running = true;
                }
                try { action(); }
                catch (Exception e)
                {
                    Errors.Add(e);
                    Console.Error.WriteLine(e);
                }
                finally
                {
                    lock (gate) { running = false; activity++; }
                }
            }
        }

        /// <summary>startActivity: on the UI thread, resolves the intent and brings the activity to the front.</summary>
        internal static void Launch(Context from, Intent intent, int requestCode, Fragment fragment)
        {
            Post(() =>
            {
                var type = intent.Component ?? Resolve(intent);
                if (type == null)
                {
                    if (intent.Data != null) OpenedUrls.Add(intent.Data.ToString());
                    return;
                }
                if (intent.Flags.HasFlag(ActivityFlags.ClearTask | ActivityFlags.NewTask))
                {
                    foreach (var a in Activities.ToList()) Remove(a, false);
                }
                var previous = CurrentActivity;
                var next = (Activity)Activator.CreateInstance(type);
                next.Intent = intent;
                next.ResultTo = from as Activity;
                next.RequestCode = requestCode;
                next.ResultFragment = fragment;
                previous?.PerformPause();
                Activities.Add(next);
                next.PerformCreate();
                next.PerformStart();
                next.PerformResume();
                if (previous == null || previous.IsDestroyed) return;
                if (previous.GetType().GetCustomAttribute<ActivityAttribute>(false)?.NoHistory == true) Remove(previous, false);
                else previous.PerformStop();
            });
        }

        /// <summary>An ActionView intent goes to the app activity whose IntentFilter takes the data's scheme, else to the browser.</summary>
        static Type Resolve(Intent intent)
        {
            var scheme = intent.Data?.Scheme;
            if (intent.Action != Intent.ActionView || scheme == null || AppAssembly == null) return null;
            return AppAssembly.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t)
                && t.GetCustomAttributes<IntentFilterAttribute>(false).Any(f => f.DataScheme == scheme && f.Actions.Contains(Intent.ActionView)));
        }

        /// <summary>Takes a finishing activity off the stack; the one below resumes and gets the result if it asked for one.</summary>
        internal static void Remove(Activity finished, bool deliver = true)
        {
            var index = Activities.IndexOf(finished);
            if (index < 0) return;
            var top = index == Activities.Count - 1;
            if (top) finished.PerformPause();
            Activities.RemoveAt(index);
            var below = top ? CurrentActivity : null;
            below?.PerformStart();
            var caller = finished.ResultTo;
            if (deliver && finished.RequestCode >= 0 && caller != null && !caller.IsDestroyed)
            {
                if (finished.ResultFragment != null) finished.ResultFragment.OnActivityResult(finished.RequestCode, finished.ResultCode, finished.ResultData);
                else caller.DeliverResult(finished.RequestCode, finished.ResultCode, finished.ResultData);
            }
            below?.PerformResume();
            finished.PerformStop();
            finished.PerformDestroy();
        }

        sealed class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Device.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
            public override void OperationStarted() { lock (gate) { operations++; activity++; } }
            public override void OperationCompleted() { lock (gate) { operations--; activity++; } }
        }

        sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(this);
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.HttpRequestOut.Start") lock (gate) { requests++; activity++; }
                else if (e.Key == "System.Net.Http.HttpRequestOut.Stop") lock (gate) { requests--; activity++; }
            }

            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }
    }
}
