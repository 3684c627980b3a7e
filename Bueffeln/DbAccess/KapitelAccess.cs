/*
 * Reads Kapitel rows from SQLite and applies web-service changes to them. Apart from the count,
 * the read methods return only rows with IsAktiv = 1, and several of them scope to the current
 * topic from IThemaAccess. The web-service methods follow one pattern: cast the incoming object,
 * then either insert-or-replace it or load the stored row, merge the service fields into it and
 * update it. A wrong type or a failed update is reported as a background exception instead of
 * being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using Bueffeln.Interfaces;
using SQLite;

namespace Bueffeln.DbAccess
{
  public class KapitelAccess : AccessBase, IKapitelAccess
  {
    #region Kapitle
    public Kapitel GetKapitel(string kapitel_id)
    {
      var lst = DbQuery<Kapitel>("SELECT * FROM Kapitel WHERE IsAktiv = 1 AND obj_id = ?", kapitel_id);
      // Returns null when no active Kapitel has this id.
      return lst.FirstOrDefault();
    }
    #endregion

    #region IFragenkatalogUpdateAccessBase
    public void DeleteFromWebService(string objId)
    {
      DbDelete<Kapitel>(objId);
    }

    public void InsertFromWebService(object obj)
    {
      var o = obj as Kapitel;
      if (o != null)
        DbInsertOrReplace(o);
      else
        ExceptionHandler.ReportBackgroundException(new InvalidCastException($"{GetType().Name} - InsertFromWebService - Incorrect Type"));
    }

    public void UpdateFromWebService<T>(T obj)
    {
      Kapitel wsObj = obj as Kapitel;
      if (wsObj != null)
      {
        try
        {
          // The stored row is looked up by obj_id. Any exception from the lookup, the merge or the
          // update is caught and reported with the id and Bezeichnung, so the caller carries on.
          Kapitel current = DbGet<Kapitel>(wsObj.obj_id);
          BueffelnHelper.GetService<IWebServiceObjectMerger>().UpdateDbObjectFromWsObject(current, wsObj);
          DbUpdate(current);

        }
        catch (Exception e)
        {
          ExceptionHandler.ReportBackgroundException(e, false, "KapitelAccess.UpdateFromWebService Fehler", "Kapitel -> ID:" + wsObj.obj_id + " Bezeichnung:" + wsObj.Bezeichnung);
        }
      }
      else
        ExceptionHandler.ReportBackgroundException(new InvalidCastException($"{GetType().Name} - UpdateFromWebService - Incorrect Type"));
    }
    #endregion

    public virtual List<Kapitel> GetKapitelList(bool isPruefung = false)
    {
      string filter = BueffelnHelper.GetService<IKapitelFilterHandler>().GetFilter();
      Thema thema = BueffelnHelper.GetService<IThemaAccess>().GetThema(false);

      List<Kapitel> lst;
      // With no filter, the current topic's active Kapitel are returned. With a filter, its text
      // is placed inside IN (...) as the id list and no topic condition applies. Unless isPruefung
      // is true, rows with IsPruefungOnly = 1 are excluded; the 1 = 1 keeps the trailing AND
      // valid. Both branches order by Nr.
      if (string.IsNullOrEmpty(filter))
        lst = DbQuery<Kapitel>("SELECT * FROM Kapitel WHERE IsAktiv = 1 AND thema_id = ? AND " + (isPruefung ? "1 = 1" : "IsPruefungOnly != 1") + " ORDER BY Nr", thema.obj_id).ToList();
      else
        lst = DbQuery<Kapitel>("SELECT * FROM Kapitel WHERE IsAktiv = 1 AND obj_id IN (" + filter + ") AND " + (isPruefung ? "1 = 1" : "IsPruefungOnly != 1") + " ORDER BY Nr").ToList();

      return lst;
    }

    /// <summary>
    /// Unlike GetKapitelList, this ignores the Kapitel filter. A null thema falls back to the
    /// current topic.
    /// </summary>
    public virtual List<Kapitel> GetFullKapitelList(bool isPruefung = false, Thema thema = null)
    {
      if (thema == null)
        thema = BueffelnHelper.GetService<IThemaAccess>().GetThema(false);
      string sql = "SELECT * FROM Kapitel WHERE IsAktiv = 1 AND thema_id = ? AND " + (isPruefung ? "1 = 1" : "IsPruefungOnly != 1") + " ORDER BY Nr";
      var lst = DbQuery<Kapitel>(sql, thema.obj_id).ToList();

      return lst;
    }

    public List<Tuple<string, string>> GetAllInAppIds()
    {
      // Pairs each active Kapitel's thema_id with its InAppId and skips null or empty InAppIds.
      // Duplicate pairs are kept.
      return DbQuery<Kapitel>("SELECT * FROM Kapitel WHERE IsAktiv = 1 AND InAppId IS NOT NULL AND InAppId <> ''").Select(k => new Tuple<string, string>(k.thema_id, k.InAppId)).ToList();
    }

    public int GetAnzahlAlleKapitel(string themaId)
    {
      // Counts every Kapitel of the topic, inactive ones included.
      return DbExecuteScalar<int>("SELECT COUNT(obj_id) FROM Kapitel WHERE thema_id = ?", themaId);
    }
  }
}
