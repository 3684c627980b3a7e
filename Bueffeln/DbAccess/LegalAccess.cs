/*
 * Reads Legal texts by a fixed Bezeichnung and keeps the Legal table in step with web-service
 * data. Inserts replace rows with the same key, updates merge service fields into the stored row,
 * and deletes go by obj_id. A wrong type or a failed update is reported in the background, not
 * thrown.
 */
using System;
using System.Linq;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using Bueffeln.Interfaces;
using SQLite;

namespace Bueffeln.DbAccess
{
  public class LegalAccess : AccessBase, ILegalAccess
  {
    #region Legals

    public Legal GetAgb()
    {
      // Each getter returns the first row whose Bezeichnung equals its literal, or null if none
      // exists. The '=' compares case-sensitively under SQLite's default BINARY collation.
      var lst = DbQuery<Legal>("SELECT * FROM Legal WHERE Bezeichnung = 'AGB'");

      return lst.FirstOrDefault();
    }

    public Legal GetDatenschutz()
    {
      var lst = DbQuery<Legal>("SELECT * FROM Legal WHERE Bezeichnung = 'Datenschutz'");

      return lst.FirstOrDefault();
    }

    public Legal GetImpressum()
    {
      var lst = DbQuery<Legal>("SELECT * FROM Legal WHERE Bezeichnung = 'Impressum'");

      return lst.FirstOrDefault();
    }
    #endregion

    #region IFragenkatalogUpdateAccessBase
    public void InsertFromWebService(object obj)
    {
      var o = obj as Legal;
      if (o != null)
        DbInsertOrReplace(o);
      else
        ExceptionHandler.ReportBackgroundException(new InvalidCastException($"{GetType().Name} - InsertFromWebService - Incorrect Type"));
    }

    public void UpdateFromWebService<T>(T obj)
    {
      Legal wsObj = obj as Legal;
      if (wsObj != null)
      {
        try
        {
          // The stored row is fetched by the service object's obj_id and then overwritten through
          // the merger before DbUpdate writes it back.
          Legal current = DbGet<Legal>(wsObj.obj_id);
          BueffelnHelper.GetService<IWebServiceObjectMerger>().UpdateDbObjectFromWsObject(current, wsObj);
          DbUpdate(current);

        }
        catch (Exception e)
        {
          // Failures in lookup, merge or update are reported with the id and Aenderungsdatum and
          // are not rethrown.
          ExceptionHandler.ReportBackgroundException(e, false, "LegalAccess.UpdateFromWebService Fehler", "Legal -> ID:" + wsObj.obj_id + " Aenderungsdatum:" + wsObj.Aenderungsdatum.ToString());
        }
      }
      else
        ExceptionHandler.ReportBackgroundException(new InvalidCastException($"{GetType().Name} - UpdateFromWebService - Incorrect Type"));
    }

    public void DeleteFromWebService(string objId)
    {
      DbDelete<Legal>(objId);
    }
    #endregion

  }
}
