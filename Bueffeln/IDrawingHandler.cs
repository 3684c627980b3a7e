/*
 * Declares scaling an image byte array to a given area width and height.
 */
namespace Bueffeln
{
    public interface IDrawingHandler
    {
        byte[] ScaleToArea(byte[] image, int areaWidth, int areaHeight);
    }
}
