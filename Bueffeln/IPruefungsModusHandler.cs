/*
 * Declares Pruefung mode: a running flag, loading, copying and getting question keys, evaluation,
 * duration, the current question, and the last evaluation with its cache reset.
 */
using Bueffeln.Dtos.Database;
using System.Collections.Generic;

namespace Bueffeln
{
    public interface IPruefungsModusHandler
    {
        bool IsPruefungRunning { get; set; }

        List<Frage_Key> LoadNewPruefungsFragen();

        List<Frage_Key> CopyPruefungsfragenToClearReferences();

        List<Frage_Key> GetPruefungsfragen();

        /// <summary>
        /// Evaluation returns a bool.
        /// </summary>
        bool PruefungAuswerten();

        bool ThemaHatPruefung();

        int GetPruefungsdauer();

        void SetCurrentPruefungsfrage(Frage_Key frageKey);

        PruefungAuswertung LoadLastPruefungAuswertung();

        /// <summary>
        /// Tells whether the evaluation is split by Kapitel.
        /// </summary>
        bool IsPruefungAuswertungKapitelweise();

        void ResetLastPruefungAuswertungCache();
    }
}
