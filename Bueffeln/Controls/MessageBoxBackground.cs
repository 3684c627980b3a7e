/*
 * Fills the grid with a canvas that paints one rectangle with corner radius 12 in the style's
 * default background colour.
 */
using System;
using Xamarin.Forms;

namespace Bueffeln.Controls
{
    public class MessageBoxBackground : Grid
    {
        public MessageBoxBackground()
        {
            var backgroundCanvas = new XamarinCanvasView();
            // A delegate, so the rectangle uses the grid's Width and Height at the time it is
            // called, not at construction.
            Func<Rectangle> area = () => new Rectangle(0, 0, this.Width, this.Height);
            backgroundCanvas.CanvasElements.Add(new XamarinCanvasView.RectangleElement(backgroundCanvas) { BorderRadius = 12, DrawingArea = area, CanvasDrawMode = XamarinCanvasView.CanvasDrawMode.Fill, FillColor = BueffelnHelper.GetStyle().DefaultBackground });
            this.Children.Add(backgroundCanvas);
        }
    }
}
