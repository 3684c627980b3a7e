/*
 * A launcher activity that sets up crash handling and Xamarin.Forms, then hands off to
 * MainActivity. App.Initialize receives a callback that starts MainActivity once it reports back.
 * The incoming bundle is kept in a field so that a failed state restore can fall back to it.
 * PermissionHandler gets this activity as its current activity before initialization, and
 * permission results are passed on to it.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.OS;
using System;
using Bueffeln.Shared;

namespace Bueffeln.Droid
{
    /// <summary>
    /// With these ConfigurationChanges flags, rotation or a screen size change does not recreate
    /// the activity, so OnCreate is not run again for them.
    /// </summary>
    [Activity(MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, RoundIcon="@drawable/roundicon", Theme="@style/Theme.Splash")]
    public class SplashScreen : Activity
    {
        Bundle bundle;
        protected override void OnCreate(Bundle bundle)
        {
            // These subscriptions come first so that exceptions thrown by the initialization below
            // reach MainActivity's handlers.
            AppDomain.CurrentDomain.UnhandledException += MainActivity.CurrentDomain_UnhandledException;
            AndroidEnvironment.UnhandledExceptionRaiser += MainActivity.AndroidEnvironment_UnhandledExceptionRaiser;

            // This is kept as the fallback used by OnRestoreInstanceState.
            this.bundle = bundle;
            base.OnCreate(bundle);

            PermissionHandler.CurrentActivity = this;
            Xamarin.Forms.Forms.Init(this, bundle);
            App.Initialize((result) => 
            {
                var newIntent = new Intent(ApplicationContext, typeof(MainActivity));
                newIntent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask );
                // API levels above 15 get the StartActivity overload that also takes the bundle;
                // older levels pass only the intent.
                if ((int)Build.VERSION.SdkInt > 15)
                    StartActivity(newIntent, bundle);
                else
                    StartActivity(newIntent);
            });
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            try
            {
                base.OnRestoreInstanceState(savedInstanceState); // this crashes sometimes, thus the try-catch
            }
            catch
            {
                // The restore is retried with the bundle stored in OnCreate.
                base.OnRestoreInstanceState(bundle);
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            PermissionHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
