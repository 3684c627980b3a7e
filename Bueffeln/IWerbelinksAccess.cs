/*
 * Inserts Werbelink lists, deletes all of them, and lists those for one Gebiet id.
 */
using Bueffeln.Dtos.Database;
using System.Collections.Generic;

namespace Bueffeln
{
    public interface IWerbelinksAccess
    {
        void InsertWerbelinks(List<Werbelink> werbelinkList);
        void DeleteAll();
        List<Werbelink> GetWerbelink(string gebietId);
    }
}
