/*
 * Manages AntwortAuswahl rows: a shuffled lookup by answer, reading a single entry's hinweis, and
 * web-service sync. The question to mark as updated is not stored on the row; GetFrageId finds it
 * by joining AntwortAuswahl to its Antwort. Objects of the wrong type are reported rather than
 * thrown, and update failures are reported together with the ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bueffeln.Dtos.Database;

namespace Bueffeln.DbAccess
{
    public class AntwortAuswahlAccess : AccessBase, IAntwortAuswahlAccess, IFragenkatalogUpdateAccessBase
    {
        public List<AntwortAuswahl> GetAntwortAuswahl(string antwortId)
        {
            return DbQuery<AntwortAuswahl>("SELECT * FROM AntwortAuswahl WHERE antwort_id = ? ORDER BY RANDOM()", antwortId).ToList();
        }

        public string GetAntwortAuswahlById(string antwortAuswahlId)
        {
            // Returns only the hinweis column, not the object. It is null when no row has that
            // obj_id.
            return DbExecuteScalar<string>("SELECT hinweis FROM AntwortAuswahl WHERE obj_id = ?", antwortAuswahlId);
        }

        public void InsertFromWebService(object obj)
        {
            if (obj is AntwortAuswahl aa)
            {
                // The row is inserted before the lookup because GetFrageId joins through the
                // stored row. If the parent Antwort is not stored yet, the join finds nothing and
                // null is passed on.
                DbInsertOrReplace(aa);
                BueffelnHelper.GetService<IFrageAccess>().SetFrageAktualisiertAm(GetFrageId(aa.obj_id));
            }
            else
            {
                ExceptionHandler.ReportBackgroundException(new InvalidCastException(this.GetType().Name + " - InsertFromWebService - Incorrect Type"), "");
            }
        }

        public void UpdateFromWebService<T>(T obj)
        {
            if (obj is AntwortAuswahl updAntwortAuswahl)
            {
                try
                {
                    AntwortAuswahl existingAntwortAuswahl = DbGet<AntwortAuswahl>(updAntwortAuswahl.obj_id);
                    BueffelnHelper.GetService<IWebServiceObjectMerger>().UpdateDbObjectFromWsObject(existingAntwortAuswahl, updAntwortAuswahl);
                    // The lookup reads the already stored row and parent answer, not the incoming
                    // values.
                    BueffelnHelper.GetService<IFrageAccess>().SetFrageAktualisiertAm(GetFrageId(updAntwortAuswahl.obj_id));
                    DbUpdate(existingAntwortAuswahl);
                }
                catch (Exception e)
                {
                    ExceptionHandler.ReportBackgroundException(e, false, "AntwortAuswahlAccess.UpdateFromWebService Fehler", "AntwortAuswahl -> ID:" + updAntwortAuswahl.obj_id + " AntwortID:" + updAntwortAuswahl.antwort_id);
                }
            }
            else
            {
                ExceptionHandler.ReportBackgroundException(new InvalidCastException(this.GetType().Name + " - UpdateFromWebService - Incorrect Type"), "");
            }
        }

        public void DeleteFromWebService(string objId)
        {
            // The lookup runs before the delete, while the row still exists for the join.
            BueffelnHelper.GetService<IFrageAccess>().SetFrageAktualisiertAm(GetFrageId(objId));
            DbDelete<AntwortAuswahl>(objId);
        }

        string GetFrageId(string antwortAuswahl_id)
        {
            return DbExecuteScalar<string>(
                "SELECT a.frage_id FROM Antwort a INNER JOIN AntwortAuswahl aa ON a.obj_id = aa.antwort_id WHERE aa.obj_id = ?", antwortAuswahl_id);
        }

        public int GetAnzahlAlleAntwortAuswahl(string themaId)
        {
            // Counts the choices in the theme along the Thema, Frage, Antwort, AntwortAuswahl
            // chain of inner joins. A choice whose chain breaks anywhere is not counted.
            return DbExecuteScalar<int>(
            @"SELECT COUNT(aa.obj_id) 
FROM Thema t
INNER JOIN Frage f on f.thema_id = t.obj_id
INNER JOIN Antwort a on a.frage_id = f.obj_id
INNER JOIN AntwortAuswahl aa on aa.antwort_id = a.obj_id
WHERE t.obj_id = ? ", themaId);
        }
    }
}
