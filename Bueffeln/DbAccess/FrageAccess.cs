/*
 * Reads and maintains the Frage table: it lists, counts and searches questions, draws random exam
 * sets, and inserts, updates and deletes rows while the question catalogue is refreshed from a web
 * service. Most queries get a question sub-select from the IQueryAccess service. They wrap it in
 * an outer SELECT that adds joins, filters, ordering and a LIMIT, so the sub-select decides which
 * questions are in scope. The refresh calls share one piece of state.
 * PrepareFragenkatalogAktualisieren sets it, and the insert, update and SetFrageAktualisiertAm
 * calls then stamp rows with that run's start time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bueffeln.Dtos.Database;
using Bueffeln.Interfaces;

namespace Bueffeln.DbAccess
{
    public class FrageAccess : AccessBase, IFrageAccess, IFragenkatalogUpdateAccessBase
    {
        /// <summary>
        /// Shows OrgId when it holds text and falls back to the question number Nr when OrgId is
        /// NULL or empty. It is interpolated into the exam queries below, so it refers to the
        /// sub-select alias f.
        /// </summary>
        public const string SELECT_ORGID = "CASE WHEN f.OrgId IS NULL OR OrgId = '' THEN f.Nr ELSE f.OrgId END AS OrgId";
        /// <summary>
        /// Start time of the current catalogue refresh. DateTime.MinValue means no refresh was
        /// prepared. SetFrageAktualisiertAm checks for it and then does nothing, while
        /// InsertFromWebService and UpdateFromWebService stamp whatever value is stored.
        /// </summary>
        private DateTime fragenkatalogAktualisierenStartDate = DateTime.MinValue;

        #region "IFrageAccess Implementation"

        /// <summary>
        /// The value stays on this instance until the next call; nothing in this class resets it to
        /// MinValue.
        /// </summary>
        public void PrepareFragenkatalogAktualisieren(DateTime startDate)
        {
            this.fragenkatalogAktualisierenStartDate = startDate;
        }

        public List<Frage_Key> GetFrageKeyList()
        {
            var subSelect = BueffelnHelper.GetService<IQueryAccess>().GetFrageSubselectThema();

            string orderBy = "ORDER BY f.Nr";
            return GetFrageKeyList(subSelect, "", orderBy);
        }

        public List<Frage_Key> GetFrageKeyList(Kapitel kapitel)
        {
            var subSelect = BueffelnHelper.GetService<IQueryAccess>().GetFrageSubselectKapitel(kapitel);

            // Kapitel is joined only to sort by chapter number. LEFT JOIN keeps questions whose
            // chapter row is missing, and their NULL k.Nr sorts first in ascending order.
            string joinSql = "LEFT JOIN Kapitel k ON f.kapitel_id = k.obj_id";
            string orderBy = "ORDER BY k.Nr, f.Nr";
            return GetFrageKeyList(subSelect, joinSql, orderBy);
        }

        public List<Frage_Key> GetFrageKeyList(Unterkapitel unterkapitel)
        {
            var subSelect = BueffelnHelper.GetService<IQueryAccess>().GetFrageSubselectUnterkapitel(unterkapitel);

            string joinSql = "LEFT JOIN Kapitel k ON f.kapitel_id = k.obj_id LEFT JOIN Unterkapitel uk ON f.unterkapitel_id = uk.obj_id";
            // Sorts by chapter, then sub-chapter, then question number, so 1/2/5 comes before
            // 2/1/1.
            string orderBy = "ORDER BY k.Nr, uk.Nr, f.Nr";
            return GetFrageKeyList(subSelect, joinSql, orderBy);
        }

        /// <summary>
        /// Shared builder that selects only obj_id. joinSql and orderBy are pasted into the
        /// statement as raw SQL text.
        /// </summary>
        protected List<Frage_Key> GetFrageKeyList(string frageSubSelect, string joinSql, string orderBy)
        {
            string sql = $"SELECT f.obj_id AS obj_id FROM ({frageSubSelect}) f {joinSql} {orderBy}";
            return DbQuery<Frage_Key>(sql);
        }

        public List<Frage_Suchergebnis> GetFragenList()
        {
            var subSelect = BueffelnHelper.GetService<IQueryAccess>().GetFrageSubselectThema();

            var sql = $"SELECT f.obj_id AS obj_id, CASE WHEN f.OrgId IS NULL OR OrgId = '' THEN f.Nr ELSE f.OrgId END AS OrgId, f.Fragentext, f.Fragentyp AS Fragentyp FROM ({subSelect}) f ORDER BY f.Nr";
            return DbQuery<Frage_Suchergebnis>(sql);
        }

        public Frage GetFrage(string frageId)
        {
            return DbGet<Frage>(frageId);
        }

        public int GetAnzahlFragen()
        {
            var subSelect = BueffelnHelper.GetService<IQueryAccess>().GetFrageSubselectThema(false);

            return GetAnzahlFragen(subSelect);
        }

        public int GetAnzahlFragen(Kapitel kapitel)
        {
            var subSelect = BueffelnHelper.GetService<IQueryAccess>().GetFrageSubselectKapitel(kapitel, false);

            return GetAnzahlFragen(subSelect);
        }

        public int GetAnzahlFragen(Unterkapitel unterkapitel)
        {
            var subSelect = BueffelnHelper.GetService<IQueryAccess>().GetFrageSubselectUnterkapitel(unterkapitel);

            return GetAnzahlFragen(subSelect);
        }

        protected int GetAnzahlFragen(string frageSubSelect)
        {
            string sql = $"SELECT COUNT(*) AS FragenCount FROM ({frageSubSelect}) f";
            // COUNT(*) always returns exactly one row, with the value 0 for an empty sub-select,
            // so FirstOrDefault finds a row here.
            return DbQuery<Frage_AnzahlFragen>(sql).FirstOrDefault().FragenCount;
        }

        public int GetAnzahlAlleFragen(string themaId)
        {
            // Counts straight from the Frage table by thema_id and bypasses the sub-select, so
            // restrictions applied by the sub-select do not affect this number.
            return DbExecuteScalar<int>("SELECT COUNT(*) FROM Frage WHERE thema_id = ?", themaId);
        }

        public virtual List<Frage_Suchergebnis> Search(string searchText, int maxItemCount, SearchType searchType)
        {
            // The exact-match modes bind the trimmed text as it is. The default mode binds a
            // %-wrapped copy for LIKE, so ' abc ' becomes 'abc' and '%abc%'.
            searchText = searchText.Trim();
            string suchText = "%" + searchText + "%";
            var subSelect = BueffelnHelper.GetService<IQueryAccess>().GetFrageSubselectThema();

            // DISTINCT is needed because the default mode LEFT JOINs answers and answer choices,
            // which gives one row per matching choice. Without it, one question could fill several
            // places within the LIMIT.
            string sql = "SELECT DISTINCT f.obj_id AS obj_id, CASE WHEN f.OrgId IS NULL OR OrgId = '' THEN f.Nr ELSE f.OrgId END AS OrgId, f.Fragentext AS Fragentext, f.Fragentyp AS Fragentyp";
            sql = $"{sql} FROM ({subSelect}) f";
            switch (searchType)
            {
                case SearchType.DirectlyFragenNummer:
                    sql = $"{sql} WHERE f.Nr = ?";
                    break;

                case SearchType.DirectlyFragentyp:
                    sql = $"{sql} WHERE f.Fragentyp = ? COLLATE NOCASE";
                    break;

                case SearchType.DirectlySearchFragenNummerOrgId:
                    // Compares OrgId, or Nr as text when OrgId is NULL. Unlike SELECT_ORGID, an
                    // empty OrgId is compared as empty and not replaced by Nr.
                    sql = $"{sql} WHERE IFNULL(f.OrgId, CAST(f.Nr AS text)) = ? COLLATE NOCASE";
                    break;

                default:
                    sql = sql + " LEFT JOIN Antwort a ON f.obj_id = a.frage_id ";
                    sql = sql + " LEFT JOIN AntwortAuswahl aa ON a.obj_id = aa.antwort_id ";
                    // The five placeholders are matched one-to-one by the five suchText arguments
                    // in the default branch below, so adding a condition also needs another
                    // argument there.
                    sql = sql + " WHERE (f.Fragentext LIKE ? OR f.Antworttext LIKE ? OR IFNULL(f.OrgId, CAST(f.Nr AS text)) LIKE ? OR a.Antworttext LIKE ? OR aa.Text LIKE ?)";
                    break;
            }
            // maxItemCount is formatted into the SQL text rather than bound as a parameter.
            sql = $"{sql} ORDER BY f.Nr LIMIT {maxItemCount.ToString()}";
            // The number of bound parameters differs by mode, so the statement runs in a second
            // switch whose cases must match the first.
            switch (searchType)
            {
                case SearchType.DirectlyFragenNummer:
                    return DbQuery<Frage_Suchergebnis>(sql, searchText).ToList();

                case SearchType.DirectlyFragentyp:
                    return DbQuery<Frage_Suchergebnis>(sql, searchText).ToList();

                case SearchType.DirectlySearchFragenNummerOrgId:
                    return DbQuery<Frage_Suchergebnis>(sql, searchText).ToList();

                default:
                    return DbQuery<Frage_Suchergebnis>(sql, suchText, suchText, suchText, suchText, suchText).ToList();
            }
        }

        public virtual List<Frage_Suchergebnis> GetPruefungsFragen_Thema(int pruefungAnzFragen)
        {
            var subSelect = BueffelnHelper.GetService<IQueryAccess>().GetFrageSubselectThema(true, true);

            // ORDER BY RANDOM() shuffles the questions in scope and LIMIT keeps pruefungAnzFragen
            // of them. Questions with Fragentyp 2 are never drawn. If fewer questions qualify, all
            // of them come back.
            string sql = $"SELECT f.obj_id AS obj_id, {SELECT_ORGID}, f.Fragentext AS Fragentext, f.Fragentyp AS Fragentyp FROM ({subSelect}) f WHERE f.Fragentyp <> 2 ORDER BY RANDOM() LIMIT {pruefungAnzFragen}";
            return DbQuery<Frage_Suchergebnis>(sql).ToList();
        }

        public List<Frage_Suchergebnis> GetPruefungsFragen_Kapitel(Kapitel kapitel)
        {
            var subSelect = BueffelnHelper.GetService<IQueryAccess>().GetFrageSubselectKapitel(kapitel);

            // Filters on f.kapitel_id on top of the chapter sub-select and takes the set size from
            // the chapter's own PruefungAnzFragen.
            return DbQuery<Frage_Suchergebnis>($"SELECT f.obj_id AS obj_id, {SELECT_ORGID}, f.Fragentext AS Fragentext, f.Fragentyp AS Fragentyp FROM ({subSelect}) f WHERE f.kapitel_id = ? AND f.Fragentyp <> 2 ORDER BY RANDOM() LIMIT {kapitel.PruefungAnzFragen}", kapitel.obj_id).ToList();
        }

        public List<Frage_Suchergebnis> GetPruefungsFragen_Kapitel(string kapitelId, int anzahlFragen)
        {
            var subSelect = BueffelnHelper.GetService<IQueryAccess>().GetFrageSubselectThema(true, true);

            string sql = $"SELECT f.obj_id AS obj_id, {SELECT_ORGID}, f.Fragentext AS Fragentext, f.Fragentyp AS Fragentyp FROM ({subSelect}) f";
            // The INNER JOIN drops questions whose chapter row does not exist, and the WHERE on
            // k.obj_id limits the draw to the given chapter id.
            sql += $" INNER JOIN Kapitel k ON f.kapitel_id = k.obj_id";
            sql += $" WHERE k.obj_id = ? AND f.Fragentyp <> 2 ORDER BY RANDOM() LIMIT {anzahlFragen}";

            return DbQuery<Frage_Suchergebnis>(sql, kapitelId).ToList();
        }

        public List<Frage_Suchergebnis> GetPruefungsFragen_Unterkapitel(string unterkapitelId, int anzahlFragen)
        {
            var subSelect = BueffelnHelper.GetService<IQueryAccess>().GetFrageSubselectThema(true, true);

            string sql = $"SELECT f.obj_id AS obj_id, {SELECT_ORGID}, f.Fragentext AS Fragentext, f.Fragentyp AS Fragentyp FROM ({subSelect}) f";
            // Also requires an existing chapter row, so a question in the sub-chapter without a
            // matching Kapitel row is not drawn.
            sql += $" INNER JOIN Kapitel k ON f.kapitel_id = k.obj_id";
            // Questions are matched by their own sub-chapter, so only questions of the requested
            // sub-chapter can be drawn.
            sql += $" INNER JOIN Unterkapitel uk ON f.unterkapitel_id = uk.obj_id";
            sql += $" WHERE uk.obj_id = ? AND f.Fragentyp <> 2 ORDER BY RANDOM() LIMIT {anzahlFragen}";

            return DbQuery<Frage_Suchergebnis>(sql, unterkapitelId).ToList();
        }

        public void InsertFromWebService(object obj)
        {
            if (obj is Frage frage)
            {
                // Stamps the refresh start time. Because the row is inserted or replaced, a
                // question already stored under the same primary key is overwritten completely.
                frage.FrageAktualisiertAm = this.fragenkatalogAktualisierenStartDate.ToUnixTimestamp();
                DbInsertOrReplace<Frage>(frage);
            }
            else
            {
                // A wrong type is reported in the background instead of thrown, and the call
                // returns normally.
                ExceptionHandler.ReportBackgroundException(new InvalidCastException($"{this.GetType().Name} - InsertFromWebService - Incorrect Type"), "");
            }
        }

        public void UpdateFromWebService<T>(T obj)
        {
            if (obj is Frage updFrage)
            {
                try
                {
                    // The web-service values are merged into the stored row instead of replacing
                    // it, so columns the merger leaves alone keep their local values. Any
                    // exception in these steps is reported and swallowed.
                    var existingFrage = DbGet<Frage>(updFrage.obj_id);
                    BueffelnHelper.GetService<IWebServiceObjectMerger>().UpdateDbObjectFromWsObject(existingFrage, updFrage);
                    existingFrage.FrageAktualisiertAm = this.fragenkatalogAktualisierenStartDate.ToUnixTimestamp();
                    DbUpdate<Frage>(existingFrage);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.ReportBackgroundException(ex, false, "FrageAccess.UpdateFromWebService Fehler", "Frage -> ID:" + updFrage.obj_id);
                }
            }
            else
            {
                ExceptionHandler.ReportBackgroundException(new InvalidCastException($"{this.GetType().Name} - UpdateFromWebService - Incorrect Type"), "");
            }
        }

        public void DeleteFromWebService(string objId)
        {
            try
            {
                // Dependent score rows are removed first. Failures here are ignored so the
                // question itself is still deleted below, but a failure of DbDelete is not caught
                // and reaches the caller.
                DbExecute("DELETE FROM FrageScore WHERE frage_id = ?", objId);
                DbExecute("DELETE FROM Scores WHERE frage_id = ?", objId);
            }
            catch (Exception)
            {
            }
            DbDelete<Frage>(objId);
        }

        public void SetFrageAktualisiertAm(string frageId)
        {
            try
            {
                // Stamps only when a refresh was prepared. Errors are swallowed, so a failed stamp
                // does not end the refresh.
                if (this.fragenkatalogAktualisierenStartDate != DateTime.MinValue)
                {
                    DbExecute("UPDATE Frage SET FrageAktualisiertAm = ? WHERE obj_id = ?", this.fragenkatalogAktualisierenStartDate.ToUnixTimestamp(), frageId);
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion "IFrageAccess Implementation"
    }
}
