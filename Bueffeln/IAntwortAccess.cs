/*
 * Declares loading the Antwort list of a Frage and counting all of them per thema.
 */
using System.Collections.Generic;

using Bueffeln.Dtos.Database;

namespace Bueffeln
{
    public interface IAntwortAccess : IFragenkatalogUpdateAccessBase
    {
        List<Antwort> LoadAntworten(Frage frage);
        int GetAnzahlAlleAntworten(string themaId);
    }
}
