/*
 * Hosts the shared HybridWebView control in a native AndroidWebView and carries script calls in
 * both directions. C# code runs script through the element's InvokeJSCommand, which is evaluated
 * on the main thread. Pages call invokeCSharpAction, which reaches JSBridge, registered under the
 * name jsBridge. JSBridge then passes the joined string to the element's InvokeAction. A change to
 * the element's Html reloads the page, and a ScrollHeight of 0 scrolls back to the top.
 */
using Android.Content;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Bueffeln.Controls.HybridWebView), typeof(Bueffeln.Droid.HybridWebViewRenderer))]
namespace Bueffeln.Droid
{
    public class HybridWebViewRenderer : ViewRenderer<Bueffeln.Controls.HybridWebView, AndroidWebView>
    {
        AndroidWebView webView;
        /// <summary>
        /// Injected into every loaded page; it joins both arguments with an underscore, so
        /// invokeCSharpAction('menu', '3') sends 'menu_3' to JSBridge.InvokeAction.
        /// </summary>
        const string JavaScriptFunction = "function invokeCSharpAction(context, data){jsBridge.invokeAction(context + '_' + data);}";

        public HybridWebViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Bueffeln.Controls.HybridWebView> e)
        {
            base.OnElementChanged(e);

            // The native view is created only on the first attachment; later element changes reuse
            // it and only rewire the bridge and handlers.
            if (Control == null && e.NewElement != null)
            {
                webView = new AndroidWebView(Element, Context);
                webView.Settings.JavaScriptEnabled = true;
                try
                {
                    // Lets media start without a user tap; any exception here is swallowed so the
                    // view is still attached.
                    webView.Settings.MediaPlaybackRequiresUserGesture = false;
                }
                catch (Exception) { }
                SetNativeControl(webView);
            }

            // Detach the old element first so its property changes and the old bridge no longer
            // reach this renderer.
            if (e.OldElement != null)
            {
                e.OldElement.BindingPropertyChanged -= BindingPropertyChanged;
                if(Control != null)
                {
                    Control.RemoveJavascriptInterface("jsBridge");
                }
                e.OldElement.Cleanup();
            }
        

            if (e.NewElement != null)
            {
                e.NewElement.InvokeJSCommand = new Command(
                    (object js) =>
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            // EvaluateJavascript exists from API level 19; older devices run the
                            // script as a javascript: URL instead, and any failure is swallowed.
                            if ((int)Android.OS.Build.VERSION.SdkInt >= 19)
                            {
                                webView.EvaluateJavascript(js.ToString(), null);
                            }
                            else
                            {
                                webView.LoadUrl("javascript:" + js.ToString());
                            }
                        }
                        catch (Exception) { }
                    })
                );

                e.NewElement.BindingPropertyChanged += BindingPropertyChanged;

                // The interface is registered before LoadHtml so the page being loaded can already
                // call jsBridge.
                Control.AddJavascriptInterface(new JSBridge(this), "jsBridge");
                LoadHtml();
            }
        }

        private void BindingPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "Html")
            {
                LoadHtml();
            }
            else if(e.PropertyName == "ScrollHeight")
            {
                if(Element != null && Control != null && Element.ScrollHeight == 0)
                {
                    Control.ScrollTo(0, 0);
                }
            }
        }

        private void LoadHtml()
        {
            if (Element != null)
            {
                if (Control != null)
                {
                    // An empty or null Html loads nothing and leaves the current page in place.
                    if (string.IsNullOrEmpty(Element.Html)) return;

                    if(Element.ScrollHeight == 0)
                    {
                        Control.ScrollTo(0, 0);
                    }

                    // Only a literal lowercase </body> is replaced, at each occurrence; HTML
                    // without it loads with no invokeCSharpAction function.
                    string newHtml = Element.Html?.Replace("</body>", "<script type=\"text/javascript\">" + JavaScriptFunction + "</script></body>") ?? "";
                    Control.LoadDataWithBaseURL(null, newHtml, "text/html", "utf-8", null);
                }
                else
                {
                    ExceptionHandler.ReportBackgroundException(new NullReferenceException($"{GetType().Name} - Control.LoadHtmlString => Control is null"));
                }
            }
            else
            {
                ExceptionHandler.ReportBackgroundException(new NullReferenceException($"{GetType().Name} - HybridWebViewRenderer => LoadHtml: Element is null"));
            }
        }
    }

    public class JSBridge : Java.Lang.Object
    {
        /// <summary>
        /// Held weakly so the Java-side bridge object does not keep the renderer alive; once the
        /// renderer is collected, calls from the page are dropped.
        /// </summary>
        readonly WeakReference<HybridWebViewRenderer> hybridWebViewRenderer;

        public JSBridge(HybridWebViewRenderer hybridRenderer)
        {
            hybridWebViewRenderer = new WeakReference<HybridWebViewRenderer>(hybridRenderer);
        }

        [Android.Webkit.JavascriptInterface]
        [Java.Interop.Export("invokeAction")]
        public void InvokeAction(string data)
        {
            HybridWebViewRenderer hybridRenderer;
            if (hybridWebViewRenderer != null && hybridWebViewRenderer.TryGetTarget(out hybridRenderer))
            {
                hybridRenderer.Element?.InvokeAction(data);
            }
        }
    }
}
