using Xamarin.Forms;

namespace Bueffeln.Controls
{
    /// <summary>
    /// Repeats Image over its whole area; the platform renderer does the drawing. With
    /// RepeatCountY (or else RepeatCountX) above 0 the tile is scaled so that many tiles fill the
    /// height (or width).
    /// </summary>
    public class TiledBackgroundImageView : ContentView
    {
        public byte[] Image { get; set; }

        public int RepeatCountX { get; set; }

        public int RepeatCountY { get; set; }
    }
}
