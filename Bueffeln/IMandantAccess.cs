/*
 * Declares looking up a Mandant by parent id and filename, plus web service updates.
 */
using Bueffeln.Dtos.Database;

namespace Bueffeln
{
    public interface IMandantAccess : IFragenkatalogUpdateAccessBase
    {
        Mandant GetMandant(string parentObjId, string filename);
    }
}
