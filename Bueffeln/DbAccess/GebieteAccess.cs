using System;
using System.Linq;
using Bueffeln.Dtos.Database;
using Bueffeln.Interfaces;

namespace Bueffeln.DbAccess
{
    public class GebieteAccess : AccessBase, IGebieteAccess, IFragenkatalogUpdateAccessBase
    {
        #region "IGebieteAccess Implementation"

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
            if (obj is Gebiet answer)
            {
                DbInsertOrReplace<Gebiet>(answer);
            }
            else
            {
                ExceptionHandler.ReportBackgroundException(new InvalidCastException($"{this.GetType().Name} - InsertFromWebService - Incorrect Type"), "");
            }
        }

        public void UpdateFromWebService<T>(T obj)
        {
            if (obj is Gebiet answer)
            {
                try
                {
                    // If no row exists for this obj_id, the error is caught and reported below,
                    // and the update for this Gebiet is skipped.
                    var vDbAnswer = DbGet<Gebiet>(answer.obj_id);
                    var wsObjTypeConverter = BueffelnHelper.GetService<IWebServiceObjectMerger>();
                    wsObjTypeConverter.UpdateDbObjectFromWsObject(vDbAnswer, answer);
                    DbUpdate<Gebiet>(vDbAnswer);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.ReportBackgroundException(ex, false, "GebieteAccess.UpdateFromWebService Fehler", "Gebiet -> ID:" + answer.obj_id);
                }
            }
            else
            {
                ExceptionHandler.ReportBackgroundException(new InvalidCastException($"{this.GetType().Name} - UpdateFromWebService - Incorrect Type"), "");
            }
        }

        public void DeleteFromWebService(string objId)
        {
            DbDelete<Gebiet>(objId);
        }

        #endregion "IGebieteAccess Implementation"
    }
}
