/*
 * Chooses the first real screen at launch. After a 200 ms pause on resume, it opens the main
 * activity when ServiceApiBase.IsLoggedIn reports true and the sign-in screen otherwise. NoHistory
 * keeps the splash out of the back stack, so it never calls Finish.
 */
using System;

using Android.App;
using Android.Content.PM;
using System.Threading.Tasks;
using Mobile.Extensions.Android.Extensions;
using FenviTra.Android.Activities.Login;
using FenviTra.Shared.Service;

namespace FenviTra.Android.Activities.Splash
{
    [Activity(Label = "FenviTra", MainLauncher = true, NoHistory = true,
        Theme = "@style/FenviTraTheme.Splash",
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashActivity : BaseActivity
    {
        protected override void OnCreate(global::Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

        }

        protected async override void OnResume()
        {
            base.OnResume();

            this.PopulateViewProperties();

            await Task.Delay(200);

            if(ServiceApiBase.IsLoggedIn())
            {
                StartActivity(typeof(MainActivity));
            }
            else
            {
                // Start login
                StartActivity(typeof(LoginActivity));
            }
        }
    }
}
