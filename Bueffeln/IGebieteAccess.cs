/*
 * Declares looking up a Gebiet by parent id and filename, plus web service updates.
 */
using Bueffeln.Dtos.Database;

namespace Bueffeln
{
    public interface IGebieteAccess : IFragenkatalogUpdateAccessBase
    {
        Gebiet GetGebiet(string parentObjId, string filename);
    }
}
