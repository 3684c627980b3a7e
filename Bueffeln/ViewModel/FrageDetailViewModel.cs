/*
 * Builds a self-contained HTML page for one question when the view model is created, taking the
 * question id from FrageDetailViewConnector. The query result supplies the question text, an
 * optional image and a hint. Styles from embedded config and a custom font rule go into the head.
 * Image markers in the text are swapped for inline images before the BBCode is converted, and the
 * finished string is stored in Model.Html.
 */
using System;
using System.Text.RegularExpressions;
using Bueffeln.Connectoren;
using Bueffeln.Dtos.Database;
using Bueffeln.Logic;
using Bueffeln.Model;

namespace Bueffeln.ViewModel
{
    public class FrageDetailViewModel
    {
        public FrageDetailViewModel()
        {
            this.Model = new FrageDetailModel();
            var frageId = FrageDetailViewConnector.FrageId;
            var queryResult = BueffelnHelper.GetService<IQueryAccess>(true).GetFrageDetailItem(frageId);
            var styles = "<style>" + BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadFrageStyleFromConfig() + BueffelnHelper.GetService<IFontHandler>(true).GetHtmlStyleForCustomFont() + "</style>";
            var html = "<html><head>" + styles + "</head><body style=\"background-color: #F8F7F4;\"><div style=\"padding: 15px;\">";

            // Markers are replaced first, so the inserted img markup also passes through the
            // BBCode converter along with the rest of the text.
            html += "<p style=\"text-align:center;\"><b>" + BueffelnHelper.GetService<IBbCodeConverter>(true).ConvertBBCodeToHtml(this.CheckImageTags(queryResult.Text, queryResult.antwort_id)) + "</b></p>";
            html += "<br/><br/>";

            if (queryResult.Bild != null)
            {
                // The image bytes are embedded as a base64 data URI, so the page needs no separate
                // image request, and the file name serves as alt text.
                html += "<div style=\"max-width:400px;margin-left:auto;margin-right:auto;\"><img style=\"max-width:100%;\" alt=\"" + queryResult.BildFileName + "\" src=\"data:" + queryResult.BildContentType + ";base64," + Convert.ToBase64String(queryResult.Bild) + "\" /></div>";
                html += "<br/><br/>";
            }

            html += BueffelnHelper.GetService<IBbCodeConverter>(true).ConvertBBCodeToHtml(queryResult.Hinweis);
            html += "<br/>";

            html += "</div></body></html>";
            this.Model.Html = html;
        }

        public FrageDetailModel Model { get; private set; }

        private string CheckImageTags(string text, string parentObjId)
        {
            // Each marker is matched on its own: "#a# and #b#" gives "#a#" and "#b#".
            var regex = new Regex("#.*?#");
            var matches = regex.Matches(text);
            foreach (Match match in matches)
            {
                var bildId = match.Value.Trim(new char[] { '#' });
                // The image is looked up by the answer id and the marker's text; a text without
                // such an image stays as it is.
                Bild bild = BueffelnHelper.GetService<IBildAccess>(true).GetBild(parentObjId, bildId);
                if (bild == null)
                    continue;
                var html = "<div style='max-width:400px;margin-left:auto;margin-right:auto;'><img style='max-width:100%;' alt='" + bild.Filename + "' src='data:" + bild.ContentType + ";base64," + Convert.ToBase64String(bild.Daten) + "' /></div>";
                // Replace swaps every occurrence, so a marker written twice is fully replaced on
                // its first match and the second pass changes nothing. Matches come from the
                // original text, so inserted markup is never rescanned.
                text = text.Replace(match.Value, html);
            }
            return text;
        }
    }
}
