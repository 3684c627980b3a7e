/*
 * Connects the shared canvas view to a native XamarinCanvas. Whenever the element changes to a
 * non-null one, it builds a canvas with the screen density and links it to the element. Each
 * RedrawCalled then invalidates the canvas, which makes Android call OnDraw again.
 */
using Android.Content;
using Xamarin.Forms.Platform.Android;

namespace Bueffeln.Droid
{
    using Bueffeln.Controls;

    // This is Renderer of Forms CanvasView for Android
    public class XamarinCanvasRenderer : ViewRenderer<XamarinCanvasView, XamarinCanvas>
    {
        public XamarinCanvasRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<XamarinCanvasView> e)
        {
            base.OnElementChanged(e);
            // With no element there is nothing to draw, so no native canvas is built.
            if (Element == null) return;

            XamarinCanvas nativeCanvas = new XamarinCanvas(this.Resources.DisplayMetrics.Density, Context);
            nativeCanvas.XamarinCanvasView = Element;
            SetNativeControl(nativeCanvas);

            Element.RedrawCalled += Element_RedrawCalled;
        }

        private void Element_RedrawCalled()
        {
            this.Control?.Invalidate();
        }
    }
}
