// Stand-in for the remaining Android.App types the app names: manifest attributes, Result, NotificationManager,
// TaskStackBuilder.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public string Theme { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, Inherited = false)]
    public sealed class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1,
    }

    /// <summary>The status bar notifications are the push plugin's list; cancelling them empties it.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        public void CancelAll() => Plugin.PushNotifications.CrossPushNotifications.Current.Shown.Clear();
    }

    public class TaskStackBuilder : Java.Lang.Object
    {
        readonly Context context;
        readonly List<Intent> intents = new List<Intent>();

        TaskStackBuilder(Context context) { this.context = context; }

        public static TaskStackBuilder Create(Context context) => new TaskStackBuilder(context);

        /// <summary>No activity declares a parent, so there is nothing to add.</summary>
        public TaskStackBuilder AddParentStack(Java.Lang.Class sourceActivityClass) => this;

        public TaskStackBuilder AddNextIntent(Intent nextIntent)
        {
            intents.Add(nextIntent);
            return this;
        }

        /// <summary>Starts the intents as a new task in place of the current one.</summary>
        public void StartActivities()
        {
            if (intents.Count > 0) intents[0].AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
            foreach (var intent in intents) context.StartActivity(intent);
        }
    }
}
