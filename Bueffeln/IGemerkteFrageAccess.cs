/*
 * Declares the store of gemerkte Fragen: filling it from FrageScore, marking and checking a Frage,
 * resetting, listing, and sync reads and writes per thema and reset date.
 */
using Bueffeln.Dtos.Database;
using System;
using System.Collections.Generic;

namespace Bueffeln
{
    public interface IGemerkteFrageAccess
    {
        void FillFromFrageScore();

        void FrageMerken(Frage frage);

        bool IsFrageGemerkt(Frage frage);

        void ResetGemerkteFragen();

        List<Frage_Suchergebnis> GetGemerkteFragen();

        /// <summary>
        /// Sync reads are per thema; sync resets take a date.
        /// </summary>
        List<GemerkteFrage> GetGemerkteFragenForSync(string themaId);

        void AddOrUpdateGemerkteFrageFromSync(GemerkteFrage gemerkteFrage);

        void ResetGemerkteFragenFromSync(DateTime resetDate);

        void UpdateToSyncLogic();
    }
}
