/*
 * Reads one Gebiet row and applies catalogue-update inserts, updates and deletes for Gebiet rows.
 * Updates load the stored row, merge the web service object into it and write it back. Failures
 * and wrong types are reported rather than thrown, so an update run keeps going.
 */
using System;
using System.Linq;
using Bueffeln.Dtos.Database;
using Bueffeln.Interfaces;

namespace Bueffeln.DbAccess
{
    public class GebieteAccess : AccessBase, IGebieteAccess, IFragenkatalogUpdateAccessBase
    {
        #region "IGebieteAccess Implementation"

        /// <summary>
        /// FirstOrDefault yields the type's default when no row matches both values.
        /// </summary>
        public Gebiet GetGebiet(string obj_id, string filename)
        {
            // Both obj_id and filename must match. The filename is compared without regard to
            // case.
            return DbQuery<Gebiet>(
                "SELECT * FROM Gebiet WHERE (obj_id = ? ) AND Filename = ? COLLATE NOCASE"
                , obj_id, filename).FirstOrDefault();
        }

        public void InsertFromWebService(object obj)
        {
            if (obj is Gebiet gebiet)
            {
                // Insert-or-replace overwrites an existing row with the same key instead of
                // failing on the duplicate.
                DbInsertOrReplace<Gebiet>(gebiet);
            }
            else
            {
                ExceptionHandler.ReportBackgroundException(new InvalidCastException($"{this.GetType().Name} - InsertFromWebService - Incorrect Type"), "");
            }
        }

        public void UpdateFromWebService<T>(T obj)
        {
            if (obj is Gebiet updGebiet)
            {
                try
                {
                    // If no row exists for this obj_id, the error is caught and reported below,
                    // and the update for this Gebiet is skipped.
                    var existingGebiet = DbGet<Gebiet>(updGebiet.obj_id);
                    // Columns the merger leaves untouched keep their stored values.
                    BueffelnHelper.GetService<IWebServiceObjectMerger>().UpdateDbObjectFromWsObject(existingGebiet, updGebiet);
                    DbUpdate<Gebiet>(existingGebiet);
                }
                catch (Exception ex)
                {
                    // Not rethrown, so one failing Gebiet does not stop the rest of the update.
                    ExceptionHandler.ReportBackgroundException(ex, false, "GebieteAccess.UpdateFromWebService Fehler", "Gebiet -> ID:" + updGebiet.obj_id);
                }
            }
            else
            {
                ExceptionHandler.ReportBackgroundException(new InvalidCastException($"{this.GetType().Name} - UpdateFromWebService - Incorrect Type"), "");
            }
        }

        public void DeleteFromWebService(string objId)
        {
            // Only the Gebiet row is deleted; no related rows are removed first.
            DbDelete<Gebiet>(objId);
        }

        #endregion "IGebieteAccess Implementation"
    }
}
