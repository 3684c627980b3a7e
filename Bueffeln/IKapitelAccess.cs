/*
 * Declares Kapitel reads: lists, optionally for a Pruefung or a given Thema, lookup by id, in-app
 * id pairs of strings, and a per-thema count.
 */
using System;
using System.Collections.Generic;

using Bueffeln.Dtos.Database;

namespace Bueffeln
{
    public interface IKapitelAccess : IFragenkatalogUpdateAccessBase
    {
        List<Kapitel> GetKapitelList(bool isPruefung = false);

        List<Kapitel> GetFullKapitelList(bool isPruefung = false, Thema thema = null);

        Kapitel GetKapitel(string kapitel_id);

        List<Tuple<string, string>> GetAllInAppIds();

        int GetAnzahlAlleKapitel(string themaId);
    }
}
