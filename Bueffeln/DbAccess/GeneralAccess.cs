/*
 * Sets up the SQLite schema and does score maintenance through helpers inherited from AccessBase.
 * RunCreateTables creates one table per listed entity type. ResetScores deletes score rows tied to
 * one topic's questions, optionally inside its own transaction. SetSyncFlagAfterUpgrade marks
 * older score rows as already synced.
 */
using System;
using Bueffeln.Interfaces;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using SQLite;

namespace Bueffeln.DbAccess
{
  public class GeneralAccess : AccessBase, IGeneralAccess
  {
    #region General
    public void RunCreateTables()
    {
      DbCreateTable<Antwort>();
      DbCreateTable<AntwortAuswahl>();
      DbCreateTable<Bild>();
      DbCreateTable<Datei>();
      DbCreateTable<Frage>();
      DbCreateTable<FrageScore>();
      DbCreateTable<GemerkteFrage>();
      DbCreateTable<Kapitel>();
      DbCreateTable<Legal>();
      DbCreateTable<PruefungAuswertung>();
      DbCreateTable<PruefungAuswertungAntwort>();
	  DbCreateTable<PruefungAuswertungItem>();
      DbCreateTable<ReportedException>();
      DbCreateTable<Score>();
      DbCreateTable<Tageswert>();
      DbCreateTable<Thema>();
      DbCreateTable<Unterkapitel>();
      DbCreateTable<Bueffeln.Dtos.Version>();
      DbCreateTable<Video>();
      DbCreateTable<DbSetting>();
      DbCreateTable<Werbelink>();
      DbCreateTable<Gebiet>();
      DbCreateTable<Mandant>();
      DbCreateTable<Theorie>();
      DbCreateTable<TheorieKapitel>();
      DbCreateTable<TheorieUnterkapitel>();
      DbCreateTable<TheorieScore>();
      DbCreateTable<AktivesThema>();
    }

    /// <summary>
    /// When createTransaction is false, the caller owns the transaction. On failure the exception
    /// is rethrown either way, but rollback happens only if this method began the transaction.
    /// </summary>
    public void ResetScores(string themaId, bool createTransaction = true)
    {
      try
      {
        if (createTransaction)
          DbBeginTransaction();

        // Tageswerte is emptied only when the reset topic is the active one in settings, because
        // that DELETE has no topic filter and wipes every row.
        if(themaId == BueffelnHelper.GetService<ISettingsHandler>().GetSettings().AktivesThemaId)
          DbExecute("DELETE FROM Tageswerte");
        // Both deletes find the topic's questions through a subquery on Frage, so score rows whose
        // frage_id is not in Frage stay untouched.
        DbExecute("DELETE FROM FrageScore WHERE frage_id IN (SELECT obj_id FROM Frage WHERE thema_id = ?)", themaId);
        DbExecute("DELETE FROM Scores WHERE frage_id IN (SELECT obj_id FROM Frage WHERE thema_id = ?)", themaId);

        if (createTransaction)
          DbCommit();
      }
      catch (Exception)
      {
        if (createTransaction)
          DbRollback();
        throw;
      }
    }

    public void SetSyncFlagAfterUpgrade(DateTime lastSyncDate)
    {
      // Dates in the year 2000 or earlier skip the update. Otherwise, rows saved before
      // lastSyncDate (both compared as Unix timestamps) get SyncedFlag = 1.
      if (lastSyncDate.Year > 2000)
        DbExecute("UPDATE Scores SET SyncedFlag = 1 WHERE savetime < ?", lastSyncDate.ToUnixTimestamp(true));
    }
    #endregion
  }
}
