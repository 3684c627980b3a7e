/*
 * Passes the native page-finished callback on as a parameterless PageLoaded event, which
 * AndroidWebView subscribes to; with no subscribers the call does nothing.
 */
using Android.Graphics;
using Android.Util;
using Android.Webkit;

using Bueffeln.Controls;
using Bueffeln.Droid;
using Android.Content;

namespace Bueffeln.Droid
{
    public class AndroidWebViewClient : WebViewClient
    {
        public override void OnPageFinished(WebView view, string url)
        {
            base.OnPageFinished(view, url);
            
            ThrowPageLoadedEvent();
        }

        public event PageLoadedHandler PageLoaded;

        public delegate void PageLoadedHandler();

        public void ThrowPageLoadedEvent()
        {
            PageLoaded?.Invoke();
        }
    }
}
