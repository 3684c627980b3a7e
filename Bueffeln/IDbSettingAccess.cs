/*
 * Declares upsert, lookup and bulk delete of DbSetting rows, keyed by key plus optional thema and
 * gebiet ids; the delete returns an int.
 */
using Bueffeln.Dtos.Database;

namespace Bueffeln
{
    public interface IDbSettingAccess
    {
        void UpdateOrInsert(string key, string value, string thema_id = null, string gebiet_id = null);
        DbSetting GetDbSetting(string key, string thema_id = null, string gebiet_id = null);
        int DeleteDbSettings();
    }
}
