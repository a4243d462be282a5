/*
 * Contract for an activity that can toggle a progress dialog, post UI-thread work and report its
 * lifecycle state.
 */
using System;
using Android.App;

namespace Mobile.Extensions.Android.Interfaces
{
    public interface IActivityProgresDialog
    {
        void HideProgressDialog();

        void ShowProgressDialog(bool cancelable = true);

        void RunOnUiThread(Action action);

        bool IsFinishing { get; }

        bool IsDestroyed { get; }
    }
}
