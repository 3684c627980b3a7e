/*
 * Holds four integers, height, width, top and left, each defaulting to zero.
 */
namespace Bueffeln.Dtos.Logic
{
    public class AntwortImageSelectionConfig
    {
        public int Height { get; set; }
        public int Width { get; set; }
        public int Top { get; set; }
        public int Left { get; set; }
    }
}
