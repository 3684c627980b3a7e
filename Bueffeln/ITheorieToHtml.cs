/*
 * Builds HTML strings from Theorie objects. GetTheorieInfoHtml and WrapHtmlBody also take an int
 * height, and WrapHtmlBody wraps an existing body string.
 */
using Bueffeln.Dtos.Database;

namespace Bueffeln
{
    public interface ITheorieToHtml
    {
        string GetTheorieInfoHtml(Theorie theorie, int height);
        string WrapHtmlBody(string htmlBody, int height);
        string KarteHtmlToFullHtml(Theorie theorie);
        string GetTheorieDiv(Theorie theorie);
        string GetHeaderline(Theorie theorie);
    }
}
