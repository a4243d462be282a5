/*
 * Checks the task continuation helpers against an activity's lifecycle. Each test starts a fresh
 * device with one ExtensionsBaseActivity showing its progress dialog, then runs HandleError or
 * OnSucess on the UI thread against a completed or faulted task. After the queue drains, it reads
 * the dialogs left open or flags set by callbacks. StartFinished finishes the activity first, to
 * show that both helpers skip their work for a finished activity.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Mobile.Extensions.Android.Activities;
using Mobile.Extensions.Android.Extensions;
using Xunit;
using TaskExtensions = Mobile.Extensions.Android.Extensions.TaskExtensions;

namespace Tests.Android
{
    public class TaskExtensionsTests
    {
        static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        // A fresh device with one live activity showing its progress dialog. The calls under test are made on the UI
        // thread, as app code makes them.
        static ExtensionsBaseActivity Start()
        {
            Device.Reset();
            Application.Context.StartActivity(new Intent(Application.Context, typeof(ExtensionsBaseActivity)));
            Device.WaitForIdle(Timeout);
            var activity = (ExtensionsBaseActivity)Device.CurrentActivity;
            // Shown so HandleError has a progress dialog to hide; after an error, only the alert
            // should remain in Device.Dialogs.
            Device.Invoke(() => activity.ShowProgressDialog());
            return activity;
        }

        static ExtensionsBaseActivity StartFinished()
        {
            var activity = Start();
            // Finish runs on the UI thread, and the wait lets it complete before the helpers are
            // called.
            Device.Invoke(activity.Finish);
            Device.WaitForIdle(Timeout);
            return activity;
        }

        [Fact]
        public void HandleErrorHidesProgressAndShowsGetErrorTextMessage()
        {
            var activity = Start();
            // GetErrorText is static, so it is saved and restored in finally. The override reads
            // InnerException because a faulted task wraps its error in an AggregateException.
            var saved = TaskExtensions.GetErrorText;
            TaskExtensions.GetErrorText = t => "text: " + t.Exception.InnerException.Message;
            try
            {
                Device.Invoke(() => Task.FromException<int>(new InvalidOperationException("boom")).HandleError(activity));
                Device.WaitForIdle(Timeout);
                // Single shows that the progress dialog was dismissed and only the alert is left.
                var dialog = Assert.IsType<AlertDialog>(Assert.Single(Device.Dialogs));
                Assert.Equal(("Error", "text: boom"), (dialog.Title, dialog.Message));
            }
            finally
            {
                TaskExtensions.GetErrorText = saved;
            }
        }

        [Fact]
        public void HandleErrorShowsNoDialogForHideError()
        {
            var activity = Start();
            var error = new InvalidOperationException("quiet");
            // An exception marked HideError in its Data is handled without any dialog.
            error.Data["HideError"] = true;
            Device.Invoke(() => Task.FromException(error).HandleError(activity));
            Device.WaitForIdle(Timeout);
            Assert.Empty(Device.Dialogs);
        }

        [Fact]
        public void HandleErrorDoesNothingForFinishedActivity()
        {
            var activity = StartFinished();
            var faulted = false;
            // For a finished activity, onFaulted is not called either.
            Device.Invoke(() => Task.FromException(new InvalidOperationException("late")).HandleError(activity, onFaulted: t => faulted = true));
            Device.WaitForIdle(Timeout);
            Assert.False(faulted);
            Assert.Empty(Device.Dialogs);
        }

        [Fact]
        public void OnSucessRunsActionOnUiThread()
        {
            var activity = Start();
            bool? onUiThread = null;
            // The nullable flag stays null if the action never ran, so Assert.True fails both when
            // the action ran off the UI thread and when it did not run.
            Device.Invoke(() => Task.FromResult(1).OnSucess(activity, t => onUiThread = Device.IsUiThread));
            Device.WaitForIdle(Timeout);
            Assert.True(onUiThread);
        }

        [Fact]
        public void OnSucessSkipsFinishedActivity()
        {
            var activity = StartFinished();
            var ran = false;
            Device.Invoke(() => Task.FromResult(1).OnSucess(activity, t => ran = true));
            Device.WaitForIdle(Timeout);
            Assert.False(ran);
        }
    }
}
