/*
 * Reads, upserts and deletes AktivesThema rows through the shared AccessBase wrappers.
 */
using System.Collections.Generic;
using System.Linq;
using Bueffeln.Dtos;

namespace Bueffeln.DbAccess
{
    public class AktivesThemaAccess : AccessBase, IAktivesThemaAccess
    {
        public List<AktivesThema> GetAktiveThemen()
        {
            return DbQuery<AktivesThema>("SELECT * FROM AktivesThema").ToList();
        }

        public void AddItem(AktivesThema item)
        {
            DbInsertOrReplace(item);
        }

        public void DeleteItem(string themaId)
        {
            // Only thema_id is set on this object, because sqlite-net's Delete(obj) matches the
            // row by the object's mapped primary key.
            DbDelete(new AktivesThema() { thema_id = themaId });
        }

    }
}
