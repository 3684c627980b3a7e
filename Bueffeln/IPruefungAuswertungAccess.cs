/*
 * Declares loading the PruefungAuswertung, saving one together with its Pruefung question keys,
 * and deleting all.
 */
using Bueffeln.Dtos.Database;
using System.Collections.Generic;

namespace Bueffeln
{
    public interface IPruefungAuswertungAccess
    {
        PruefungAuswertung Load();
        void Save(PruefungAuswertung pruefungAuswertung, List<Frage_Key> pruefungsfragen);
        void DeleteAll();
    }
}
