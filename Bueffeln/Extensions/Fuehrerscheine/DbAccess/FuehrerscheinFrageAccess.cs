/*
 * Loads the exam question pool. It takes the question subselect from IQueryAccess and joins it
 * with Video and Bild to flag questions that have a video or a picture, leaving out Fragentyp 2.
 */
using Bueffeln.DbAccess;
using Bueffeln.Extensions.Fuehrerscheine.Dtos;
using System.Collections.Generic;
using System.Linq;

namespace Bueffeln.Extensions.Fuehrerscheine.DbAccess
{
    public class FuehrerscheinFrageAccess : AccessBase, IFuehrerscheinFrageAccess
    {
        /// <summary>
        /// Alle Fragen des Themas und die entsprechenden Daten
        /// </summary>
        public List<Pruefungsfrage> GetFragenList()
        {
            var sqlFraThe = BueffelnHelper.GetService<IQueryAccess>().GetFrageSubselectThema(true, true);
            // DISTINCT collapses the duplicate rows the joins produce when a question has several
            // videos or pictures. ORDER BY RANDOM() returns the pool in random order.
            var sqlFuehrerscheinFra = $@"SELECT DISTINCT f.obj_id, f.Nr, f.Fragentext, f.punkte, f.IsGrundstoff, f.OrgId, CASE WHEN v.obj_id IS NULL THEN 0 ELSE 1 END AS IsVideo, CASE WHEN b.obj_id IS NULL THEN 0 ELSE 1 END AS IsBild 
FROM ({sqlFraThe}) f 
LEFT JOIN Video v ON f.obj_id = v.frage_id 
LEFT JOIN Bild b ON f.obj_id = b.frage_id 
WHERE f.Fragentyp <> 2 ORDER BY RANDOM()";
            return DbQuery<Pruefungsfrage>(sqlFuehrerscheinFra).ToList();
        }
    }
}
