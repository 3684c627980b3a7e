/*
 * Builds SQL text for question lists and statistics and runs it through the DbQuery and
 * DbExecuteScalar helpers inherited from AccessBase. The three GetFrageSubselect methods each
 * return a SELECT f.* subquery: one for the current Thema, one for a Kapitel and one for an
 * Unterkapitel. Most public methods wrap such a subquery in an outer query that joins FrageScore
 * or Scores and map the rows to DTOs. Thema, Kapitel and Unterkapitel overloads all feed one
 * string-taking method, so each statistic has the same shape at every level. Some queries branch
 * on the Lernalgorithmus from BueffelnHelper.GetDbSettings at call time.
 */
using System;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using Bueffeln.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace Bueffeln.DbAccess
{
    public class QueryAccess : AccessBase, IQueryAccess
    {
        public QueryAccess()
        {
            new FrageScoreAccess();
        }

        /// <summary>
        /// Returns the question subquery for the current Thema. The IAP filter from
        /// IKapitelIapHandler is added only when withIapFilter is set and GetFragenLimit returns an
        /// empty string. A non-empty limit string is appended verbatim after the WHERE clause. When
        /// isPruefung is false, questions in chapters with IsPruefungOnly = 1 are excluded, but
        /// questions without a chapter stay in.
        /// </summary>
        public string GetFrageSubselectThema(bool withIapFilter = true, bool isPruefung = false)
        {
            var thema = BueffelnHelper.GetService<IThemaAccess>(true).GetThema();
            var kapitelFilter = BueffelnHelper.GetService<IKapitelFilterHandler>(true).GetFilter(thema.obj_id);
            var fragenLimit = BueffelnHelper.GetService<IFrageHandler>(true).GetFragenLimit();
            
            // 1 = 1 is a neutral predicate, so the slot can be spliced into the AND chain
            // unchanged when no filter applies.
            string iapFilter = "1 = 1";

            if (withIapFilter && string.IsNullOrEmpty(fragenLimit))
            {
                iapFilter = BueffelnHelper.GetService<IKapitelIapHandler>(true).GetSqlFilter();
            }

            string pruefungFilter = "1 = 1";

            if (!isPruefung)
            {
                pruefungFilter = "(k.obj_id IS NULL OR k.IsPruefungOnly != 1)";
            }
            
            string sql;

            // Without a chapter filter, the LEFT JOIN lets questions with no chapter pass through
            // (k.obj_id IS NULL), and rows are limited by the Thema id.
            if (string.IsNullOrEmpty(kapitelFilter))
            {
                sql =
                    $@"SELECT f.*  FROM Frage f 
                        LEFT JOIN Kapitel k ON f.kapitel_id = k.obj_id
                        LEFT JOIN Unterkapitel uk ON uk.obj_id = f.unterkapitel_id 
                        LEFT JOIN FrageScore fw ON f.obj_id = fw.frage_id 
                        LEFT JOIN Thema t ON t.obj_id = f.thema_id
                        WHERE (k.obj_id IS NULL OR k.IsAktiv = 1) AND {iapFilter} AND f.thema_id = '{thema.obj_id}' AND {pruefungFilter}
                        {fragenLimit}";
            }
            else
            {
                // With a chapter filter, the INNER JOIN drops chapterless questions and only the
                // chapter ids decide membership, since there is no thema_id condition here.
                // kapitelFilter therefore has to be a comma-separated list of SQL values that is
                // valid inside IN (...).
                sql =
                    $@"SELECT f.* FROM Frage f 
                        INNER JOIN Kapitel k ON f.kapitel_id = k.obj_id
                        LEFT JOIN Unterkapitel uk ON uk.obj_id = f.unterkapitel_id 
                        LEFT JOIN FrageScore fw ON f.obj_id = fw.frage_id 
                        LEFT JOIN Thema t ON t.obj_id = f.thema_id
                        WHERE k.IsAktiv = 1 AND k.obj_id IN ({kapitelFilter}) AND {iapFilter} AND {pruefungFilter}
                        {fragenLimit}";
            }

            return sql;
        }

        /// <summary>
        /// With withIapFilter, the chapter must be active and the IAP filter applies. Without it,
        /// only the chapter id is matched, so inactive chapters are included, which is what
        /// GetCircleDiagramStatistik(Kapitel) asks for by passing false.
        /// </summary>
        public string GetFrageSubselectKapitel(Kapitel kapitel, bool withIapFilter = true)
        {
            if (withIapFilter)
            {
                string iapFilter = BueffelnHelper.GetService<IKapitelIapHandler>(true).GetSqlFilter();

                return string.Format(@"SELECT f.* FROM Frage f 
                        INNER JOIN Kapitel k ON f.kapitel_id = k.obj_id 
                        LEFT JOIN Unterkapitel uk ON uk.obj_id = f.unterkapitel_id 
                        LEFT JOIN Thema t ON t.obj_id = f.thema_id
                        WHERE k.IsAktiv = 1 AND f.kapitel_id = '{0}' AND {1}", kapitel.obj_id, iapFilter);
            }

            return string.Format(
                "SELECT f.* FROM Frage f INNER JOIN Kapitel k ON f.kapitel_id = k.obj_id WHERE f.kapitel_id = '{0}'",
                kapitel.obj_id);
        }

        /// <summary>
        /// Matches the subchapter id only, with no active, IAP or exam-only condition.
        /// </summary>
        public string GetFrageSubselectUnterkapitel(Unterkapitel unterkapitel)
        {
            return string.Format(
                "SELECT f.* FROM Frage f WHERE f.unterkapitel_id = '{0}'",
                unterkapitel.obj_id);
        }

        /// <summary>
        /// Lists questions whose FrageScore has correctInRow = 0, sorted by Nr. OrgId falls back to
        /// Nr when it is NULL or empty. Questions without a FrageScore row are excluded by the
        /// INNER JOIN.
        /// </summary>
        public virtual List<Frage_Suchergebnis> GetFalscheFragen()
        {
            // The subquery is fetched through the registered IQueryAccess service rather than this
            // instance, so the registered implementation decides the filters.
            var frageSubselect = BueffelnHelper.GetService<IQueryAccess>(true).GetFrageSubselectThema(true, false);
            
            string sql = "SELECT f.obj_id AS obj_id,CASE WHEN f.OrgId IS NULL OR OrgId = '' THEN f.Nr ELSE f.OrgId END AS OrgId, f.Fragentext AS Fragentext FROM (" + frageSubselect + ") f " +
                "INNER JOIN FrageScore fw ON f.obj_id = fw.frage_id AND fw.correctInRow = 0 ORDER BY f.Nr";

            return DbQuery<Frage_Suchergebnis>(sql).ToList();
        }

        /// <summary>
        /// Lists questions updated no earlier than 30 days before the Thema's LastUpdate, compared
        /// as Unix timestamps against FrageAktualisiertAm. For example, a LastUpdate on day 40 of a
        /// year gives a cutoff of day 10.
        /// </summary>
        public virtual List<Frage_Suchergebnis> GetAktualisierteFragen()
        {
            var thema = BueffelnHelper.GetService<IThemaAccess>(true).GetThema();
            var frageSubselect = BueffelnHelper.GetService<IQueryAccess>(true).GetFrageSubselectThema(true, false);
            string sql = "SELECT f.obj_id AS obj_id,CASE WHEN f.OrgId IS NULL OR OrgId = '' THEN f.Nr ELSE f.OrgId END AS OrgId, f.Fragentext AS Fragentext FROM (" + frageSubselect + ") f " +
                "WHERE f.FrageAktualisiertAm >= ? ORDER BY f.Nr";
            return DbQuery<Frage_Suchergebnis>(sql, ((DateTime)thema.LastUpdate.ToDateTimeBueffelnFormat().AddDays(-30)).ToUnixTimestamp()).ToList();
        }

        public int GetAnzahlWiederholungsfragen()
        {
            var frageSubSelect = BueffelnHelper.GetService<IQueryAccess>(true).GetFrageSubselectThema(true, false);
            return GetAnzahlWiederholungsfragen(frageSubSelect);
        }

        public int GetAnzahlWiederholungsfragen(Kapitel kapitel)
        {
            var frageSubSelect = BueffelnHelper.GetService<IQueryAccess>(true).GetFrageSubselectKapitel(kapitel);
            return GetAnzahlWiederholungsfragen(frageSubSelect);
        }

        public int GetAnzahlWiederholungsfragen(Unterkapitel unterkapitel)
        {
            var frageSubSelect = BueffelnHelper.GetService<IQueryAccess>(true).GetFrageSubselectUnterkapitel(unterkapitel);
            return GetAnzahlWiederholungsfragen(frageSubSelect);
        }

        /// <summary>
        /// Counts subquery questions whose FrageScore is below 0.9. Under the two SchnellesLernen
        /// algorithms every such question counts; under any other algorithm only those with
        /// followUpDate at or before now are counted. COUNT(*) always yields one row, so First()
        /// gets 0 rather than failing when nothing matches.
        /// </summary>
        protected int GetAnzahlWiederholungsfragen(string frageSubSelect)
        {
            string sql;

            if (BueffelnHelper.GetDbSettings().Lernalgorithmus == Lernalgorithmus.SchnellesLernenBis50 || BueffelnHelper.GetDbSettings().Lernalgorithmus == Lernalgorithmus.SchnellesLernenBis100)
            {
                sql = "SELECT COUNT(*) AS FragenCount FROM (" + frageSubSelect + ") f " +
                    "INNER JOIN FrageScore fw ON f.obj_id = fw.frage_id WHERE Score < 0.9";

                var result = DbQuery<Frage_AnzahlFragen>(sql).First();
                return result.FragenCount;
            }

            sql = "SELECT COUNT(*) AS FragenCount FROM ("+ frageSubSelect +") f " +
                "INNER JOIN FrageScore fw ON f.obj_id = fw.frage_id WHERE Score < 0.9 AND fw.followUpDate <= ?";
            var result2 = DbQuery<Frage_AnzahlFragen>(sql, DateTime.Now.ToUnixTimestamp()).First();
            return result2.FragenCount;
        }
         
        public DateTime GetNextFollowUpDate()
        {
            var frageSubSelect = BueffelnHelper.GetService<IQueryAccess>(true).GetFrageSubselectThema(true, false);
            return GetNextFollowUpDate(frageSubSelect);
        }

        public DateTime GetNextFollowUpDate(Kapitel kapitel)
        {
            var frageSubSelect = BueffelnHelper.GetService<IQueryAccess>(true).GetFrageSubselectKapitel(kapitel);
            return GetNextFollowUpDate(frageSubSelect);
        }

        public DateTime GetNextFollowUpDate(Unterkapitel unterkapitel)
        {
            var frageSubSelect = BueffelnHelper.GetService<IQueryAccess>(true).GetFrageSubselectUnterkapitel(unterkapitel);
            return GetNextFollowUpDate(frageSubSelect);
        }

        /// <summary>
        /// Finds the earliest followUpDate, read as Unix seconds, among questions scoring below
        /// 0.9. IFNULL turns the NULL from an empty MIN into 0, and 0 maps to DateTime.MinValue,
        /// meaning there is no such question.
        /// </summary>
        protected DateTime GetNextFollowUpDate(string frageSubSelect)
        {
            string sql = "SELECT IFNULL(MIN(fw.followUpDate),0) AS FollowUpDate FROM (" + frageSubSelect + ") f " +
                "INNER JOIN FrageScore fw ON f.obj_id = fw.frage_id WHERE Score < 0.9";

            var dt = DbExecuteScalar<int>(sql);

            if (dt != 0)
            {
                return dt.UnixTimeStampToDateTime();
            }

            return DateTime.MinValue;
        }

        public int GetAnzahlUngelernteFragen()
        {
            var frageSubSelect = BueffelnHelper.GetService<IQueryAccess>(true).GetFrageSubselectThema(true, false);
            return GetAnzahlUngelernteFragen(frageSubSelect);
        }

        public int GetAnzahlUngelernteFragen(Kapitel kapitel)
        {
            var frageSubSelect = BueffelnHelper.GetService<IQueryAccess>(true).GetFrageSubselectKapitel(kapitel);
            return GetAnzahlUngelernteFragen(frageSubSelect);
        }

        public int GetAnzahlUngelernteFragen(Unterkapitel unterkapitel)
        {
            var frageSubSelect = BueffelnHelper.GetService<IQueryAccess>(true).GetFrageSubselectUnterkapitel(unterkapitel);
            return GetAnzahlUngelernteFragen(frageSubSelect);
        }

        /// <summary>
        /// The LEFT JOIN with IS NULL keeps only questions that have no FrageScore row at all.
        /// </summary>
        protected int GetAnzahlUngelernteFragen(string frageSubSelect)
        {
            string sql = "SELECT COUNT(*) AS FragenCount FROM (" + frageSubSelect + ") f " +
                         "LEFT JOIN FrageScore fw ON f.obj_id = fw.frage_id WHERE fw.frage_id IS NULL";

            var result = DbQuery<Frage_AnzahlFragen>(sql).First();
            return result.FragenCount;
        }

        /// <summary>
        /// Uses the Thema subquery without the IAP filter; exam-only chapters stay excluded because
        /// isPruefung keeps its default of false.
        /// </summary>
        public FrageScore_Statistik GetCircleDiagramStatistik()
        {
            var frageSubselect = BueffelnHelper.GetService<IQueryAccess>(true).GetFrageSubselectThema(false);
            return GetCircleDiagramStatistik(frageSubselect);
        }

        public FrageScore_Statistik GetCircleDiagramStatistik(Kapitel kapitel)
        {
            var frageSubselect = BueffelnHelper.GetService<IQueryAccess>(true).GetFrageSubselectKapitel(kapitel, false);
            return GetCircleDiagramStatistik(frageSubselect);
        }

        public FrageScore_Statistik GetCircleDiagramStatistik(Unterkapitel unterkapitel)
        {
            var frageSubselect = BueffelnHelper.GetService<IQueryAccess>(true).GetFrageSubselectUnterkapitel(unterkapitel);
            return GetCircleDiagramStatistik(frageSubselect);
        }

        /// <summary>
        /// Sorts scored questions into three buckets: score exactly 1, strictly between 0 and 1,
        /// and exactly 0. For example, scores 1, 0.5, 0.5 and 0 give 1, 2 and 1. Unscored questions
        /// drop out through the INNER JOIN.
        /// </summary>
        private FrageScore_Statistik GetCircleDiagramStatistik(string frageSubSelect)
        {
            string sql = "SELECT SUM(CASE WHEN fw.score = 1 THEN 1 ELSE 0 END) AS FragenCount_Richtig, " +
                "SUM(CASE WHEN fw.score > 0 AND fw.score < 1 THEN 1 ELSE 0 END) AS FragenCount_TeilweiseRichtig, " +
                "SUM(CASE WHEN fw.score = 0 THEN 1 ELSE 0 END) AS FragenCount_Falsch " +
                "FROM (" + frageSubSelect + ") f " +
                "INNER JOIN FrageScore fw ON f.obj_id = fw.frage_id";

            return DbQuery<FrageScore_Statistik>(sql).FirstOrDefault();
        }

        /// <summary>
        /// Returns the mean score as a percentage, with unscored questions counted as 0. For
        /// example, two questions scored 1 and two unscored give 2 * 100 / 4 = 50.
        /// </summary>
        public Query_Score GetScore()
        {
            var frageSubselect = BueffelnHelper.GetService<IQueryAccess>(true).GetFrageSubselectThema(false);
            string sql = "SELECT SUM(IFNULL(fw.score, 0)) * 100 / COUNT(*) AS Score FROM (" + frageSubselect + ") f " +
                "LEFT JOIN FrageScore fw ON f.obj_id = fw.frage_id";

            return DbQuery<Query_Score>(sql).FirstOrDefault();
        }

        /// <summary>
        /// Unlike GetScore(), these overloads query Frage directly with a parameter, so inactive,
        /// exam-only and IAP-filtered questions are included.
        /// </summary>
        public Query_Score GetScore(Thema thema)
        {
            return DbQuery<Query_Score>("SELECT SUM(IFNULL(fw.score, 0)) * 100 / COUNT(*) AS Score " +
                                      "FROM Frage f " +
                                      "LEFT JOIN FrageScore fw ON f.obj_id = fw.frage_id " +
                                      "WHERE f.thema_id = ?", thema.obj_id).FirstOrDefault();
        }

        public Query_Score GetScore(Kapitel kapitel)
        {
            return DbQuery<Query_Score>("SELECT SUM(IFNULL(fw.score, 0)) * 100 / COUNT(*) AS Score " +
                                       "FROM Frage f " +
                                       "LEFT JOIN FrageScore fw ON f.obj_id = fw.frage_id " +
                                       "WHERE f.kapitel_id = ?", kapitel.obj_id).FirstOrDefault();
        }

        public Query_Score GetScore(Unterkapitel unterkapitel)
        {
            return DbQuery<Query_Score>("SELECT SUM(IFNULL(fw.score, 0)) * 100 / COUNT(*) AS Score " +
                                      "FROM Frage f " +
                                      "LEFT JOIN FrageScore fw ON f.obj_id = fw.frage_id " +
                                      "WHERE f.unterkapitel_id = ?", unterkapitel.obj_id).FirstOrDefault();
        }

        public Query_Score GetTagesScore(DateTime day)
        {
            if (BueffelnHelper.GetDbSettings().Lernalgorithmus == Lernalgorithmus.SchnellesLernenBis50 ||
                BueffelnHelper.GetDbSettings().Lernalgorithmus == Lernalgorithmus.SchnellesLernenBis100)
                {
                    return GetTagesScore_SchnellesLernen(day);
                }

                return GetTagesScore_BueffelnAlgorithmus(day);
        }

        /// <summary>
        /// For each Scores row a saved before the end of day under the current algorithm, cnt
        /// counts rows b of the same question with a.savetime &lt;= b.savetime and b.savetime
        /// before that bound. Row a counts itself, so cnt 1 marks the latest entry. Rows with cnt
        /// up to 3 are weighted (4 - cnt) / 6, that is 3/6, 2/6 and 1/6. For example, latest scores
        /// 0.6, 0.3 and 0.3 give 0.3 + 0.1 + 0.05 = 0.45. The sum is divided by the subquery's
        /// question count and scaled to a rounded percentage.
        /// </summary>
        private Query_Score GetTagesScore_BueffelnAlgorithmus(DateTime day)
        {
            var frageSubselect = BueffelnHelper.GetService<IQueryAccess>(true).GetFrageSubselectThema(false);
            string sql = "SELECT Round( SUM(scoreFragen.score * ( 4 -  scoreFragen.cnt) / 6) / noq.numberOfQuestions * 100) as Score\r\n " +
                            "FROM (\r\n"+
                                  "SELECT a.frage_id, a.savetime, a.score, count(b.frage_id) AS cnt\r\n " +
                                  "FROM Scores a\r\n "+
                                  "INNER JOIN (" + frageSubselect + ") f ON a.frage_id = f.obj_id\r\n "+
                                  "LEFT JOIN Scores b ON a.frage_id = b.frage_Id AND a.savetime <= b.savetime AND b.savetime < ? and b.Lernalgorithmus = ?\r\n" +
                                  "WHERE a.savetime < ? and a.Lernalgorithmus = ?\r\n" +
                                  "GROUP BY a.frage_id, a.savetime, a.score) scoreFragen\r\n" +
               
                                  "CROSS JOIN\r\n" +
               
                                  "(SELECT count(*) AS numberOfQuestions FROM (" + frageSubselect + ") f) AS noq\r\n" +
               
                               "WHERE scoreFragen.cnt <=3\r\n" +
                            "";

            // The start of the next day makes the whole of day count. The four placeholders take
            // the bound and the algorithm in the order they appear in the SQL.
            var untilDate = day.Date.AddDays(1).ToUnixTimestamp();
           
            return DbQuery<Query_Score>(sql, untilDate, (int)BueffelnHelper.GetDbSettings().Lernalgorithmus, untilDate, (int)BueffelnHelper.GetDbSettings().Lernalgorithmus).FirstOrDefault();
        }

        /// <summary>
        /// Uses the same ranking as the weighted variant, but sums only cnt = 1, each question's
        /// latest score, unweighted. For example, four questions with latest scores 1, 0.5, 0.5 and
        /// none give 2 / 4 * 100 = 50.
        /// </summary>
        private Query_Score GetTagesScore_SchnellesLernen(DateTime day)
        {
            var frageSubselect = BueffelnHelper.GetService<IQueryAccess>(true).GetFrageSubselectThema(false);
            string sql = "SELECT Round( SUM(scoreFragen.score) / noq.numberOfQuestions * 100) as Score\r\n " +
                            "FROM (\r\n" +
                                  "SELECT a.frage_id, a.savetime, a.score, count(b.frage_id) AS cnt\r\n " +
                                  "FROM Scores a\r\n " +
                                  "INNER JOIN (" + frageSubselect + ") f ON a.frage_id = f.obj_id\r\n " +
                                  "LEFT JOIN Scores b ON a.frage_id = b.frage_Id AND a.savetime <= b.savetime AND b.savetime < ? and b.Lernalgorithmus = ?\r\n" +
                                  "WHERE a.savetime < ? and a.Lernalgorithmus = ?\r\n" +
                                  "GROUP BY a.frage_id, a.savetime, a.score) scoreFragen\r\n" +
               
                                  "CROSS JOIN\r\n" +
               
                                  "(SELECT count(*) AS numberOfQuestions FROM (" + frageSubselect + ") f) AS noq\r\n" +
               
                               "WHERE scoreFragen.cnt = 1\r\n" +
                            "";

            var untilDate = day.Date.AddDays(1).ToUnixTimestamp();

            return DbQuery<Query_Score>(sql, untilDate, (int)BueffelnHelper.GetDbSettings().Lernalgorithmus, untilDate, (int)BueffelnHelper.GetDbSettings().Lernalgorithmus).FirstOrDefault();
        }

        /// <summary>
        /// Returns true when any Gebiet row has a non-null Icon_id; the matching rows are loaded
        /// and then counted.
        /// </summary>
        public bool IsIconInDB()
        {
            string sql = "SELECT Icon_id FROM Gebiet WHERE Icon_id IS NOT NULL";
            return DbQuery<Gebiet>(sql).Count > 0;
        }

        /// <summary>
        /// These overloads call the subquery builders on this instance, not through the registered
        /// service.
        /// </summary>
        public List<FrageScore> GetFragenScores()
        {
            return GetFragenScores(GetFrageSubselectThema(true));
        }

        public List<FrageScore> GetFragenScores(Kapitel kapitel)
        {
            return GetFragenScores(GetFrageSubselectKapitel(kapitel));
        }

        public List<FrageScore> GetFragenScores(Unterkapitel unterkapitel)
        {
            return GetFragenScores(GetFrageSubselectUnterkapitel(unterkapitel));
        }

        protected List<FrageScore> GetFragenScores(string frageSubSelect)
        {
            string sql = "SELECT fw.* FROM (" + frageSubSelect + ") f " + 
                         "INNER JOIN FrageScore fw ON f.obj_id = fw.frage_id";

            return DbQuery<FrageScore>(sql);
        }

        /// <summary>
        /// Lists the correct answer texts of every question in the current Thema, ordered by Nr.
        /// Free is 1 when the question also appears in the filtered Thema subquery, so filtered-out
        /// questions still appear, with Free 0.
        /// </summary>
        public List<FragenListItem> GetFragenListItems()
        {
            var thema = BueffelnHelper.GetService<IThemaAccess>(true).GetThema();

            return
                DbQuery<FragenListItem>(@"SELECT DISTINCT a.frage_id AS frage_id, a.Antworttext AS Text, CASE WHEN f2.obj_id IS NULL THEN 0 ELSE 1 END AS Free
                                                        FROM frage f1                                                       
                                                        LEFT JOIN (" + GetFrageSubselectThema() + @") f2 ON f1.obj_id = f2.obj_id
                                                        INNER JOIN Antwort a ON f1.obj_id = a.frage_id                                                      
                                                        WHERE a.IsKorrekt = 1 AND f1.thema_id = ?
                                                        ORDER BY f1.Nr", thema.obj_id).ToList();
        }

        /// <summary>
        /// Loads one question's correct answer together with its image and audio data; a null id is
        /// sent as an empty string.
        /// </summary>
        public FragenListItem GetFragenListItem(string frageId)
        {
            return
                DbQuery<FragenListItem>(@"SELECT a.frage_id AS frage_id, a.Antworttext AS Text, b.Daten As Bild, d.Daten AS Audio
                                                        FROM Frage f 
                                                        INNER JOIN Antwort a ON f.obj_id = a.frage_id
                                                        LEFT JOIN Bild b ON b.frage_id = f.obj_id
                                                        LEFT JOIN Datei d ON d.frage_id = f.obj_id
                                                        WHERE a.IsKorrekt = 1 and a.frage_id = ?
                                                        ORDER BY f.Nr", frageId ?? string.Empty).FirstOrDefault();
        }

        /// <summary>
        /// Like GetFragenListItem, but adds the hint and image metadata and leaves out audio; only
        /// the first returned row is kept.
        /// </summary>
        public FrageDetailItem GetFrageDetailItem(string frage_id)
        {
            return
                DbQuery<FrageDetailItem>(@"SELECT a.frage_id, a.obj_id AS antwort_id, a.Antworttext AS Text, b.Daten As Bild, f.hinweis AS Hinweis, b.ContentType AS BildContentType, b.Filename AS BildFileName
                                                        FROM Frage f 
                                                        INNER JOIN Antwort a ON f.obj_id = a.frage_id
                                                        LEFT JOIN Bild b ON b.frage_id = f.obj_id
                                                        WHERE a.IsKorrekt = 1 AND f.obj_id = ?", frage_id).FirstOrDefault();
        }

        /// <summary>
        /// Counts the Thema's questions outside exam-only chapters, ignoring active flags, the IAP
        /// filter and chapter selection.
        /// </summary>
        public int GetAllFragenCount()
        {
            var thema = BueffelnHelper.GetService<IThemaAccess>(true).GetThema();
            return DbExecuteScalar<int>(@"SELECT count(*) FROM Frage f LEFT JOIN Kapitel k ON f.kapitel_id = k.obj_id WHERE f.thema_id = ? AND (k.obj_id IS NULL OR k.IsPruefungOnly != 1)", thema.obj_id ?? string.Empty);
        }

        public List<FragenStatistikDetailItem> GetFragenStatistikDetail()
        {
            return GetFragenStatistikDetail(GetFrageSubselectThema(true));
        }

        public List<FragenStatistikDetailItem> GetFragenStatistikDetail(Kapitel kapitel)
        {
            return GetFragenStatistikDetail(GetFrageSubselectKapitel(kapitel));
        }

        public List<FragenStatistikDetailItem> GetFragenStatistikDetail(Unterkapitel unterkapitel)
        {
            return GetFragenStatistikDetail(GetFrageSubselectUnterkapitel(unterkapitel));
        }

        /// <summary>
        /// Score is -1 for questions without a FrageScore row, so an unscored question can be told
        /// apart from a score of 0.
        /// </summary>
        private List<FragenStatistikDetailItem> GetFragenStatistikDetail(string frageSubSelect)
        {
            return 
                DbQuery<FragenStatistikDetailItem>(@"SELECT DISTINCT fr.obj_id AS FrageId, fr.Fragentext AS Frage, fr.Nr AS Nr, fr.Fragentyp AS Fragentyp, fr.OrgId AS OrgId, CASE WHEN fs.score IS NULL THEN -1 ELSE fs.score END AS Score
                                                        FROM (" + frageSubSelect + @") fr
                                                        LEFT JOIN FrageScore fs ON fs.frage_id = fr.obj_id").ToList();
        }

        /// <summary>
        /// A null id is sent as an empty string; with no match, the result is the default value.
        /// </summary>
        public FrageScore GetFrageScore(string frageId)
        {
            string sql = "SELECT * FROM FrageScore WHERE frage_id=?";
            return DbQuery<FrageScore>(sql, frageId ?? string.Empty).FirstOrDefault();
        }

        /// <summary>
        /// Returns only themes that have at least one question; grouping collapses the join to one
        /// row per theme.
        /// </summary>
        public List<Thema> LoadDownloadedThemen()
        {
            return
                DbQuery<Thema>(@"SELECT thema.Bezeichnung, thema.InappId, thema.obj_id FROM Thema INNER JOIN Frage ON thema.obj_id = frage.thema_id GROUP BY thema.Bezeichnung, thema.InappId, thema.obj_id").ToList();
        }        
    }
}
