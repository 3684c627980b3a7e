/*
 * Asks the user for runtime permissions and reports the outcome either through callbacks or
 * through an awaited task. Both paths store their outcome handlers in the static TrueAction and
 * FalseAction, which only OnRequestPermissionsResult invokes. The hosting activity must therefore
 * pass its permission results to that method, and CurrentActivity must be set before any check.
 * Because the handlers are shared, a new request replaces those of a request still waiting.
 * Storage access is asked for only below API 33, and notification access only from API 33 on.
 */
using System;
using System.Threading.Tasks;

using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.App;

using Plugin.CurrentActivity;

using AndroidX.Core.Content;
using Xamarin.Forms.Platform.Android;

namespace Bueffeln.Droid
{
    public class PermissionHandler : IPermissionHandler
    {
        /// <summary>
        /// Completed by the handlers that CheckPermissionAsync installs; its task is what that
        /// method awaits.
        /// </summary>
        private static TaskCompletionSource<bool> tcsRequestPermissionResult;
        const int MY_PERMISSIONS_REQUEST_WRITE_EXTERNAL_STORAGE = 1;

        static Action TrueAction;
        static Action FalseAction;

        public static Android.App.Activity CurrentActivity;
        /// <summary>
        /// If access is refused, a dialog appears whose OK button asks again, which repeats until
        /// the user grants access, and whose other button kills the app's process.
        /// </summary>
        public static void RequestPermissionForAppStart(Action permissionGrandedAction, string falseMessage)
        {
            Action falseAction = () =>
            {
                AlertDialog dialog;
                using (AlertDialog.Builder alertDiag = new AlertDialog.Builder(CurrentActivity))
                {
                    alertDiag.SetTitle("Zugriffsrechte");
                    alertDiag.SetMessage(falseMessage);
                    alertDiag.SetPositiveButton("Ok", (obj, args) =>
                    {
                        RequestPermissionForAppStart(permissionGrandedAction, falseMessage);
                    });
                    alertDiag.SetNegativeButton("App Beenden", (obj, args) =>
                    {
                        Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
                    });

                    dialog = alertDiag.Create();
                }

                dialog.Show();
            };

            CheckExternalStoragePermission(permissionGrandedAction, falseAction);
        }

        static void CheckExternalStoragePermission(Action trueAction, Action falseAction)
        {
            TrueAction = trueAction;
            FalseAction = falseAction;
            tcsRequestPermissionResult = null;

            // Runtime permissions start at API 23, so older devices count as granted at once.
            if ((int)Android.OS.Build.VERSION.SdkInt < 23)
            {
                trueAction?.Invoke();
                ResetActions();
                return;
            }

            // From API 33 on, this storage permission is not requested, so the else branch treats
            // it as granted, just as when it is already held.
            if ((int)Android.OS.Build.VERSION.SdkInt < 33 && ContextCompat.CheckSelfPermission(CurrentActivity, Manifest.Permission.WriteExternalStorage) != Permission.Granted)
            {
                if (CurrentActivity is FormsAppCompatActivity)
                {
                    ActivityCompat.RequestPermissions(CurrentActivity, new string[] { Manifest.Permission.WriteExternalStorage }, MY_PERMISSIONS_REQUEST_WRITE_EXTERNAL_STORAGE);
                }
                else
                {
                    CurrentActivity.RequestPermissions(new string[] { Manifest.Permission.WriteExternalStorage }, MY_PERMISSIONS_REQUEST_WRITE_EXTERNAL_STORAGE);
                }
            }
            else
            {
                trueAction?.Invoke();
                ResetActions();
            }
        }

        /// <summary>
        /// Clears the handlers so that a later result cannot run them a second time.
        /// </summary>
        static void ResetActions()
        {
            TrueAction = null;
            FalseAction = null;
        }

        public async Task<bool> CheckPushNotificationPermissionAsync()
        {
            // Below API 33 this permission does not exist and notifications need no runtime grant.
            if ((int)Android.OS.Build.VERSION.SdkInt < 33)
            {
                return true;
            }

            // Request code 2 sets this request apart from the storage request, although the result
            // handler does not read the code.
            return await CheckPermissionAsync("android.permission.POST_NOTIFICATIONS", 2, CurrentActivity);
        }

        public async Task<bool> CheckExternalStoragePermissionAsync()
        {
            if((int)Android.OS.Build.VERSION.SdkInt >= 33)
            {
                return true;
            }

            return await CheckPermissionAsync(Manifest.Permission.WriteExternalStorage, MY_PERMISSIONS_REQUEST_WRITE_EXTERNAL_STORAGE, CurrentActivity);
        }

        /// <summary>
        /// Returns true without asking when the API is below 23 or the permission is already
        /// granted. Otherwise it installs handlers that complete a fresh task source and waits
        /// until OnRequestPermissionsResult resolves it.
        /// </summary>
        async Task<bool> CheckPermissionAsync(string permission, int requestCode, Activity activity)
        {
            if ((int)Android.OS.Build.VERSION.SdkInt < 23)
            {
                return true;
            }

            if (ContextCompat.CheckSelfPermission(activity, permission) != Permission.Granted)
            {
                tcsRequestPermissionResult = new TaskCompletionSource<bool>();
                TrueAction = () => tcsRequestPermissionResult.SetResult(true);
                FalseAction = () => tcsRequestPermissionResult.SetResult(false);

                if (activity is FormsAppCompatActivity)
                {
                    ActivityCompat.RequestPermissions(activity, new string[] { permission }, requestCode);
                }
                else
                {
                    activity.RequestPermissions(new string[] { permission }, requestCode);
                }

                return await tcsRequestPermissionResult.Task;
            }

            return true;
        }

        /// <summary>
        /// Only the first grant result decides: granted runs TrueAction, and anything else,
        /// including a null or empty array, runs FalseAction. The request code and permission names
        /// are not checked.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            if (grantResults != null && grantResults.Length > 0 && grantResults[0] == Permission.Granted)
            {
                TrueAction?.Invoke();
            }
            else
            {
                FalseAction?.Invoke();
            }

            ResetActions();
        }
    }
}
