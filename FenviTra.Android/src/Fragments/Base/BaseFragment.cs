/*
 * Gives fragments progress-dialog and logout helpers that forward to the hosting activity. The
 * dialog helpers cast the host to IActivityProgresDialog and swallow any exception, so a host
 * without that interface, or a fragment with no activity, leaves the dialog unchanged instead of
 * crashing.
 */
using System;
using Android.OS;
using Android.Views;
using Android.App;
using FenviTra.Android.Activities;
using Mobile.Extensions.Android.Interfaces;

namespace FenviTra.Android.Fragments.Base
{
	public class BaseFragment : Fragment
	{
		public IActivityProgresDialog ProgressDialogActivity
		{
			get
			{
				return Activity as IActivityProgresDialog;
			}
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return base.OnCreateView(inflater, container, savedInstanceState);
		}

		#region Public Methods

		public void ShowProgressDialog(bool cancelable = true)
		{
			try
			{
				ProgressDialogActivity.ShowProgressDialog(cancelable);
			}
			catch (Exception)
			{
				// Ignore This
			}
		}

		public void HideProgressDialog()
		{
			try
			{
				ProgressDialogActivity.HideProgressDialog();
			}
			catch (Exception)
			{
				// Ignore This
			}
		}

		/// <summary>
		/// Forwards to BaseActivity.Logout, which unregisters push, clears stored settings and
		/// restarts at the login screen.
		/// </summary>
		public void Logout()
		{
			(Activity as BaseActivity).Logout();
		}

		#endregion
	}
}
