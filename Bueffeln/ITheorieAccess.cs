/*
 * Counts and lists Theorie items by Thema id or Kapitel, filters lists by Kapitel and Unterkapitel
 * ids, and fetches one item by id. It also inherits IFragenkatalogUpdateAccessBase.
 */
using Bueffeln.Dtos.Database;
using System.Collections.Generic;

namespace Bueffeln
{
    public interface ITheorieAccess : IFragenkatalogUpdateAccessBase
    {
        int GetAnzahlTheorieItems(string themaId);
        int GetAnzahlTheorieItems(Kapitel kapitel);
        List<Theorie> GetTheorieList(string themaId);
        List<Theorie> GetTheorieList(string themaId, string kapitelID, string UnterkapitelID);
        Theorie GetTheorieItem(string theorieId);
    }
}
