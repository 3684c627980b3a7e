/*
 * Extends IFragenkatalogUpdateAccessBase with Thema lookups, state checks, image loading,
 * motivation tracking and deletion. Most members take a Thema id string; SetBereitsMotiviert and
 * ThemaKostenlos take a Thema object instead.
 */
using Bueffeln.Dtos.Database;
using System.Collections.Generic;
using System;
using Xamarin.Forms;

namespace Bueffeln
{
    public interface IThemaAccess : IFragenkatalogUpdateAccessBase
    {
        Thema GetThemaDependencyService();
        /// <summary>
        /// allowToAutoSetAktivesThemaId defaults to false, so a bare GetThema() call passes false.
        /// </summary>
        Thema GetThema(bool allowToAutoSetAktivesThemaId = false);

        void ResetThema();
        Thema GetThema(string themaId);
        bool HasThema();
        void SetLastUpdate(DateTime lastUpdate);
        List<Thema> GetThemenList();
        bool IsDbDownloaded(string themaId);

        void SetBereitsMotiviert(Thema thema, double percent);

        bool ShowThemenAuswahlView();
        bool HasOneThema();

        bool HasThemaScores(string themaId);
        bool HasThemaNewVersionAfterUpdate(List<string> newThemenIds);

        /// <summary>
        /// The three image loaders each return a Xamarin.Forms ImageSource for a Thema id.
        /// </summary>
        ImageSource LoadThemaIcon(string themaId);
        ImageSource LoadThemaBanner1(string themaId);
        ImageSource LoadThemaBanner2(string themaId);

        List<Tuple<string, string>> GetAllInAppIds();
        bool AllowFrageMerkenInPruefungsmodus(string themaId);

        /// <summary>
        /// deleteUserContent defaults to true, so a call that omits it passes true; the bool result
        /// reports the outcome.
        /// </summary>
        bool DeleteFragenkatalog(string thema_id, bool deleteUserContent = true);

        bool IsAnyThemaDownloaded();
        /// <summary>
        /// The thema parameter defaults to null, so it can be called with no argument.
        /// </summary>
        bool ThemaKostenlos(Thema thema = null);
        bool DeleteThema(string themaId);
    }
}
