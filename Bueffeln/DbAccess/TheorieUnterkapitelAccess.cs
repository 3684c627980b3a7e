/*
 * Syncs theory subchapters from the web service into TheorieUnterkapitel and lists them by topic
 * and parent chapter. It follows the same upsert, load-merge-write and delete-by-id pattern as the
 * other theory access classes, reporting wrong types and update errors instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bueffeln.Dtos.Database;
using Bueffeln.Interfaces;

namespace Bueffeln.DbAccess
{
    public class TheorieUnterkapitelAccess : AccessBase, ITheorieUnterkapitelAccess, IFragenkatalogUpdateAccessBase
    {
        public void DeleteFromWebService(string objId)
        {
            try
            {
                DbExecute("DELETE FROM TheorieUnterkapitel WHERE obj_id = ?", objId);
            }
            catch (Exception ex)
            {
                // Nicht alles kann gelöscht werden, wenn es von anderen Objekten genutzt wird
            }

            // This call is attempted whatever the raw delete above did, since that exception is
            // swallowed.
            DbDelete<TheorieUnterkapitel>(objId);
        }

        public void InsertFromWebService(object obj)
        {
            // An argument that is not a TheorieUnterkapitel becomes null here and is only
            // reported, so the sync carries on.
            var newObj = obj as TheorieUnterkapitel;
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
            var newObj = obj as TheorieUnterkapitel;
            if (newObj != null)
            {
                try
                {
                    // The merge writes the received fields onto the stored subchapter; if the
                    // load, merge or update throws, the error is reported with the subchapter and
                    // topic ids and nothing is rethrown.
                    var databaseObj = DbGet<TheorieUnterkapitel>(newObj.obj_id);

                    IWebServiceObjectMerger wsm = BueffelnHelper.GetService<IWebServiceObjectMerger>();
                    wsm.UpdateDbObjectFromWsObject(databaseObj, newObj);
                    DbUpdate(databaseObj);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.ReportBackgroundException(ex, false, "TheorieUnterkapitelAccess.UpdateFromWebService Fehler", "TheorieUnterkapitel -> ID:" + newObj.obj_id + " ThemaID:" + newObj.thema_id);
                }
            }
            else
            {
                ExceptionHandler.ReportBackgroundException(new InvalidCastException(GetType().Name + " - UpdateFromWebService - Incorrect Type"));
            }
        }

        public List<TheorieUnterkapitel> GetTheorieUnterkapitelList(string themaId, string theorieKapitel)
        {
            // Oberkapitel holds the parent theory chapter's id; it and thema_id must both match,
            // and results come back in Nr order.
            string query = "SELECT * FROM TheorieUnterkapitel WHERE thema_id = ? AND Oberkapitel = ? ORDER BY Nr";

            return DbQuery<TheorieUnterkapitel>(query, themaId, theorieKapitel).ToList();
        }
    }
}
