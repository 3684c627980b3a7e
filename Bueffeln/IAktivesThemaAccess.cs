/*
 * Declares listing, adding and deleting AktivesThema items, with deletion keyed by thema id.
 */
using System.Collections.Generic;

using Bueffeln.Dtos;

namespace Bueffeln
{
    public interface IAktivesThemaAccess
    {
        List<AktivesThema> GetAktiveThemen();
        void AddItem(AktivesThema item);
        void DeleteItem(string themaId);
    }
}
