using Bueffeln.Dtos.Database;
using Bueffeln.Logic;
using Bueffeln.Model;

namespace Bueffeln.ViewModel
{
    /// <summary>
    /// Loads Impressum, Datenschutz and AGB from the Legal rows of the catalogue as HTML pages; a
    /// row not yet synced gives an empty page.
    /// </summary>
    public class RechtlichesViewModel
    {
        public RechtlichesViewModel()
        {
            Model = new RechtlichesModel();
            var legalAccess = BueffelnHelper.GetService<ILegalAccess>(true);
            Model.ImpressumHtml = ToHtml(legalAccess.GetImpressum());
            Model.DatenschutzHtml = ToHtml(legalAccess.GetDatenschutz());
            Model.AgbHtml = ToHtml(legalAccess.GetAgb());
        }

        public RechtlichesModel Model { get; private set; }

        private string ToHtml(Legal legal)
        {
            var styles = BueffelnHelper.GetService<IEmbeddedResourceHandler>(true).LoadFrageStyleFromConfig() + BueffelnHelper.GetService<IFontHandler>(true).GetHtmlStyleForCustomFont();
            return "<html><head><style>" + styles + "</style></head><body><div style=\"padding: 15px;\">"
                + BueffelnHelper.GetService<IBbCodeConverter>(true).ConvertBBCodeToHtml(legal?.Text ?? string.Empty) + "</div></body></html>";
        }
    }
}
