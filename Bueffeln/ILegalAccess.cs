/*
 * Declares loading the Datenschutz, Impressum and Agb Legal records.
 */
using Bueffeln.Dtos.Database;

namespace Bueffeln
{
    public interface ILegalAccess : IFragenkatalogUpdateAccessBase
    {
        Legal GetDatenschutz();
        Legal GetImpressum();
        Legal GetAgb();
    }
}
