/*
 * Opens this app's store listing, first through the store app's market link and, if starting that
 * fails, through the store's web page. DroidInit must set the static context before the dialog
 * method is called.
 */
using System;
using Android.Content;

namespace Bueffeln.Droid
{
	public class RateApp : IRateApp
	{

        public static Android.Content.Context context;

        public static void DroidInit(Android.Content.Context pContext)
        {
            context = pContext;
        }


        public void ShowRateAppDialogeAsync()
        {
            //Try to open App in the Google Play Store app
            var uri = Android.Net.Uri.Parse("market://details?id=" + context.ApplicationInfo.PackageName);

            var intent = new Intent(Intent.ActionView, uri);
            // No history keeps the store page out of the back stack, and new document opens it as
            // a task of its own.
            intent.AddFlags(ActivityFlags.NoHistory | ActivityFlags.MultipleTask | ActivityFlags.NewDocument);

            try
            {
                context.StartActivity(intent);
            }
            catch
            {
                //If error launch Browser
                context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("http://play.google.com/store/apps/details?id=" + context.ApplicationInfo.PackageName)));
            }
        }
	}
}
