/*
 * Reads the answers for a question and applies web-service sync changes to the Antwort table. Each
 * insert, update and delete also marks the owning question as updated through
 * IFrageAccess.SetFrageAktualisiertAm. The question id comes from the incoming object, or from the
 * stored row when deleting. Objects of the wrong type are reported as background exceptions, not
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bueffeln.Dtos.Database;

namespace Bueffeln.DbAccess
{
    public class AntwortAccess : AccessBase, IAntwortAccess, IFragenkatalogUpdateAccessBase
    {
        public List<Antwort> LoadAntworten(Frage frage)
        {
            // ORDER BY RANDOM() returns the answers in a new shuffled order on every call.
            return DbQuery<Antwort>("SELECT * FROM Antwort WHERE frage_id = ? ORDER BY RANDOM()", frage.obj_id).ToList();
        }

        public void InsertFromWebService(object obj)
        {
            if (obj is Antwort antwort)
            {
                DbInsertOrReplace(antwort);
                BueffelnHelper.GetService<IFrageAccess>().SetFrageAktualisiertAm(antwort.frage_id);
            }
            else
            {
                ExceptionHandler.ReportBackgroundException(new InvalidCastException(this.GetType().Name + " - InsertFromWebService - Incorrect Type"), "");
            }
        }

        public void UpdateFromWebService<T>(T obj)
        {
            if (obj is Antwort updAntwort)
            {
                try
                {
                    // DbGet throws when obj_id is not stored. That error, and any merge or update
                    // error, is caught and reported with the ids, so the method still returns
                    // normally.
                    Antwort existingAntwort = DbGet<Antwort>(updAntwort.obj_id);
                    BueffelnHelper.GetService<IWebServiceObjectMerger>().UpdateDbObjectFromWsObject(existingAntwort, updAntwort);
                    BueffelnHelper.GetService<IFrageAccess>().SetFrageAktualisiertAm(updAntwort.frage_id);
                    DbUpdate(existingAntwort);
                }
                catch(Exception e)
                {
                    ExceptionHandler.ReportBackgroundException(e, false, "AntwortAccess.UpdateFromWebService Fehler", "Antwort -> ID:" + updAntwort.obj_id + " FrageID:" + updAntwort.frage_id);
                }
            }
            else
            {
                ExceptionHandler.ReportBackgroundException(new InvalidCastException(this.GetType().Name + " - UpdateFromWebService - Incorrect Type"), "");
            }
        }

        public void DeleteFromWebService(string objId)
        {
            // The question id is read before the delete, because GetFrageId looks it up in the
            // Antwort row itself; after the delete it would return null.
            BueffelnHelper.GetService<IFrageAccess>().SetFrageAktualisiertAm(GetFrageId(objId));
            DbDelete<Antwort>(objId);
        }


        string GetFrageId(string antwort_id)
        {
            return DbExecuteScalar<string>("SELECT frage_id FROM Antwort WHERE obj_id = ?", antwort_id);
        }

        public int GetAnzahlAlleAntworten(string themaId)
        {
            // Counts the answers of all questions in the theme through inner joins, so answers
            // whose question is not stored are not counted.
            return DbExecuteScalar<int>(
            @"SELECT COUNT(a.obj_id) 
FROM Thema t
INNER JOIN Frage f on f.thema_id = t.obj_id
INNER JOIN Antwort a on a.frage_id = f.obj_id
WHERE t.obj_id = ? ", themaId);
        }
    }
}
