/*
 * Stores and restores the exam evaluation of a topic across three tables: the PruefungAuswertung
 * header, its PruefungAuswertungItem rows and its PruefungAuswertungAntwort rows. Save runs in one
 * transaction. It removes the topic's earlier evaluation, inserts the header, then inserts items
 * and answers linked by the header's obj_id. Load reads the header for the current topic and
 * attaches its children. Errors in Save are rolled back and reported, not rethrown.
 */
using System;
using System.Collections.Generic;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Gui;
using SQLite;
using Bueffeln.Interfaces;
using System.Linq;

namespace Bueffeln.DbAccess
{
  public class PruefungAuswertungAccess : AccessBase, IPruefungAuswertungAccess
  {
    #region PruefungAuswertung

    public PruefungAuswertung Load()
    {
      Thema thema = BueffelnHelper.GetService<IThemaAccess>().GetThema(false);

      PruefungAuswertung erg = DbQuery<PruefungAuswertung>("SELECT * FROM PruefungAuswertung WHERE thema_id = ?", thema.obj_id).FirstOrDefault();

      // erg is null when the current topic has no stored evaluation, and then no child rows are
      // read.
      if (erg != null)
      {
        var items = DbQuery<PruefungAuswertungItem>("SELECT * FROM PruefungAuswertungItem WHERE pruefungauswertung_id = ?", erg.obj_id);
        // The inner join drops answers whose question no longer exists in Frage.
        var antworten = DbQuery<PruefungAuswertungAntwort>("SELECT p.* FROM PruefungAuswertungAntwort p INNER JOIN Frage f ON p.frage_id = f.obj_id WHERE p.pruefungauswertung_id = ?", erg.obj_id);

        erg.Auswertung.AddRange(items);
        erg.Antworten.AddRange(antworten);
      }

      return erg;
    }

    public void Save(PruefungAuswertung pruefungAuswertung, List<Frage_Key> pruefungsfragen)
    {
      DbBeginTransaction();

      try
      {
        if (String.IsNullOrEmpty(pruefungAuswertung.thema_id))
        {
          Thema thema = BueffelnHelper.GetService<IThemaAccess>().GetThema(false);
          pruefungAuswertung.thema_id = thema.obj_id;
        }

        // Deleting first leaves at most one saved evaluation per topic after a successful save.
        DeleteOldPruefungsauswertungen(pruefungAuswertung.thema_id);

        pruefungAuswertung.SaveTime = DateTime.Now.ToUnixTimestamp(true);

        // The items and answers below copy pruefungAuswertung.obj_id after this insert, so it must
        // be set by this point.
        DbInsert(pruefungAuswertung);

        foreach (PruefungAuswertungItem item in pruefungAuswertung.Auswertung)
          item.pruefungauswertung_id = pruefungAuswertung.obj_id;
        DbInsertAll(pruefungAuswertung.Auswertung, false);

        // Antworten is rebuilt from Fragen. Each answer stores the question's user input as
        // ResolveParams and takes Nr from the matching pruefungsfragen entry, or the default of
        // Nr's type when none matches.
        pruefungAuswertung.Antworten.Clear();
        foreach (FrageState item in pruefungAuswertung.Fragen)
        {
          pruefungAuswertung.Antworten.Add(new PruefungAuswertungAntwort()
          {
            frage_id = item.Frage.obj_id,
            pruefungauswertung_id = pruefungAuswertung.obj_id,
            ResolveParams = item.UserInput,
            Nr = pruefungsfragen.Where(a => a.obj_id == item.Frage.obj_id).Select(a => a.Nr).FirstOrDefault()
          });
        }

        DbInsertAll(pruefungAuswertung.Antworten, false);

        DbCommit();
      }
      catch (Exception ex)
      {
        // Rollback also undoes the delete, so the previous evaluation survives a failed save.
        DbRollback();
        ExceptionHandler.ReportBackgroundException(ex, "Fehler beim Speichern der Prüfungsauswertung!");
      }
    }

    protected virtual void DeleteOldPruefungsauswertungen(string thema_id)
    {
      // Children are deleted before the header because their subqueries select the header ids.
      DbExecute("DELETE FROM PruefungAuswertungItem WHERE pruefungauswertung_id IN (SELECT obj_id FROM PruefungAuswertung WHERE thema_id = ?)", thema_id);
      DbExecute("DELETE FROM PruefungAuswertungAntwort WHERE pruefungauswertung_id IN (SELECT obj_id FROM PruefungAuswertung WHERE thema_id = ?)", thema_id);
      DbExecute("DELETE FROM PruefungAuswertung WHERE thema_id = ?", thema_id);
    }

    /// <summary>
    /// Clears the evaluations of every topic, child tables first, without opening a transaction of
    /// its own.
    /// </summary>
    public void DeleteAll()
    {
      DbExecute("DELETE FROM PruefungAuswertungItem");
      DbExecute("DELETE FROM PruefungAuswertungAntwort");
      DbExecute("DELETE FROM PruefungAuswertung");
    }
    #endregion
  }
}
