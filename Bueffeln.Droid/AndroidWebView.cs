/*
 * Hosts web content for a shared HybridWebView and turns native touches into pan events on that
 * control. A page counts as loaded either when the AndroidWebViewClient reports the page finished
 * or two seconds after LoadDataWithBaseURL, whichever comes first. The pageLoaded flag, guarded by
 * a lock, lets only the first of these run the page's pageLoadedAction script, and that script
 * runs on the UI thread. Touch handling keeps the raw start point of each gesture and reports
 * later offsets from it, divided by the device scale factor.
 */
using System;
using System.Threading.Tasks;

using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Content.Res;
using Android.Media;

using Bueffeln.Controls;
using Bueffeln.Droid;
using System.Timers;

namespace Bueffeln.Droid
{
    public class AndroidWebView : WebView
    {
        /// <summary>
        /// Shared control that receives the pan events and script calls; only the first constructor
        /// sets it.
        /// </summary>
        HybridWebView webView;
        /// <summary>
        /// Reset to false by each LoadDataWithBaseURL call and set to true by the first
        /// ThrowPageLoaded after it.
        /// </summary>
        bool pageLoaded;

        /// <summary>
        /// Raw screen coordinates of the last Down event; Move, Up and Cancel measure their offsets
        /// from here.
        /// </summary>
        double startX;
        double startY;

        public AndroidWebView(HybridWebView webView, Context context) : base(context)
        {
            this.webView = webView;

            AndroidWebViewClient client = new AndroidWebViewClient();
            // The client's finish callback goes through ThrowPageLoaded, so it shares the
            // once-per-load guard with the timed fallback below.
            client.PageLoaded += Client_PageLoaded;
            SetWebViewClient(client);
            SetWebChromeClient(new WebChromeClient());
        }

        public AndroidWebView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public AndroidWebView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public AndroidWebView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected AndroidWebView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        void Client_PageLoaded()
        {
           ThrowPageLoaded();
        }

        public override void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            pageLoaded = false;
            base.LoadDataWithBaseURL(baseUrl, data, mimeType, encoding, historyUrl);

            // Fallback in case the finish callback never comes: after 2000 ms the load is reported
            // anyway, and if the callback already ran, the flag makes this call do nothing.
            Task.Run(async () =>
            {
                await Task.Delay(2000);
                ThrowPageLoaded();
            });
        }

        /// <summary>
        /// The timer calls this from a thread-pool thread while the client calls it from the UI
        /// thread, so the lock makes the check and the set of pageLoaded a single step.
        /// </summary>
        public void ThrowPageLoaded()
        {
            lock(this)
            {
                if (pageLoaded == false)
                {
                    pageLoaded = true;
                    // Page done loading
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() => webView.InvokeJS("invokeCSCode('pageLoadedAction','');"));
                }
            }
        }



        #region Gesten

        /// <summary>
        /// Down reports Started with zero offsets. Move, Up and Cancel report the distance from the
        /// Down point. Example: Down at RawX 100 and a move to 400 with scale factor 3 give an X
        /// offset of 100. Any other action raises no pan event.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    {
                        startX = e.RawX;
                        startY = e.RawY;

                        webView.ThrowPanUpdatedEvent(Xamarin.Forms.GestureStatus.Started, 0, 0);
                        break;
                    }
                case MotionEventActions.Move:
                    {
                        webView.ThrowPanUpdatedEvent(Xamarin.Forms.GestureStatus.Running, Resize(e.RawX - startX), Resize(e.RawY - startY));
                        break;
                    }
                case MotionEventActions.Up:
                    {
                        webView.ThrowPanUpdatedEvent(Xamarin.Forms.GestureStatus.Completed, Resize(e.RawX - startX), Resize(e.RawY - startY));
                        break;
                    }
                case MotionEventActions.Cancel:
                    {
                        webView.ThrowPanUpdatedEvent(Xamarin.Forms.GestureStatus.Canceled, Resize(e.RawX - startX), Resize(e.RawY - startY));
                        break;
                    }
            }

            // The event still goes to the base web view, so touches inside the page keep working
            // alongside the pan events.
            return base.OnTouchEvent(e);
        }

        /// <summary>
        /// Divides by the device scale factor; with a factor of 3, 300 pixels become 100.
        /// </summary>
        private double Resize(double value)
        {
            return value / Bueffeln.Droid.DeviceInformationHandler.DeviceInformation.ScaleFactor;
        }

        #endregion
    }
}
