/*
 * Looks up Datei rows and applies web-service sync changes to them, much like the picture access
 * but without a video parent. Each sync change resolves the owning question through GetFrageId and
 * marks it as updated through IFrageAccess. Lookups by parent match the id against the question,
 * answer and theory columns.
 */
using System;
using System.Linq;
using Bueffeln.Dtos.Database;

namespace Bueffeln.DbAccess
{
    public class DateiAccess : AccessBase, IDateiAccess, IFragenkatalogUpdateAccessBase
    {
        public Datei GetDatei(string parentObjId, string filename)
        {
            // parentObjId is bound three times, and the filename comparison ignores case. Returns
            // the first match, or null.
            return DbQuery<Datei>("SELECT * FROM Datei WHERE (frage_id = ? OR antwort_id = ? OR theorie_id = ?) AND Filename = ? COLLATE NOCASE",
            parentObjId, parentObjId, parentObjId, filename).FirstOrDefault();
        }

        public Datei GetDatei(string obj_id)
        {
            return DbQuery<Datei>("SELECT * FROM Datei WHERE obj_id = ?", obj_id).FirstOrDefault();
        }

        public void InsertFromWebService(object obj)
        {
            if (obj is Datei datei)
            {
                // The row is stored before GetFrageId runs, because the lookup reads the file's
                // own row.
                DbInsertOrReplace(datei);
                BueffelnHelper.GetService<IFrageAccess>().SetFrageAktualisiertAm(GetFrageId(datei.obj_id));
            }
            else
            {
                ExceptionHandler.ReportBackgroundException(new InvalidCastException(this.GetType().Name + " - InsertFromWebService - Incorrect Type"), "");
            }
        } 

        public void UpdateFromWebService<T>(T obj)
        {
            if (obj is Datei updDatei)
            {
                try
                {
                    Datei existingDatei = DbGet<Datei>(updDatei.obj_id);
                    BueffelnHelper.GetService<IWebServiceObjectMerger>().UpdateDbObjectFromWsObject(existingDatei, updDatei);
                    // The question is resolved from the stored row, before the merged values are
                    // written back.
                    BueffelnHelper.GetService<IFrageAccess>().SetFrageAktualisiertAm(GetFrageId(updDatei.obj_id));
                    DbUpdate(existingDatei);
                }
                catch (Exception e)
                {
                    ExceptionHandler.ReportBackgroundException(e, false, "DateiAccess.UpdateFromWebService Fehler", "Datei -> ID:" + updDatei.obj_id + " Dateiname:" + updDatei.Filename + " FrageID:" + updDatei.frage_id + " AntwortID:" + updDatei.antwort_id);
                }
            }
            else
            {
                ExceptionHandler.ReportBackgroundException(new InvalidCastException(this.GetType().Name + " - UpdateFromWebService - Incorrect Type"), "");
            }
        }

        public void DeleteFromWebService(string objId)
        {
            // Looked up before the delete, while the row is still there.
            BueffelnHelper.GetService<IFrageAccess>().SetFrageAktualisiertAm(GetFrageId(objId));
            DbDelete<Datei>(objId);
        }

        string GetFrageId(string datei_id)
        {
            // Resolves the question from the file's own frage_id, or else from its answer's. Files
            // with neither column set, such as files belonging only to a theory, are filtered out
            // and give null, which is then passed to SetFrageAktualisiertAm.
            return DbExecuteScalar<string>(
                "SELECT COALESCE(d.frage_id, a.frage_id) FROM Datei d LEFT JOIN Antwort a ON a.obj_id = d.antwort_id WHERE (d.frage_id IS NOT NULL OR d.antwort_id IS NOT NULL) AND d.obj_id = ?", datei_id);
        }

        public int GetAnzahlAlleDateien(string themaId)
        {
            // Counts the files whose question, answer or theory lies in the theme, and each of the
            // three subqueries takes the same themaId. For example, a file with only theorie_id
            // set is counted when that theory's thema_id equals themaId.
            return DbExecuteScalar<int>(
                @"SELECT COUNT(d.obj_id)
FROM Datei d
LEFT JOIN
(
    SELECT f.obj_id as frage_id
    FROM thema t
    INNER JOIN frage f on f.thema_id = t.obj_id   
    WHERE t.obj_id = ?
) ids_f ON ids_f.frage_id = d.frage_id
LEFT JOIN 
(
  SELECT a.obj_id AS antwort_id
    FROM thema t
    INNER JOIN frage f on f.thema_id = t.obj_id
    INNER JOIN antwort a on a.frage_id = f.obj_id
    WHERE t.obj_id = ?
) ids_a ON ids_a.antwort_id = d.antwort_id
LEFT JOIN 
(
  SELECT th.obj_id AS theorie_id
    FROM thema t
    INNER JOIN theorie th on th.thema_id = t.obj_id
    WHERE t.obj_id = ?
) ids_th ON ids_th.theorie_id = d.theorie_id
WHERE ids_f.frage_id IS NOT NULL OR ids_a.antwort_id IS NOT NULL OR ids_th.theorie_id IS NOT NULL", themaId, themaId, themaId);
        }
    }
}
