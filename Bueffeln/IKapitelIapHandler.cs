/*
 * Declares Kapitel purchase checks, one at a time or as a list reported through a per-Kapitel
 * callback, plus a description and an SQL filter.
 */
using Bueffeln.Dtos.Database;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Bueffeln
{
    public interface IKapitelIapHandler
    {
        bool IsFreeOrPurchased(Kapitel kapitel);
        string GetBeschreibung(Kapitel kapitel);
        Task CheckKapitelPurchased(List<Kapitel> kapitelList, Action<Kapitel, bool> setResult);
        string GetSqlFilter();
    }
}
