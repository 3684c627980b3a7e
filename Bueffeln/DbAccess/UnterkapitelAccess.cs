/*
 * Reads and syncs the subchapters stored in Unterkapitel, which belong to Kapitel rows through
 * kapitel_id. The lookups list, count or fetch the subchapters of one chapter, and one count spans
 * a whole topic by joining through Kapitel. Sync follows the upsert and load-merge-write pattern
 * of the other access classes, but deletion goes through DbDelete alone.
 */
using Bueffeln.Dtos.Database;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bueffeln.DbAccess
{
    public class UnterkapitelAccess : AccessBase, IUnterkapitelAccess, IFragenkatalogUpdateAccessBase
    {
        public List<Unterkapitel> GetUnterkapitelList(string kapitel_id)
        {
            String query = "SELECT * FROM Unterkapitel WHERE kapitel_id = ? ORDER BY Nr";
            // Returns the subchapters of one chapter ordered by Nr; an unknown chapter id gives an
            // empty list.
            return DbQuery<Unterkapitel>(query, kapitel_id).ToList();
        }

        public int GetAnzahlUnterkapitel(string kapitel_id)
        {
            String query = "SELECT count(*) FROM Unterkapitel WHERE kapitel_id = ?";
            // Counts rows only, so a chapter without subchapters gives 0.
            return DbExecuteScalar<int>(query, kapitel_id);
        }

        public Unterkapitel GetUnterkapitel(string unterkapitel_id)
        {
            String query = "SELECT * FROM Unterkapitel WHERE obj_id = ?";

            // Returns null when no subchapter has this id.
            return DbQuery<Unterkapitel>(query, unterkapitel_id).FirstOrDefault();
        }

        public void InsertFromWebService(object obj)
        {
            var newObj = obj as Unterkapitel;
            if (newObj != null)
            {
                DbInsertOrReplace(newObj);
            }
            else
            {
                ExceptionHandler.ReportBackgroundException(new InvalidCastException(GetType().Name + " - InsertFromWebService - Incorrect Type"));
            }
        }

        public void UpdateFromWebService<T>(T obj)
        {
            var newObj = obj as Unterkapitel;
            if (newObj != null)
            {
                try
                {
                    // Failures while loading, merging or writing are reported with the subchapter
                    // and parent chapter ids and are not rethrown.
                    var databaseObj = DbGet<Unterkapitel>(newObj.obj_id);

                    IWebServiceObjectMerger wsm = BueffelnHelper.GetService<IWebServiceObjectMerger>();
                    wsm.UpdateDbObjectFromWsObject(databaseObj, newObj);
                    DbUpdate(databaseObj);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.ReportBackgroundException(ex, false, "UnterkapitelAccess.UpdateFromWebService Fehler", "Unterkapitel -> ID:" + newObj.obj_id + " KapitelID:" + newObj.kapitel_id);
                }
            }
            else
            {
                ExceptionHandler.ReportBackgroundException(new InvalidCastException(GetType().Name + " - UpdateFromWebService - Incorrect Type"));
            }
        }

        public void DeleteFromWebService(string objId)
        {
            // Unlike the theory classes, there is no raw SQL delete before this call.
            DbDelete<Unterkapitel>(objId);
        }

        public int GetAnzahlAlleUnterkapitel(string themaId)
        {
            // The inner join counts only subchapters whose kapitel_id names a Kapitel of this
            // topic, so subchapters pointing at a missing chapter are left out.
            string query = @"SELECT COUNT(u.obj_id) 
FROM Kapitel k
INNER JOIN Unterkapitel u ON k.obj_id = u.kapitel_id
WHERE k.thema_id = ?";

            int count = DbExecuteScalar<int>(query, themaId);

            return count;
        }
    }
}
