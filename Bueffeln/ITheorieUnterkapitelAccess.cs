/*
 * Lists TheorieUnterkapitel by Thema id and a Theorie Kapitel string, on top of
 * IFragenkatalogUpdateAccessBase.
 */
using Bueffeln.Dtos.Database;
using System.Collections.Generic;

namespace Bueffeln
{
    public interface ITheorieUnterkapitelAccess : IFragenkatalogUpdateAccessBase
    {
        List<TheorieUnterkapitel> GetTheorieUnterkapitelList(string themaId, string theorieKapitel);
    }
}
