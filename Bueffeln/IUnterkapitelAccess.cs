/*
 * Lists and counts the Unterkapitel of one Kapitel, fetches one by id, and counts all Unterkapitel
 * of a Thema. It also inherits IFragenkatalogUpdateAccessBase.
 */
using Bueffeln.Dtos.Database;
using System.Collections.Generic;

namespace Bueffeln
{
    public interface IUnterkapitelAccess : IFragenkatalogUpdateAccessBase
    {
        List<Unterkapitel> GetUnterkapitelList(string kapitel_id);
        int GetAnzahlUnterkapitel(string kapitel_id);
        Unterkapitel GetUnterkapitel(string unterkapitel_id);
        int GetAnzahlAlleUnterkapitel(string themaId);
    }
}
