using Bueffeln.Interfaces;
using Bueffeln.Dtos;
using System.Linq;
using System.Threading.Tasks;
using Bueffeln.Dtos.Webservice;

namespace Bueffeln.Logic
{
    public class NewsHandler : INewsHandler
    {
        /// <summary>
        /// Returns the news entry with the highest Nr for the current topic and store.
        /// </summary>
        public async Task<WebServiceNewsResult> GetNewsAsync()
        {
            var thema = BueffelnHelper.GetService<IThemaAccess>().GetThema();
            var store = BueffelnHelper.GetService<IConfigurationHandler>().GetStoreName();
            var webserviceNews = await BueffelnHelper.GetService<IWebServiceAccess>().GetProfilAsync(store, thema.obj_id);
            // Max throws on an empty sequence, so an empty result from the web service returns
            // null before Max is reached.
            if (!webserviceNews.Any())
                return null;
            var maxNr = webserviceNews.Max(x => x.Nr);
            return webserviceNews
                .Where(x => x.Nr == maxNr)
                .FirstOrDefault();
        }
    }
}
