/*
 * Declares reading AntwortAuswahl entries by antwort id, fetching a single one as a string by its
 * own id, and counting them per thema.
 */
using Bueffeln.Dtos.Database;
using System.Collections.Generic;

namespace Bueffeln
{
    public interface IAntwortAuswahlAccess : IFragenkatalogUpdateAccessBase
    {
        List<AntwortAuswahl> GetAntwortAuswahl(string antwortId);
        string GetAntwortAuswahlById(string antwortAuswahlId);
        int GetAnzahlAlleAntwortAuswahl(string themaId);
    }
}
