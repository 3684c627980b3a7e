/*
 * Decides per Thema whether Werbung shows and which Werbelink to use, keeps an ad-size flag, and
 * loads Werbelinks asynchronously.
 */
using Bueffeln.Dtos.Database;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Bueffeln
{
    public interface IWerbelinkHandler
    {
        bool GetShowAdSize();
        void SetShowAdSize(bool showAdSize);
        bool ShowWerbung(Thema thema);
        Werbelink GetWerbelink(Thema thema);
        Task LoadWerbelinksAsync();
    }
}
