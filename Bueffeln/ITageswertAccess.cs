/*
 * Persists Tageswert records. AddAnswer takes one answer's correctness and score, and the getters
 * return the first, last, or last-before-date record, a date range, everything since a date, or
 * blank records.
 */
using Bueffeln.Dtos;
using System;
using System.Collections.Generic;

namespace Bueffeln
{
    public interface ITageswertAccess
    {
        void AddAnswer(bool correct, double score);

        Tageswert GetFirstTageswert();
        Tageswert GetLastTageswert();
        Tageswert GetLastTageswertBefore(DateTime date);
        List<Tageswert> GetTageswerte(DateTime startDate, DateTime endDate);
        List<Tageswert> GetTageswerteSeit(DateTime startDate);
        List<Tageswert> GetBlankTageswerte();

        /// <summary>
        /// SaveTageswert writes one whole record, while ClearTageswerte takes no filter argument.
        /// </summary>
        void SaveTageswert(Tageswert tageswert);
        void ClearTageswerte();
    }
}
