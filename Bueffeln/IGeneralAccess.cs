/*
 * Declares table creation, a post-upgrade sync flag, and a per-thema score reset that opens its
 * own transaction by default.
 */
using System;

namespace Bueffeln
{
    public interface IGeneralAccess
    {
        void SetSyncFlagAfterUpgrade(DateTime lastSyncDate);
        void RunCreateTables();
        void ResetScores(string themaId, bool createTransaction = true);
    }
}
