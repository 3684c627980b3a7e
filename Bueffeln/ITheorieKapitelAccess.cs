/*
 * Lists Theorie Kapitel by Thema id and fetches one by Kapitel id, on top of
 * IFragenkatalogUpdateAccessBase.
 */
using Bueffeln.Dtos.Database;
using System.Collections.Generic;

namespace Bueffeln
{
    public interface ITheorieKapitelAccess : IFragenkatalogUpdateAccessBase
    {
        List<Kapitel> GetTheorieKapitelList(string themaId);
        Kapitel GetTheorieKapitel(string kapitelId);
    }
}
