// Stand-in for Android.App.Dialog, AlertDialog (+Builder) and ProgressDialog: a shown dialog is kept in Device.Dialogs
// so the host shows it and presses its buttons; a button runs its handler and then dismisses the dialog (DismissEvent).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;

namespace Android.App
{
    public class Dialog : Java.Lang.Object
    {
        Window window;

        public Dialog(Context context) { Context = context; }

        public Context Context { get; }
        public Window Window => window ?? (window = new Window(Context));
        public bool Cancelable { get; private set; } = true;
        public bool IsShowing => Device.Dialogs.Contains(this);

        public void SetCancelable(bool flag) => Cancelable = flag;
        /// <summary>
        /// This stub ignores the flag; on Android it sets whether a touch outside the window
        /// cancels the dialog.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel) { }

        /// <summary>Shows on top; not for a destroyed activity, whose window is gone.</summary>
        public void Show() => OnUiThread(() =>
        {
            // On a destroyed activity, Show does nothing here, where Android throws a
            // WindowManager.BadTokenException.
            if (!(Context is Activity a && a.IsDestroyed) && !IsShowing) Device.Dialogs.Add(this);
        });

        public event EventHandler DismissEvent;

        public void Dismiss() => OnUiThread(() =>
        {
            if (Device.Dialogs.Remove(this)) DismissEvent?.Invoke(this, EventArgs.Empty);
        });

        static void OnUiThread(Action action)
        {
            if (Device.IsUiThread) action();
            else Device.Post(action);
        }
    }

    public class AlertDialog : Dialog
    {
        public AlertDialog(Context context) : base(context) { }

        public string Title { get; internal set; }
        public string Message { get; private set; }
        public View View { get; internal set; }
        /// <summary>Buttons as set: text, handler and which (-1 positive, -2 negative, -3 neutral).</summary>
        public List<(string Text, EventHandler<DialogClickEventArgs> Handler, int Which)> Buttons { get; } = new List<(string, EventHandler<DialogClickEventArgs>, int)>();

        public void SetMessage(string message) => Message = message;

        /// <summary>The user presses the button with this text: its handler runs, then the dialog is dismissed.</summary>
        public void Press(string text)
        {
            var button = Buttons.FirstOrDefault(b => string.Equals(b.Text, text, StringComparison.OrdinalIgnoreCase));
            if (button.Text == null) throw new ArgumentException("No button '" + text + "'");
            button.Handler?.Invoke(this, new DialogClickEventArgs(button.Which));
            Dismiss();
        }

        public class Builder
        {
            readonly AlertDialog dialog;

            public Builder(Context context) { dialog = new AlertDialog(context); }

            public Builder SetTitle(string title) { dialog.Title = title; return this; }
            public Builder SetMessage(string message) { dialog.SetMessage(message); return this; }
            public Builder SetView(View view) { dialog.View = view; return this; }
            public Builder SetCancelable(bool cancelable) { dialog.SetCancelable(cancelable); return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(text, handler, -1);
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(text, handler, -2);
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(text, handler, -3);

            Builder Button(string text, EventHandler<DialogClickEventArgs> handler, int which)
            {
                dialog.Buttons.RemoveAll(b => b.Which == which);
                dialog.Buttons.Add((text, handler, which));
                return this;
            }

            /// <summary>
            /// Create returns the same dialog on every call, and later Builder calls still change
            /// it; Android's Create builds a new dialog each time.
            /// </summary>
            public AlertDialog Create() => dialog;

            public AlertDialog Show()
            {
                dialog.Show();
                return dialog;
            }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
    }
}
