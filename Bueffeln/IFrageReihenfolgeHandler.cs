/*
 * Declares the ordered question sequence of a session. It is filled from a key list, from Pruefung
 * results, from a Kapitel or an Unterkapitel, or by an optional first Frage id. It is then walked
 * forward and backward, with preview calls beside the stepping ones. Its status can be saved,
 * loaded and reset, and its cached scores and cache can be updated or cleared.
 */
using System;
using System.Collections.Generic;

using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Enums;
using Bueffeln.Dtos.Gui;
using Bueffeln.Dtos.Logic;

namespace Bueffeln
{
    public interface IFrageReihenfolgeHandler
    {
        Kapitel Kapitel { get; set; }

        Unterkapitel Unterkapitel { get; set; }

        bool HasInitData { get; set; }

        /// <summary>
        /// startPosition defaults to 0, the first key of the list.
        /// </summary>
        void SetFragenListe(List<Frage_Key> fragenListe, int startPosition = 0);

        /// <summary>
        /// Pruefung results arrive as a map from Frage_Key to FrageState.
        /// </summary>
        void SetPruefungsergebnisse(Dictionary<Frage_Key, FrageState> fragenListe);

        /// <summary>
        /// ersteFrageId defaults to null.
        /// </summary>
        void LoadFragen(string ersteFrageId = null);

        void LoadFragen(Kapitel kapitel);

        void LoadFragen(Unterkapitel unterkapitel);

        List<FrageState> GetFragen();

        List<Frage_Key> GetFragenKeys();

        void UpdateCachedFragenScores(FrageScore fragenScore);

        FrageState GetFrage(Frage_Key frageKey);

        bool HasOffeneFragen();

        bool IsFrageStateGenerated(Frage_Key frageKey);

        /// <summary>
        /// Takes the name of the calling method beside the state.
        /// </summary>
        Frage_Key GetFrageKey(FrageState fragestate, string callingMethod);

        Frage_Key GetLastFrageKeyByFrageId(string frageId);

        FrageState PreviewNextFrage();
        /// <summary>
        /// Unlike PreviewNextFrage, this returns the state paired with a NextFrageStatus.
        /// </summary>
        Tuple<FrageState, NextFrageStatus> GetNextFrage();

        FrageState PreviewFrageBefore();

        FrageState GetFrageBefore();

        /// <summary>
        /// Returns a DateTime for the next follow-up.
        /// </summary>
        DateTime GetNextFollowUpDate();

        bool HasNextFrage();
        bool HasFrageBefore();

        void ClearCache();

        void ResetFragenListeNextPosition();

        bool HasFrageKey(FrageState fragestate);
        void StatusSpeichern();
        void StatusLaden();
        void StatusZuruecksetzen();
        List<FrageLernumgebung> GetFragenLernumgebungForDebugHelper();
        string GetFixedFragenListeIds();
        /// <summary>
        /// Returns the key of the next unanswered Frage in Pruefung mode.
        /// </summary>
        Frage_Key GetNextUnbeantworteteFrage_Pruefungsmodus();
        List<FrageLernumgebung> GetFragenReihenfolge();
    }
}
