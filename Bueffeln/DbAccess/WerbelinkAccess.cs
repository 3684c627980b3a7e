/*
 * Stores, clears and reads Werbelink rows, and reads them back by GebietId.
 */
using System.Collections.Generic;
using Bueffeln.Dtos.Database;
using Bueffeln.Interfaces;

namespace Bueffeln.DbAccess
{
    public class WerbelinkAccess : AccessBase, IWerbelinksAccess
    {
        public void InsertWerbelinks(List<Werbelink> werbelinkLists)
        {
            // An empty list writes nothing; items are upserted one at a time in list order.
            foreach (var item in werbelinkLists)
            {
                DbInsertOrReplace(item);
            }
        }

        public void DeleteAll()
        {
            DbDeleteAll<Werbelink>();
        }

        public List<Werbelink> GetWerbelink(string gebietId)
        {
            return DbQuery<Werbelink>("SELECT * FROM Werbelink WHERE GebietId = ?", gebietId);
        }
    }
}
