using Bueffeln.Connectoren;
using Bueffeln.Dtos.Enums;
using Bueffeln.Logic;
using Bueffeln.Model;
using Bueffeln.Views;

namespace Bueffeln.ViewModel
{
    public class BeschreibungPageViewModel
    {
        public BeschreibungPageViewModel()
        {
            // Both style sources are concatenated into a single style element inside the head.
            var styles = "<style>" + BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadFrageStyleFromConfig() + BueffelnHelper.GetService<IFontHandler>(true).GetHtmlStyleForCustomFont() + "</style>";
            var html = "<html><head>" + styles + "</head><body style=\"background-color: #F8F7F4;\"><div style=\"padding: 15px;\">";
            var beschreibungPageModel = new BeschreibungPageModel();
            this.Model = beschreibungPageModel;

            var thema = BueffelnHelper.GetService<IThemaAccess>(true).GetThema();
            html += BueffelnHelper.GetService<IBbCodeConverter>(true).ConvertBBCodeToHtml(thema.Beschreibung);
            html += "<br/><br/>";

            html += "Copyright Hinweis:<br/>";
            html += BueffelnHelper.GetService<IBbCodeConverter>(true).ConvertBBCodeToHtml(thema.Copyright);
            html += "<br/>";

            html += "v." + BueffelnHelper.GetService<IAppVersionHandler>(true).GetVersionFromConfig();

            html += "</div></body></html>";
            // Html is assigned only once the whole document is finished.
            this.Model.Html = html;
        }

        public BeschreibungPageModel Model { get; private set; }
    }
}
