/*
 * Declares queries over Frage, score and Thema data. Most of them come in three overloads: no
 * argument, a Kapitel, or an Unterkapitel. GetScore adds a fourth that takes a Thema. Every member
 * returns a value: a DTO list, a count, a DateTime, a single item, a bool or a string, and none is
 * void.
 */
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using System;
using System.Collections.Generic;

namespace Bueffeln
{
    public interface IQueryAccess
    {
        /// <summary>
        /// The three GetFrageSubselect methods return a string, not results. The Thema variant
        /// takes two flags that default to withIapFilter true and isPruefung false. The Kapitel
        /// variant takes only withIapFilter, and the Unterkapitel variant takes no flag.
        /// </summary>
        string GetFrageSubselectThema(bool withIapFilter = true, bool isPruefung = false);
        string GetFrageSubselectKapitel(Kapitel kapitel, bool withIapFilter = true);
        string GetFrageSubselectUnterkapitel(Unterkapitel unterkapitel);

        List<Frage_Suchergebnis> GetFalscheFragen();
        List<Frage_Suchergebnis> GetAktualisierteFragen();

        FrageScore_Statistik GetCircleDiagramStatistik();
        FrageScore_Statistik GetCircleDiagramStatistik(Kapitel kapitel);
        FrageScore_Statistik GetCircleDiagramStatistik(Unterkapitel unterkapitel);

        Query_Score GetScore();
        Query_Score GetScore(Thema thema);
        Query_Score GetScore(Kapitel kapitel);
        Query_Score GetScore(Unterkapitel unterkapitel);

        /// <summary>
        /// Takes one day as a DateTime and returns the same Query_Score type as the GetScore
        /// overloads.
        /// </summary>
        Query_Score GetTagesScore(DateTime day);

        List<FrageScore> GetFragenScores();
        List<FrageScore> GetFragenScores(Kapitel kapitel);
        List<FrageScore> GetFragenScores(Unterkapitel unterkapitel);

        int GetAnzahlWiederholungsfragen();
        int GetAnzahlWiederholungsfragen(Kapitel kapitel);
        int GetAnzahlWiederholungsfragen(Unterkapitel unterkapitel);

        /// <summary>
        /// Returns a DateTime value type, so an absent date cannot be expressed as null.
        /// </summary>
        DateTime GetNextFollowUpDate();
        DateTime GetNextFollowUpDate(Kapitel kapitel);
        DateTime GetNextFollowUpDate(Unterkapitel unterkapitel);

        int GetAnzahlUngelernteFragen();
        int GetAnzahlUngelernteFragen(Kapitel kapitel);
        int GetAnzahlUngelernteFragen(Unterkapitel unterkapitel);

        List<FragenListItem> GetFragenListItems();
        /// <summary>
        /// Single items are looked up by a string id, named frageId here and frage_id in
        /// GetFrageDetailItem.
        /// </summary>
        FragenListItem GetFragenListItem(string frageId);

        FrageDetailItem GetFrageDetailItem(string frage_id);
        int GetAllFragenCount();

        List<FragenStatistikDetailItem> GetFragenStatistikDetail();
        List<FragenStatistikDetailItem> GetFragenStatistikDetail(Kapitel kapitel);
        List<FragenStatistikDetailItem> GetFragenStatistikDetail(Unterkapitel unterkapitel);
        FrageScore GetFrageScore(string frageId);
        bool IsIconInDB();

        List<Thema> LoadDownloadedThemen();
    }
}
