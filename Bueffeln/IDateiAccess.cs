/*
 * Declares Datei lookups by parent id and filename or by object id, plus a per-thema count.
 */
using Bueffeln.Dtos.Database;

namespace Bueffeln
{
    public interface IDateiAccess : IFragenkatalogUpdateAccessBase
    {
        Datei GetDatei(string parentObjId, string filename);
        Datei GetDatei(string obj_id);
        int GetAnzahlAlleDateien(string themaId);
    }
}
