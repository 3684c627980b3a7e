/*
 * Looks up Mandant rows by id and file name and mirrors web-service inserts, updates and deletes
 * into the Mandant table. Type mismatches and failed updates go to the background exception
 * reporter instead of the caller.
 */
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using Bueffeln.Interfaces;
using System;
using System.Linq;

namespace Bueffeln.DbAccess
{
  public class MandantAccess : AccessBase, IMandantAccess
  {
    #region Mandanten
    public Mandant GetMandant(string obj_id, string filename)
    {
      // Both obj_id and Filename must match. COLLATE NOCASE binds only to the Filename comparison,
      // so 'A.PDF' matches 'a.pdf'. Returns null when nothing matches.
      var lst = DbQuery<Mandant>("SELECT * FROM Mandant WHERE (obj_id = ? ) AND Filename = ? COLLATE NOCASE", obj_id, filename);
      return lst.FirstOrDefault();
    }
    #endregion

    #region IFragenkatalogUpdateAccessBase
    public void InsertFromWebService(object obj)
    {
      var o = obj as Mandant;
      if (o != null)
        DbInsertOrReplace(o);
      else
        ExceptionHandler.ReportBackgroundException(new InvalidCastException($"{GetType().Name} - InsertFromWebService - Incorrect Type"));
    }

    public void UpdateFromWebService<T>(T obj)
    {
      Mandant wsObj = obj as Mandant;
      if (wsObj != null)
      {
        try
        {
          Mandant current = DbGet<Mandant>(wsObj.obj_id);
          BueffelnHelper.GetService<IWebServiceObjectMerger>().UpdateDbObjectFromWsObject(current, wsObj);
          DbUpdate(current);

        }
        catch (Exception e)
        {
          // Any lookup, merge or update failure is reported with the id and swallowed.
          ExceptionHandler.ReportBackgroundException(e, false, "MandantAccess.UpdateFromWebService Fehler", "Mandant -> ID:" + wsObj.obj_id);
        }
      }
      else
        ExceptionHandler.ReportBackgroundException(new InvalidCastException($"{GetType().Name} - UpdateFromWebService - Incorrect Type"));
    }

    public void DeleteFromWebService(string objId)
    {
      DbDelete<Mandant>(objId);
    }
    #endregion

  }
}
