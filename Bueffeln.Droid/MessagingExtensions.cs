/*
 * Starts an intent from the application context rather than from an activity.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Bueffeln.Droid
{
    internal static class MessagingExtensions
    {
        public static void StartNewActivity(this Intent intent)
        {
            if (intent == null)
            {
                throw new ArgumentNullException(nameof(intent));
            }

            intent.SetFlags(ActivityFlags.ClearTop);
            // Starting an activity from a non-activity context requires the new-task flag, and the
            // read-grant flag lets the target app open the content URIs attached to the intent.
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.GrantReadUriPermission);
            global::Android.App.Application.Context.StartActivity(intent);
        }
    }
}
