using Xamarin.Forms;

namespace Bueffeln.Controls
{
    /// <summary>
    /// One slice of a CircleDiagramView, in percent of the full circle; StartPercent is where the
    /// slice begins, counted clockwise from 12 o'clock.
    /// </summary>
    public class CircleDiagramPart
    {
        public Color Color { get; set; }

        public float StartPercent { get; set; }

        public float Percent { get; set; }
    }
}
