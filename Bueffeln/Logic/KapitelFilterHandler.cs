/*
 * Supplies an empty chapter filter. The themaId overload ignores its argument and delegates, so
 * overriding the parameterless GetFilter changes both.
 */
using Bueffeln.Dtos.Database;
using Bueffeln.Interfaces;
using Bueffeln.Shared;

namespace Bueffeln.Logic
{
    public class KapitelFilterHandler : IKapitelFilterHandler
    {
        public virtual string GetFilter(string themaId="")
        {
            return GetFilter();
        }

        public virtual string GetFilter()
        {
            return "";
        }
    }
}
