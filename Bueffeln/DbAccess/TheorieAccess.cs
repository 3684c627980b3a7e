/*
 * Reads and maintains theory entries in the local Theorie table, both for syncing from the web
 * service and for screens that list and count them. Insert upserts the received object. Update
 * loads the stored row by obj_id, merges the received fields into it through the shared merger
 * service and writes it back. Delete removes the row by id. Wrong argument types and update
 * failures are reported through ExceptionHandler instead of being thrown, so one bad record does
 * not stop a sync run, and the count overloads supply the totals for the percentages in
 * TheorieScoreAccess.
 */
using System;
using Bueffeln.Dtos.Database;
using System.Collections.Generic;
using System.Linq;

namespace Bueffeln.DbAccess
{
    public class TheorieAccess : AccessBase, ITheorieAccess, IFragenkatalogUpdateAccessBase
    {
        public void DeleteFromWebService(string objId)
        {
            try
            {
                DbExecute("DELETE FROM Theorie WHERE obj_id = ?", objId);
            }
            catch (Exception ex)
            {
                // Nicht alles kann gelöscht werden, wenn es von anderen Objekten genutzt wird
            }

            // Both the raw SQL delete and this call run for the same id, because an exception from
            // the first is caught and dropped before this line.
            DbDelete<Theorie>(objId);
        }

        public void InsertFromWebService(object obj)
        {
            var newObj = obj as Theorie;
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
            var newObj = obj as Theorie;
            if (newObj != null)
            {
                try
                {
                    // The stored row is the merge target, so fields the merger does not copy keep
                    // their local values; load, merge and update share one catch, which reports
                    // the id and thema_id and returns without rethrowing.
                    var databaseObj = DbGet<Theorie>(newObj.obj_id);

                    IWebServiceObjectMerger wsm = BueffelnHelper.GetService<IWebServiceObjectMerger>();
                    wsm.UpdateDbObjectFromWsObject(databaseObj, newObj);
                    DbUpdate(databaseObj);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.ReportBackgroundException(ex, false, "TheorieAccess.UpdateFromWebService Fehler", "Theorie -> ID:"+newObj.obj_id + " ThemaID:"+ newObj.thema_id);
                }
            }
            else
            {
                ExceptionHandler.ReportBackgroundException(new InvalidCastException(GetType().Name + " - UpdateFromWebService - Incorrect Type"));
            }
        }

        
        public int GetAnzahlTheorieItems(string themaId)
        {
            String query = "SELECT COUNT(*) AS TheorieCount FROM Theorie WHERE thema_id = ?";
            return DbExecuteScalar<int>(query, themaId);
        }
        

        /// <summary>
        /// The chapter's obj_id is matched against TheorieKapitelID, so the Kapitel passed in must
        /// carry a theory chapter id, as the ones returned by TheorieKapitelAccess do.
        /// </summary>
        public int GetAnzahlTheorieItems(Kapitel kapitel)
        {
            String query = "SELECT COUNT(*) AS TheorieCount FROM Theorie WHERE TheorieKapitelID = ?";
            return DbExecuteScalar<int>(query, kapitel.obj_id);
        }

       
        public List<Theorie> GetTheorieList(string themaId)
        {
            // The left joins keep theory items whose chapter or subchapter row is missing; they
            // are there only to sort by chapter Nr, then subchapter Nr, then the item's own Nr,
            // and only Theorie columns are selected.
            string query = "SELECT Theorie.obj_id, Theorie.thema_id, Theorie.TheorieKapitelID, Theorie.TheorieUnterkapitelID, Theorie.Nr, Theorie.Bezeichnung, Theorie.Text FROM Theorie LEFT JOIN TheorieKapitel ON Theorie.TheorieKapitelID = TheorieKapitel.obj_id LEFT JOIN TheorieUnterkapitel ON Theorie.TheorieUnterkapitelID = TheorieUnterkapitel.obj_id WHERE Theorie.thema_id = ? ORDER BY TheorieKapitel.Nr, TheorieUnterkapitel.Nr, Theorie.Nr";
            return DbQuery<Theorie>(query, themaId).ToList();
        }

        public Theorie GetTheorieItem(string theorieId)
        {
            string query = "SELECT * FROM Theorie WHERE obj_id = ?";
            // Returns null when no row has this id.
            return DbQuery<Theorie>(query, theorieId).FirstOrDefault();
        }

        public List<Theorie> GetTheorieList(string themaId, string kapitelID, string UnterkapitelID)
        {
            // All three ids must match exactly, so this returns the items of one subchapter,
            // ordered by Nr.
            string query = "SELECT * FROM Theorie WHERE thema_id = ? AND TheorieKapitelID = ? AND TheorieUnterkapitelID = ? ORDER BY Nr";
            return DbQuery<Theorie>(query, themaId, kapitelID, UnterkapitelID).ToList();
        }

    }
}
