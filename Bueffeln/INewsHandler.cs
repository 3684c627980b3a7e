/*
 * Declares fetching news asynchronously as a WebServiceNewsResult.
 */
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Webservice;

using System.Threading.Tasks;

namespace Bueffeln
{
    public interface INewsHandler
    {
        Task<WebServiceNewsResult> GetNewsAsync();
    }
}
