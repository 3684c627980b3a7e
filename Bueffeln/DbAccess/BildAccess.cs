/*
 * Looks up Bild rows and applies web-service sync changes to them. A picture can belong to a
 * question, an answer, a video or a theory. GetBild matches a parent id against each of these
 * columns. GetFrageId resolves the owning question through the answer or the video when frage_id
 * is empty. Each sync change marks that question as updated through IFrageAccess, and
 * GetAnzahlAlleBilder counts the pictures reachable from one theme.
 */
using System;
using System.Linq;
using Bueffeln.Dtos.Database;

namespace Bueffeln.DbAccess
{
    public class BildAccess : AccessBase, IBildAccess, IFragenkatalogUpdateAccessBase
    {
        public Bild GetBild(string parentObjId, string filename)
        {
            // The same id is bound four times, once for each parent column, and the filename is
            // compared without regard to case. Only the first match is returned, or null when
            // there is none.
            return DbQuery<Bild>("SELECT * FROM Bild WHERE (frage_id = ? OR antwort_id = ? OR video_id = ? OR theorie_id = ?) AND Filename = ? COLLATE NOCASE",
               parentObjId, parentObjId, parentObjId, parentObjId, filename).FirstOrDefault();
        }

        public Bild GetBildByFilename(string filename)
        {
            return DbQuery<Bild>("SELECT * FROM Bild WHERE Filename = ? COLLATE NOCASE", filename).FirstOrDefault();
        }

        public Bild GetBild(string obj_id)
        {
            return DbQuery<Bild>("SELECT * FROM Bild WHERE obj_id = ?", obj_id).FirstOrDefault();
        }

        public Bild GetVorschauBild(Video video)
        {
            // The match is by obj_id, so the result is null when vorschaubild_id is null or
            // matches no row.
            return DbQuery<Bild>("SELECT * FROM Bild WHERE obj_id = ?", video.vorschaubild_id).FirstOrDefault();
        }

        /// <summary>
        /// Inserted first so GetFrageId finds the question through the stored row.
        /// </summary>
        public void InsertFromWebService(object obj)
        {
            if (obj is Bild bild)
            {
                DbInsertOrReplace(bild);
                BueffelnHelper.GetService<IFrageAccess>().SetFrageAktualisiertAm(GetFrageId(bild.obj_id));
            }
            else
            {
                ExceptionHandler.ReportBackgroundException(new InvalidCastException(this.GetType().Name + " - InsertFromWebService - Incorrect Type"), "");
            }
        }

        public void UpdateFromWebService<T>(T obj)
        {
            if (obj is Bild updBild)
            {
                try
                {
                    Bild existingBild = DbGet<Bild>(updBild.obj_id);
                    BueffelnHelper.GetService<IWebServiceObjectMerger>().UpdateDbObjectFromWsObject(existingBild, updBild);
                    BueffelnHelper.GetService<IFrageAccess>().SetFrageAktualisiertAm(GetFrageId(updBild.obj_id));
                    DbUpdate(existingBild);
                }
                catch (Exception e)
                {
                    ExceptionHandler.ReportBackgroundException(e, false, "BildAccess.UpdateFromWebService Fehler", "Bild -> ID:" + updBild.obj_id + " FrageID:" + updBild.frage_id + " Filename:" + updBild.Filename);
                }
            }
            else
            {
                ExceptionHandler.ReportBackgroundException(new InvalidCastException(this.GetType().Name + " - UpdateFromWebService - Incorrect Type"), "");
            }
        }

        public void DeleteFromWebService(string objId)
        {
            // Looks up the question before deleting the row that the lookup depends on.
            BueffelnHelper.GetService<IFrageAccess>().SetFrageAktualisiertAm(GetFrageId(objId));
            DbDelete<Bild>(objId);
        }

        string GetFrageId(string bild_id)
        {
            // COALESCE takes the first non-null of three values: the picture's own frage_id, its
            // answer's frage_id and its video's frage_id. For example, a Bild with only antwort_id
            // set resolves to that Antwort's frage_id, while a Bild attached only to a theory
            // gives null.
            return DbExecuteScalar<string>(
                "SELECT COALESCE(b.frage_id, a.frage_id, v.frage_id) FROM Bild b LEFT JOIN Antwort a ON a.obj_id = b.antwort_id LEFT JOIN Video v ON v.obj_id = b.video_id WHERE b.obj_id = ?", bild_id);
        }

        public int GetAnzahlAlleBilder(string themaId)
        {
            // Each LEFT JOIN subquery lists the ids of one kind of parent in the theme, and the
            // same themaId is bound three times. A picture is counted when its question, answer or
            // theory id appears in one of these lists, so pictures attached only to a video are
            // not counted.
            return DbExecuteScalar<int>(
                @"SELECT COUNT(b.obj_id)
                FROM Bild b
                LEFT JOIN
                (
                    SELECT f.obj_id as frage_id
                    FROM thema t
                    INNER JOIN frage f on f.thema_id = t.obj_id   
                    WHERE t.obj_id = ?
                ) ids_f ON ids_f.frage_id = b.frage_id
                LEFT JOIN 
                (
                  SELECT a.obj_id AS antwort_id
                    FROM thema t
                    INNER JOIN frage f on f.thema_id = t.obj_id
                    INNER JOIN antwort a on a.frage_id = f.obj_id
                    WHERE t.obj_id = ?
                ) ids_a ON ids_a.antwort_id = b.antwort_id
                LEFT JOIN
                (
                    SELECT th.obj_id as theorie_id
                    FROM thema t
                    INNER JOIN theorie th on th.thema_id = t.obj_id   
                    WHERE t.obj_id = ?
                ) ids_th ON ids_th.theorie_id = b.theorie_id
                WHERE ids_f.frage_id IS NOT NULL OR ids_a.antwort_id IS NOT NULL OR ids_th.theorie_id IS NOT NULL", themaId, themaId, themaId);
        }
        
    }
}
