/*
 * Stores which questions the user has marked in the GemerkteFrage table, where each row has an
 * IsGemerkt flag and a SaveTime. Un-marking keeps the row with IsGemerkt false. The list query
 * therefore filters on the flag, while the sync export returns every row of a thema. Two one-off
 * helpers convert older data: one copies marks from a FrageScore column, the other gives every
 * existing row IsGemerkt true and a common SaveTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bueffeln.Dtos.Database;
using Bueffeln.Interfaces;

namespace Bueffeln.DbAccess
{
    public class GemerkteFrageAccess : AccessBase, IGemerkteFrageAccess
    {
        #region "IGemerkteFrageAccess Implementation"

        public void FillFromFrageScore()
        {
            var intResult = DbQuery<IntResult>("SELECT COUNT(*) AS Value FROM pragma_table_info('FrageScore') WHERE name='marked'");
            if (intResult.First().Value == 1)
            {
                // All copied marks share one save time. Clearing marked afterwards means a second
                // run finds nothing to copy.
                int iSaveTime = DateTime.Now.ToUnixTimestamp();
                var scores = DbQuery<Dtos.FrageScore>("SELECT frage_id FROM FrageScore WHERE marked = 1");
                foreach (var score in scores)
                {
                    var marked = new GemerkteFrage
                    {
                        frage_id = score.frage_id,
                        IsGemerkt = true,
                        SaveTime = iSaveTime
                    };
                    base.DbInsert(marked);
                }

                DbExecute("UPDATE FrageScore SET marked = 0");
            }
        }

        public void UpdateToSyncLogic()
        {
            int iSaveTime = DateTime.Now.ToUnixTimestamp();
            var results = base.DbQuery<GemerkteFrage>("SELECT * FROM GemerkteFrage");
            foreach (var gemerkt in results)
            {
                gemerkt.IsGemerkt = true;
                gemerkt.SaveTime = iSaveTime;
                base.DbUpdate(gemerkt);
            }
        }

        public void FrageMerken(Dtos.Database.Frage frage)
        {
            var marked = GetGemerkteFrage(frage.obj_id);
            if (marked != null)
            {
                // Toggles an existing mark and refreshes SaveTime, which
                // ResetGemerkteFragenFromSync compares against. Marking a question for the first
                // time creates its row as marked.
                marked.IsGemerkt = !marked.IsGemerkt;
                marked.SaveTime = DateTime.Now.ToUnixTimestamp();
                DbUpdate(marked);
            }
            else
            {
                marked = new GemerkteFrage
                {
                    frage_id = frage.obj_id,
                    IsGemerkt = true,
                    SaveTime = DateTime.Now.ToUnixTimestamp(),
                };
                DbInsert(marked);
            }
        }

        public bool IsFrageGemerkt(Dtos.Database.Frage frage)
        {
            var frageScore = GetGemerkteFrage(frage.obj_id);

            if (frageScore != null)
            {
                // A question without a row counts as not marked.
                return frageScore.IsGemerkt;
            }
            return false;
        }

        public void ResetGemerkteFragen()
        {
            var subSelect = BueffelnHelper.GetService<IQueryAccess>().GetFrageSubselectThema(false);

            // Deletes whole rows, not just the flag, for questions in the current sub-select
            // scope, and records the reset time in UTC.
            DbExecute($"DELETE FROM GemerkteFrage WHERE frage_id IN (SELECT f.obj_id FROM ({subSelect}) f)");
            BueffelnHelper.GetSettings().LastGemerkteFragenResetDate = DateTime.UtcNow;
        }

        private GemerkteFrage GetGemerkteFrage(string frageId)
        {
            return DbQuery<GemerkteFrage>("SELECT * FROM GemerkteFrage WHERE frage_id = ?", frageId).FirstOrDefault();
        }

        public List<Dtos.Database.Frage_Suchergebnis> GetGemerkteFragen()
        {
            var subSelect = BueffelnHelper.GetService<IQueryAccess>().GetFrageSubselectThema();

            // Lists only rows with IsGemerkt = 1; rows that were toggled off stay in the table but
            // are left out.
            var sql = $"SELECT f.obj_id AS obj_id,CASE WHEN f.OrgId IS NULL OR OrgId = '' THEN f.Nr ELSE f.OrgId END AS OrgId, f.Fragentext AS Fragentext FROM ({subSelect}) f INNER JOIN GemerkteFrage fw ON f.obj_id = fw.frage_id AND fw.IsGemerkt = 1 ORDER BY f.Nr";
            return DbQuery<Frage_Suchergebnis>(sql).ToList();
        }

        public List<GemerkteFrage> GetGemerkteFragenForSync(string themaId)
        {
            // Also returns unmarked rows, so an un-marking is part of the sync data.
            return DbQuery<GemerkteFrage>("SELECT * FROM GemerkteFrage g INNER JOIN Frage f ON g.frage_id = f.obj_id WHERE f.thema_Id = ?", themaId);
        }

        public void AddOrUpdateGemerkteFrageFromSync(GemerkteFrage gemerkteFrage)
        {
            // Insert-or-replace lets an incoming record overwrite the local row with the same key.
            DbInsertOrReplace(gemerkteFrage);
        }

        public void ResetGemerkteFragenFromSync(DateTime resetDate)
        {
            var subSelect = BueffelnHelper.GetService<IQueryAccess>().GetFrageSubselectThema(false);

            // Removes only marks saved before the reset date, so marks set locally after it
            // remain. The stored reset date becomes resetDate, not the current time.
            DbExecute($"DELETE FROM GemerkteFrage WHERE frage_id IN (SELECT f.obj_id FROM ({subSelect}) f) AND savetime < ?", resetDate.ToUnixTimestamp(false));
            BueffelnHelper.GetSettings().LastGemerkteFragenResetDate = resetDate;
        }

        #endregion "IGemerkteFrageAccess Implementation"
    }
}
