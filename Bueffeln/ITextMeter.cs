/*
 * Measures or truncates text for a given width and font size.
 */
namespace Bueffeln
{
    public interface ITextMeter
    {
        double MeasureTextSize(string text, double width, double fontSize);
        string TruncateTextToSize(string text, double width, double fontSize);
    }
}
