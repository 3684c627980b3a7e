/*
 * Declares building an HTML style string for a custom font, optionally including a second font and
 * a bold font.
 */
namespace Bueffeln
{
    public interface IFontHandler
    {
        string GetHtmlStyleForCustomFont(bool withFont2 = false, bool withFontBold = false);
    }
}
