/*
 * Stores key-value settings scoped by thema_id, by gebiet_id, or by neither, and reads, upserts
 * and clears them through AccessBase.
 */
using System;
using System.Linq;
using Bueffeln.Dtos.Database;

namespace Bueffeln.DbAccess
{
    public class DbSettingAccess : AccessBase, IDbSettingAccess
    {

        public DbSetting GetDbSetting(string key, string thema_id = null, string gebiet_id = null)
        {
            // thema_id takes precedence: when both ids are given, only thema_id and key are
            // matched. When neither is given, only rows with both ids null match.
            if (!string.IsNullOrEmpty(thema_id))
            {
                return DbQuery<DbSetting>("SELECT * FROM DbSetting WHERE thema_id = ? AND key = ?", thema_id, key).FirstOrDefault();
            }
            else if (!string.IsNullOrEmpty(gebiet_id))
            {
                return DbQuery<DbSetting>("SELECT * FROM DbSetting WHERE gebiet_id = ? AND key = ?", gebiet_id, key).FirstOrDefault();
            }
            return DbQuery<DbSetting>("SELECT * FROM DbSetting WHERE gebiet_id IS NULL AND thema_id IS NULL AND key = ?", key).FirstOrDefault();
        }

        public void UpdateOrInsert(string key, string value, string thema_id = null, string gebiet_id = null)
        {
            DbSetting existing = GetDbSetting(key, thema_id, gebiet_id);
            if (existing == null)
            {
                // A new row gets a fresh GUID as obj_id and keeps both scope ids as given, even
                // when the lookup above ignored gebiet_id.
                existing = new DbSetting
                {
                    obj_id = Guid.NewGuid().ToString(),
                    Key = key,
                    gebiet_id = gebiet_id,
                    thema_id = thema_id,
                    Value = value
                };
            }
            else
            {
                existing.Value = value;
            }
            // An existing row is passed back with its stored keys, so InsertOrReplace replaces
            // that row rather than adding a second one.
            DbInsertOrReplace(existing);
        }

        public int DeleteDbSettings()
        {
            return DbDeleteAll<DbSetting>();
        }
    }
}
