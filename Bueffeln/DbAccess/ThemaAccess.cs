/*
 * Manages themes (Thema rows): a cached active theme shared by all instances, lookups, pictures,
 * web-service sync and deletion of a theme's content. The static thema field holds the active
 * theme. GetThema reloads it under lock_obj when the active id in settings changes, ResetThema
 * clears it, and several methods read or write through it. DeleteFragenkatalog removes a theme's
 * questions, chapters, media and, optionally, user data in one transaction, then compacts the
 * database and closes the connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using Xamarin.Forms;

namespace Bueffeln.DbAccess
{
    public class ThemaAccess : AccessBase, IThemaAccess, IFragenkatalogUpdateAccessBase
    {
        /// <summary>
        /// Guards the static cache in GetThema and ResetThema; being static, it is shared by all
        /// instances.
        /// </summary>
        private static object lock_obj = new object();

        private static Thema thema;

        /// <summary>
        /// Returns the cache without locking or reloading, so it is null until GetThema has loaded
        /// a theme.
        /// </summary>
        public Thema GetThemaDependencyService()
        {
            return thema;
        }

        public Thema GetThema(bool allowToAutoSetAktivesThemaId = false)
        {
            lock (lock_obj)
            {
                string activeThemaId = BueffelnHelper.GetSettings().AktivesThemaId;

                // Reloads when nothing is cached or when the settings name a different theme. With
                // an empty active id and a cached theme, the cached one is returned: cache A with
                // an empty setting still gives A.
                if (thema == null || (!string.IsNullOrEmpty(activeThemaId) && thema.obj_id != activeThemaId))
                {
                    if (string.IsNullOrEmpty(activeThemaId))
                    {
                        if(!allowToAutoSetAktivesThemaId)
                        {
                            // Returned without being cached, so each call yields a new placeholder
                            // until a theme is set.
                            return new Thema() { Bezeichnung = "Leeres Thema" };
                        }

                        // Takes the first Thema row and makes it the active theme in settings; if
                        // the table is empty the cache stays null and null is returned.
                        thema = DbQuery<Thema>("SELECT * FROM Thema").FirstOrDefault();
                        if (thema != null)
                        {
                            BueffelnHelper.GetSettings().AktivesThemaId = thema.obj_id;
                        }
                    }
                    else
                    {
                        // Can yield null if no row has the active id, and the next call then
                        // queries again.
                        thema = this.Table<Thema>()
                                    .Where(a => a.obj_id == activeThemaId)
                                    .FirstOrDefault();
                    }
                }

                return thema;
            }
        }

        public void ResetThema()
        {
            lock (lock_obj)
            {
                thema = null;
            }
        }

        public Thema GetThema(string themaId)
        {
            return DbQuery<Thema>("SELECT * FROM Thema WHERE obj_id = ?", themaId).FirstOrDefault();
        }

        /// <summary>
        /// AppKostenlos takes precedence. Otherwise the per-theme setting ThemaKostenlos, default
        /// false, is read as text, and bool.Parse throws if that text is not a boolean.
        /// </summary>
        public bool ThemaKostenlos(Thema thema = null)
        {
            if (thema == null)
            {
                thema = GetThema();
            }

            if (thema.AppKostenlos)
            {
                return true;
            }

            return bool.Parse(BueffelnHelper.GetService<IDbSettingsHandler>().GetDbSettingsValue(thema, "ThemaKostenlos", false, false));
        }

        public virtual bool ShowThemenAuswahlView()
        {
            return true;
        }

        public virtual bool HasOneThema()
        {
            // True only for exactly one theme; zero or several themes give false.
            return this.Table<Thema>().Count() == 1;
        }

        public bool HasThema()
        {
            try
            {
                return this.Table<Thema>().FirstOrDefault() != null;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public bool HasThemaScores(string themaId)
        {
            // A row comes back if any question of the theme has at least one score.
            var t = DbQuery<Thema>("SELECT * " +
                        "FROM Thema t " +
                        "INNER JOIN Frage f ON t.obj_id = f.thema_id " +
                        "INNER JOIN Scores s ON f.obj_id = s.frage_id " +
                        "WHERE t.obj_id = ?", themaId).FirstOrDefault();
            return t != null;
        }

        public bool IsDbDownloaded(string themaId)
        {
            string sqlStmt = "SELECT obj_id FROM Frage WHERE thema_id = ? LIMIT 1";
            // A theme counts as downloaded once it has at least one question.
            var f = DbQuery<Frage_Key>(sqlStmt, themaId);
            return f.Count > 0;
        }

        public void SetLastUpdate(DateTime lastUpdate)
        {
            // GetThema refreshes the static cache, and DbUpdate then writes that static field
            // rather than the value GetThema returned.
            GetThema().LastUpdate = lastUpdate.ToBueffelnDateFormat();
            DbUpdate(thema);
        }

        public List<Thema> GetThemenList()
        {
            return DbQuery<Thema>("SELECT * FROM Thema").ToList();
        }

        public bool IsAnyThemaDownloaded()
        {
            string sqlStmt = "SELECT obj_id FROM Frage LIMIT 1";
            var f = DbQuery<Frage_Key>(sqlStmt);
            return f.Count > 0;
        }

        public ImageSource LoadThemaIcon(string themaId)
        {
            // Returns null when the theme has no picture of type AppIcon; the two banner loaders
            // below work the same way.
            var pic = DbQuery<Bueffeln.Dtos.Database.Bild>("SELECT * FROM Bild WHERE thema_id = ? AND Type = 'AppIcon'", themaId).FirstOrDefault();
            if (pic == null)
                return null;

            return pic.Daten.ToImageSource();
        }

        public ImageSource LoadThemaBanner1(string themaId)
        {
            var pic = DbQuery<Bueffeln.Dtos.Database.Bild>("SELECT * FROM Bild WHERE thema_id = ? AND Type = 'AppBanner1'", themaId).FirstOrDefault();
            if (pic == null)
                return null;

            return pic.Daten.ToImageSource();
        }

        public ImageSource LoadThemaBanner2(string themaId)
        {
            var pic = DbQuery<Bueffeln.Dtos.Database.Bild>("SELECT * FROM Bild WHERE thema_id = ? AND Type = 'AppBanner2'", themaId).FirstOrDefault();
            if (pic == null)
                return null;

            return pic.Daten.ToImageSource();
        }

        public void SetBereitsMotiviert(Thema thema, double percent)
        {
            thema.BereitsMotiviert = percent;
            DbUpdate(thema);
        }

        public bool HasThemaNewVersionAfterUpdate(List<string> newThemenIds)
        {
            if (newThemenIds == null || newThemenIds.Count == 0)
            {
                return false;
            }

            var thema = GetThema();

            // Builds one placeholder per id, so three ids give "?, ?, ?". The argument list below
            // puts the current theme's id first to fill t1.obj_id, then the new ids in the same
            // order.
            var placeholdersThemenIds = "?";

            for (int i = 1; i < newThemenIds.Count; i++)
            {
                placeholdersThemenIds += ", ?";
            }

            // True when any of the new themes is a different row sharing the current theme's
            // non-empty InAppId.
            var sqlStmt = @"
SELECT * 
FROM Thema t1 
INNER JOIN Thema t2 ON t1.InAppId = t2.InAppId 
WHERE t1.InAppId IS NOT NULL AND t2.InAppId IS NOT NULL AND 
    t1.InAppId <> '' AND t2.InAppId <> '' AND 
    t1.obj_id <> t2.obj_id AND t1.obj_id = ? AND t2.obj_id IN (" + placeholdersThemenIds + ")";

            var stmtArgs = new List<string>();
            stmtArgs.Add(thema.obj_id);
            stmtArgs.AddRange(newThemenIds);

            return DbQuery<Thema>(sqlStmt, stmtArgs.ToArray()).Count > 0;
        }

        public void InsertFromWebService(object obj)
        {
            if (obj is Thema thema)
            {
                // Inserts the theme or overwrites it by key; any other type is reported as a
                // background error instead of thrown.
                DbInsertOrReplace(thema);
            }
            else
            {
                ExceptionHandler.ReportBackgroundException(new InvalidCastException(GetType().Name + " - InsertFromWebService - Incorrect Type"), "");
            }
        }

        public void UpdateFromWebService<T>(T obj)
        {
            if (obj is Thema wsThema)
            {
                try
                {
                    // Merges the web-service values into the active theme from GetThema, whatever
                    // id wsThema carries; failures are reported, not rethrown.
                    var thema = GetThema();
                    BueffelnHelper.GetService<IWebServiceObjectMerger>().UpdateDbObjectFromWsObject(thema, wsThema);
                    DbUpdate(thema);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.ReportBackgroundException(ex, false, "ThemaAccess.UpdateFromWebService Fehler",
                        new string[] { "Thema -> ID:" + wsThema.obj_id + " GebietID:" + wsThema.Gebiet_id });
                }
            }
            else
            {
                ExceptionHandler.ReportBackgroundException(new InvalidCastException(GetType().Name + " - UpdateFromWebService - Incorrect Type"), "");
            }
        }

        public void DeleteFromWebService(string objId)
        {
            // Deleting a theme this way is refused: the method only reports an error and changes
            // nothing.
            ExceptionHandler.ReportBackgroundException(new InvalidOperationException(GetType().Name + " - DeleteFromWebService - Not allowed for Thema"), "");
        }

        public List<Tuple<string, string>> GetAllInAppIds()
        {
            // Pairs each theme id with its in-app id, skipping themes where that id is NULL or
            // empty.
            return DbQuery<Thema>("SELECT * FROM Thema WHERE InAppId IS NOT NULL AND InAppId <> '' ").Select(t => new Tuple<string, string>(t.obj_id, t.InAppId)).ToList();
        }

        public bool AllowFrageMerkenInPruefungsmodus(string themaId)
        {
            // True only if the theme has no questions in chapters flagged both IsPruefungOnly and
            // IsPruefung.
            return DbExecuteScalar<int>("SELECT count(*) " +
                "FROM Frage f INNER JOIN Kapitel k ON f.kapitel_id = k.obj_id " +
                "WHERE k.thema_id = ? AND k.IsPruefungOnly = 1 AND k.IsPruefung = 1", themaId) == 0;
        }

        public bool DeleteThema(string themaId)
        {
            try
            {
                // Only the Thema table is addressed here.
                DbExecute("DELETE FROM Thema WHERE obj_id=?", themaId);

                try
                {
                    // A failed VACUUM is reported but does not make the deletion fail.
                    DbExecute("VACUUM");
                }
                catch (Exception ex)
                {
                    ExceptionHandler.ReportBackgroundException(ex, "Fehler beim Ausführen von VACUUM bei DeleteContent");
                }

                BueffelnHelper.GetService<IDatabaseAccess>().CloseDbConnection();

                return true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReportBackgroundException(ex, "Fehler beim Löschen des Themas (Id='" + themaId + "')");
                DbRollback();
                return false;
            }
        }

        public bool DeleteFragenkatalog(string thema_id, bool deleteUserContent)
        {
            try
            {
                // All deletes up to DbCommit run in one transaction; an exception in any of them
                // leads to DbRollback in the catch and a false result.
                DbBeginTransaction();

                if (deleteUserContent)
                {
                    // User data goes first: remembered questions, then exam evaluation items and
                    // answers, then the evaluations. The evaluations are deleted last because the
                    // two deletes before them find their rows through PruefungAuswertung.
                    DbExecute("DELETE FROM GemerkteFrage WHERE frage_id in (SELECT obj_id FROM frage WHERE thema_id=? )", thema_id);
                    DbExecute("DELETE FROM PruefungAuswertungItem WHERE pruefungauswertung_id in (SELECT obj_id FROM PruefungAuswertung WHERE thema_id=? )", thema_id);
                    DbExecute("DELETE FROM PruefungAuswertungAntwort WHERE pruefungauswertung_id in (SELECT obj_id FROM PruefungAuswertung WHERE thema_id=? )", thema_id);
                    DbExecute("DELETE FROM PruefungAuswertung WHERE thema_id = ?", thema_id);

                    // The cached last exam evaluation and the theme's scores are then reset
                    // through their services.
                    BueffelnHelper.GetService<IPruefungsModusHandler>().ResetLastPruefungAuswertungCache();
                    BueffelnHelper.GetService<IGeneralAccess>().ResetScores(thema_id, false);
                }

                // Media rows are removed before Video, Antwort and Frage because their subqueries
                // find them through those tables. If the parent rows were deleted first, the
                // lookups would match nothing and the media rows would remain.
                DbExecute("DELETE FROM Bild WHERE frage_id in (SELECT obj_id FROM frage WHERE thema_id=? )", thema_id);
                DbExecute("DELETE FROM Bild WHERE antwort_id in (SELECT obj_id FROM antwort WHERE frage_id in (SELECT obj_id FROM frage WHERE thema_id=? ) )", thema_id);
                // Both placeholders take thema_id, one for each branch of the OR.
                DbExecute("DELETE FROM Bild WHERE video_id in (SELECT obj_id FROM video WHERE frage_id in (SELECT obj_id FROM frage WHERE thema_id=? ) OR antwort_id in (SELECT obj_id FROM antwort WHERE frage_id in (SELECT obj_id FROM frage WHERE thema_id=? ) ))", thema_id, thema_id);

                DbExecute("DELETE FROM Datei WHERE frage_id in (SELECT obj_id FROM frage WHERE thema_id=? )", thema_id);
                DbExecute("DELETE FROM Datei WHERE antwort_id in (SELECT obj_id FROM antwort WHERE frage_id in (SELECT obj_id FROM frage WHERE thema_id=? ) )", thema_id);
                // Datei rows used by videos are found through video.datei_id, so this must run
                // before the Video rows are deleted.
                DbExecute("DELETE FROM Datei WHERE obj_id in (SELECT datei_id FROM video WHERE frage_id in (SELECT obj_id FROM frage WHERE thema_id=? ) OR antwort_id in (SELECT obj_id FROM antwort WHERE frage_id in (SELECT obj_id FROM frage WHERE thema_id=? ) ))", thema_id, thema_id);


                DbExecute("DELETE FROM Video WHERE frage_id in (SELECT obj_id FROM frage WHERE thema_id=? )", thema_id);
                DbExecute("DELETE FROM Video WHERE antwort_id in (SELECT obj_id FROM antwort WHERE frage_id in (SELECT obj_id FROM frage WHERE thema_id=? ) )", thema_id);


                // Answers go before questions because the subquery selects them by the theme's
                // question ids.
                DbExecute("DELETE FROM Antwort WHERE frage_id in (SELECT obj_id FROM frage WHERE thema_id=? )", thema_id);

                DbExecute("DELETE FROM Frage WHERE thema_id= ? ", thema_id);


                // Subchapters are found through Kapitel, so they are deleted before the chapters.
                DbExecute("DELETE FROM Unterkapitel WHERE kapitel_id in (SELECT obj_id FROM kapitel WHERE thema_id=? )", thema_id);

                DbExecute("DELETE FROM Kapitel WHERE thema_id= ? ", thema_id);

                DbExecute("DELETE FROM Theorie WHERE thema_id= ? ", thema_id);

                DbExecute("DELETE FROM TheorieUnterkapitel WHERE thema_id= ? ", thema_id);

                DbExecute("DELETE FROM TheorieKapitel WHERE thema_id= ? ", thema_id);


                // VACUUM runs only after the commit, because SQLite cannot vacuum inside an open
                // transaction.
                DbCommit();

                if (deleteUserContent)
                {
                    // With the user data gone, the theme's last sync date is set back to a fixed
                    // early date.
                    BueffelnHelper.GetService<IWebSyncHandler>().SetLastSyncDate(new System.DateTime(2000, 1, 1), thema_id);
                }

                try
                {
                    DbExecute("VACUUM");
                }
                catch (Exception ex)
                {
                    ExceptionHandler.ReportBackgroundException(ex, "Fehler beim Ausführen von VACUUM bei DeleteContent");
                }

                BueffelnHelper.GetService<IDatabaseAccess>().CloseDbConnection();

                return true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ReportBackgroundException(ex, "Fehler beim Löschen des Themas (Id='" + thema_id + "')");
                DbRollback();
                return false;
            }
        }
    }
}
