/*
 * Looks up videos attached to questions, answers or theory items, and keeps the Video table in
 * step with the web service. Sync uses the same upsert, load-merge-write and delete-by-id pattern
 * as the other access classes, reporting wrong types and update errors instead of throwing them. A
 * topic-wide count gathers the question, answer and theory ids of one topic and counts the videos
 * linked to any of them.
 */
using System;
using Bueffeln.Dtos.Database;
using System.Linq;

namespace Bueffeln.DbAccess
{
    public class VideoAccess : AccessBase, IVideoAccess, IFragenkatalogUpdateAccessBase
    {
        public Video GetVideo(string parentObjId, string filename)
        {
            // The parent id fills all three placeholders, so it may be a question, answer or
            // theory id; a file matches either by the exact Filename of the joined Datei or by a
            // Name starting with filename (for example, "intro" matches "intro.mp4"). A % or _ in
            // filename acts as a LIKE wildcard, and only the first hit is returned.
            return DbQuery<Video>(@"SELECT v.* FROM Video v INNER JOIN Datei d ON v.datei_id = d.obj_id WHERE (v.frage_id = ? OR v.antwort_id = ? OR v.theorie_id = ?) AND (d.Filename = ? OR v.Name LIKE ?) COLLATE NOCASE",
            parentObjId, parentObjId, parentObjId, filename, filename + "%").FirstOrDefault();
        }
        
        public Video GetVideo(string objId)
        {
            // Returns null when no video has this id.
            return DbQuery<Video>("SELECT * FROM Video WHERE obj_id = ?", objId).FirstOrDefault();
        }


        public void InsertFromWebService(object obj)
        {
            var newObj = obj as Video;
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
            var newObj = obj as Video;
            if (newObj != null)
            {
                try
                {
                    // Any failure in the load, merge or write is reported with the video, question
                    // and answer ids, and nothing is rethrown.
                    var databaseObj = DbGet<Video>(newObj.obj_id);

                    IWebServiceObjectMerger wsm = BueffelnHelper.GetService<IWebServiceObjectMerger>();
                    wsm.UpdateDbObjectFromWsObject(databaseObj, newObj);
                    DbUpdate(databaseObj);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.ReportBackgroundException(ex, false, "VideoAccess.UpdateFromWebService Fehler", "Video -> ID:" + newObj.obj_id + " FrageID:" + newObj.frage_id + " AntwortID"+newObj.antwort_id);
                }
            }
            else
            {
                ExceptionHandler.ReportBackgroundException(new InvalidCastException(GetType().Name + " - UpdateFromWebService - Incorrect Type"));
            }
        }

        public void DeleteFromWebService(string objId)
        {
            DbDelete<Video>(objId);
        }

        private string GetFrageId(string video_id)
        {
            // Gives the video's own frage_id or, when that is null, the frage_id of the answer the
            // video belongs to.
            string query = "SELECT COALESCE(v.frage_id, a.frage_id) FROM Video v LEFT JOIN Antwort a ON a.obj_id = v.antwort_id WHERE v.obj_id = ?";

            return DbExecuteScalar<string>(query, video_id);
        }



        public int GetAnzahlAlleVideos(string themaId)
        {
            // Each subquery lists the ids of one kind of parent within the topic; the left joins
            // keep every video, and the WHERE keeps those linked to at least one of them.
            var query = @"SELECT COUNT(v.obj_id)
FROM Video v
LEFT JOIN
(
    SELECT f.obj_id as frage_id
    FROM thema t
    INNER JOIN frage f on f.thema_id = t.obj_id   
    WHERE t.obj_id = ?
) ids_f ON ids_f.frage_id = v.frage_id
LEFT JOIN 
(
  SELECT a.obj_id AS antwort_id
    FROM thema t
    INNER JOIN frage f on f.thema_id = t.obj_id
    INNER JOIN antwort a on a.frage_id = f.obj_id
    WHERE t.obj_id = ?
) ids_a ON ids_a.antwort_id = v.antwort_id
LEFT JOIN 
(
  SELECT th.obj_id AS theorie_id
    FROM thema t
    INNER JOIN theorie th on th.thema_id = t.obj_id
    WHERE t.obj_id = ?
) ids_th ON ids_th.theorie_id = v.theorie_id
WHERE ids_f.frage_id IS NOT NULL OR ids_a.antwort_id IS NOT NULL OR ids_th.theorie_id IS NOT NULL";

            // The topic id is passed three times, once for each subquery's placeholder.
            return DbExecuteScalar<int>(query, themaId, themaId, themaId);
        }

        
    }
}
