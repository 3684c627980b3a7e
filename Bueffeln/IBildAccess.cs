/*
 * Declares Bild lookups by parent id and filename, by filename alone, by object id, or as the
 * preview of a Video, plus a per-thema count.
 */
using Bueffeln.Dtos.Database;

namespace Bueffeln
{
    public interface IBildAccess : IFragenkatalogUpdateAccessBase
    {
        Bild GetBild(string parentObjId, string filename);
        Bild GetBildByFilename(string filename);
        Bild GetBild(string obj_id);
        Bild GetVorschauBild(Video video);
        int GetAnzahlAlleBilder(string themaId);
    }
}
