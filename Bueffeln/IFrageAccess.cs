/*
 * Declares reading Frage data: key lists and counts for the whole set, a Kapitel or an
 * Unterkapitel, lookup of a single Frage, search, Pruefung question sets, and date marking for
 * catalogue updates.
 */
using Bueffeln.Dtos.Database;
using System;
using System.Collections.Generic;

namespace Bueffeln
{
    public interface IFrageAccess : IFragenkatalogUpdateAccessBase
    {
        List<Frage_Key> GetFrageKeyList();

        List<Frage_Key> GetFrageKeyList(Kapitel kapitel);

        List<Frage_Key> GetFrageKeyList(Unterkapitel unterkapitel);

        int GetAnzahlFragen();

        int GetAnzahlFragen(Kapitel kapitel);

        int GetAnzahlFragen(Unterkapitel unterkapitel);

        /// <summary>
        /// Unlike the other counts, this one takes an explicit thema id.
        /// </summary>
        int GetAnzahlAlleFragen(string themaId);

        Frage GetFrage(string frageId);

        /// <summary>
        /// Results are limited by maxItemCount and selected by SearchType.
        /// </summary>
        List<Frage_Suchergebnis> Search(string searchText, int maxItemCount, SearchType searchType);

        /// <summary>
        /// The thema-wide selection takes the wanted number of questions, while the overload taking
        /// a Kapitel object takes no count.
        /// </summary>
        List<Frage_Suchergebnis> GetPruefungsFragen_Thema(int pruefungAnzFragen);

        List<Frage_Suchergebnis> GetPruefungsFragen_Kapitel(Kapitel kapitel);

        List<Frage_Suchergebnis> GetPruefungsFragen_Kapitel(string kapitelId, int anzahlFragen);

        List<Frage_Suchergebnis> GetPruefungsFragen_Unterkapitel(string unterkapitelId, int anzahlFragen);
        /// <summary>
        /// Takes a start date; SetFrageAktualisiertAm marks a single Frage by id.
        /// </summary>
        void PrepareFragenkatalogAktualisieren(DateTime startDate);
        void SetFrageAktualisiertAm(string frageId);
        List<Frage_Suchergebnis> GetFragenList();
    }
}
