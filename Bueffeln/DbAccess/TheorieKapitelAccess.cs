/*
 * Keeps the TheorieKapitel table in step with the web service and reads the theory chapters of a
 * topic. Insert, update and delete follow the same pattern as the other sync access classes:
 * upsert, load-merge-write by obj_id, and delete by id. Wrong types and update errors are reported
 * rather than thrown. Reads map TheorieKapitel rows onto the Kapitel type.
 */
using System;
using Bueffeln.Dtos.Database;
using System.Collections.Generic;
using System.Linq;

namespace Bueffeln.DbAccess
{
    public class TheorieKapitelAccess : AccessBase, ITheorieKapitelAccess, IFragenkatalogUpdateAccessBase
    {
        public void DeleteFromWebService(string objId)
        {
            try
            {
                DbExecute("DELETE FROM TheorieKapitel WHERE obj_id = ?", objId);
            }
            catch (Exception ex)
            {
                // Nicht alles kann gelöscht werden, wenn es von anderen Objekten genutzt wird
            }

            // This runs even when the raw delete above threw, since that exception is caught and
            // dropped.
            DbDelete<TheorieKapitel>(objId);
        }

        public void InsertFromWebService(object obj)
        {
            var newObj = obj as TheorieKapitel;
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
            var newObj = obj as TheorieKapitel;
            if (newObj != null)
            {
                try
                {
                    // The stored chapter is loaded by the received obj_id and becomes the merge
                    // target; any failure here is reported with the chapter and topic ids, and the
                    // update is skipped.
                    var databaseObj = DbGet<TheorieKapitel>(newObj.obj_id);

                    IWebServiceObjectMerger wsm = BueffelnHelper.GetService<IWebServiceObjectMerger>();
                    wsm.UpdateDbObjectFromWsObject(databaseObj, newObj);
                    DbUpdate(databaseObj);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.ReportBackgroundException(ex, false, "TheorieKapitelAccess.UpdateFromWebService Fehler", "TheorieKapitel -> ID:" + newObj.obj_id + " ThemaID:" + newObj.thema_id);
                }
            }
            else
            {
                ExceptionHandler.ReportBackgroundException(new InvalidCastException(GetType().Name + " - UpdateFromWebService - Incorrect Type"));
            }
        }     


        public List<Kapitel> GetTheorieKapitelList(string themaId)
        {
            string query = "SELECT * FROM TheorieKapitel WHERE thema_id = ? ORDER BY Nr";
            // Rows are read into Kapitel objects, so their obj_id is a TheorieKapitel id, which
            // TheorieAccess.GetAnzahlTheorieItems(Kapitel) and
            // TheorieScoreAccess.CalculateScore(Kapitel) match against TheorieKapitelID.
            return DbQuery<Kapitel>(query, themaId).ToList();
        }

        public Kapitel GetTheorieKapitel(string kapitelId)
        {
            string query = "SELECT * FROM TheorieKapitel WHERE obj_id = ?";

            // Returns null when the id is unknown.
            return DbQuery<Kapitel>(query, kapitelId).FirstOrDefault();
        }
    }
}
