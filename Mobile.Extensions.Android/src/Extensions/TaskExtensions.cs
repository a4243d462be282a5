/*
 * Attaches UI-aware continuations to tasks. HandleError runs when a task faults or is cancelled.
 * It hides the progress dialog, shows an error alert unless the exception is marked hidden, calls
 * an optional callback and can close the screen. OnSucess runs an action on the UI thread after a
 * task completes normally. Every continuation first checks that the activity is neither finishing
 * nor destroyed. Each method returns the original task, so HandleError and OnSucess can be chained
 * on the same task.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Mobile.Extensions.Android.Interfaces;

namespace Mobile.Extensions.Android.Extensions
{
    public static class TaskExtensions
    {
        /// <summary>
        /// When set, this supplies the alert message for every failed task in place of the
        /// exception text.
        /// </summary>
        public static Func<Task, string> GetErrorText { get; set; }

        public static Task<T> HandleError<T>(this Task<T> t, IActivityProgresDialog activity, bool showError = true, Action<Task<T>> onFaulted = null, bool closeOnError = false)
        {
            // NotOnRanToCompletion covers both faulted and cancelled tasks. The continuation runs
            // on a pool thread, so UI work is posted through RunOnUiThread.
            t.ContinueWith(task => {
                var exception = task.Exception;
                // The progress dialog is hidden whenever the activity is alive, even when
                // showError is false.
                if (activity != null && !activity.IsFinishing && !activity.IsDestroyed) activity.RunOnUiThread(() => activity.HideProgressDialog());
                if (showError && activity != null && !activity.IsFinishing && !activity.IsDestroyed) ShowErrorFromTask(activity, task, closeOnError);
                // onFaulted gets the original task and runs on the continuation's thread, not the
                // UI thread.
                if (onFaulted != null && activity != null && !activity.IsFinishing && !activity.IsDestroyed) onFaulted(t);
                // closeOnError closes the screen once its error dialog is dismissed, or at once when
                // no dialog is shown.
                if (closeOnError && (!showError || ShouldSkipShowingError(task.Exception)) && activity is Activity screen && !screen.IsFinishing && !screen.IsDestroyed) activity.RunOnUiThread(() => Close(screen));
            }, TaskContinuationOptions.NotOnRanToCompletion);
            return t;
        }

        /// <summary>
        /// Untyped version of HandleError without closeOnError.
        /// </summary>
        public static Task HandleError(this Task t, IActivityProgresDialog activity, bool showError = true, Action<Task> onFaulted = null)
        {
            t.ContinueWith(task => {
                var exception = task.Exception;
                if (activity != null && !activity.IsFinishing && !activity.IsDestroyed) activity.RunOnUiThread(() => activity.HideProgressDialog());
                if (showError && activity != null && !activity.IsFinishing && !activity.IsDestroyed) ShowErrorFromTask(activity, task);
                if (onFaulted != null && activity != null && !activity.IsFinishing && !activity.IsDestroyed) onFaulted(t);
            }, TaskContinuationOptions.NotOnRanToCompletion);
            return t;
        }

        public static Task<T> OnSucess<T>(this Task<T> t, IActivityProgresDialog activity, Action<Task<T>> action)
        {
            t.ContinueWith(task => {
                // The action gets the completed task, so it reads Result without blocking.
                if (action != null && activity != null && !activity.IsFinishing && !activity.IsDestroyed) activity.RunOnUiThread(() => action(t));
            }, TaskContinuationOptions.OnlyOnRanToCompletion);
            return t;
        }

        public static Task OnSucess(this Task t, IActivityProgresDialog activity, Action<Task> action)
        {
            t.ContinueWith(task => {
                if (action != null && activity != null && !activity.IsFinishing && !activity.IsDestroyed) activity.RunOnUiThread(() => action(t));
            }, TaskContinuationOptions.OnlyOnRanToCompletion);
            return t;
        }

        private static void ShowErrorFromTask(IActivityProgresDialog context, Task task, bool closeOnDismiss = false)
        {
            // Hidden or null exceptions skip the alert entirely, so no dialog appears and a
            // dismiss-close is never hooked.
            if (ShouldSkipShowingError(task.Exception)) return;

            context.RunOnUiThread(() => {
                var title = "";
                // For a faulted task Exception is an AggregateException, so the message usually
                // comes from its first inner exception.
                if (GetErrorText != null) title = GetErrorText?.Invoke(task);
                else if (task.Exception == null) title = task.Status.ToString();
                else if (task.Exception.InnerException == null) title = task.Exception.Message;
                else if (string.IsNullOrEmpty(title)) title = task.Exception.InnerException.Message;
                // Checked again because this lambda runs later on the UI thread, after the
                // activity may have been destroyed.
                if (context.IsDestroyed) return;
                if (context is Activity) {
                    var builder = new AlertDialog.Builder(context as Activity);
                    builder.SetTitle("Error");
                    builder.SetMessage(title);
                    builder.SetPositiveButton("Ok", (sender, e) => (sender as AlertDialog)?.Dismiss());
                    var dialog = builder.Show();
                    // The screen closes once the dialog goes away by any means, not only through
                    // the Ok button.
                    if (closeOnDismiss) dialog.DismissEvent += (sender, e) => Close(context as Activity);
                }
            });
        }

        /// <summary>
        /// A screen shown as a fragment on the activity's back stack closes by popping that entry;
        /// any other screen is the activity, which finishes.
        /// </summary>
        static void Close(Activity screen)
        {
            if (screen.FragmentManager.BackStackEntryCount > 0) screen.FragmentManager.PopBackStack();
            else screen.Finish();
        }

        static bool ShouldSkipShowingError(Exception ex)
        {
            // A null exception counts as hidden; for example, a cancelled task without an
            // exception shows no alert.
            if (ex == null)
                return true;
            bool returnValue = false;
            // An exception is hidden if its Data has HideError set to true, or if any exception
            // down its InnerException chain does; a wrapper around an inner exception marked this
            // way is hidden too.
            if ((bool?)ex.Data["HideError"] == true)
                return true;

            if (ex.InnerException != null)
                returnValue = ShouldSkipShowingError(ex.InnerException);
            return returnValue;
        }
    }
}
