/*
 * Declares access to DbSettings: getting or resetting the whole set, and reading or writing a
 * single value.
 */
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Gui;

namespace Bueffeln
{
    public interface IDbSettingsHandler
    {
        DbSettings GetSettings();

        void Reset();

        /// <summary>
        /// The default is passed as an object but the result comes back as a string;
        /// createIfNotExists defaults to true.
        /// </summary>
        string GetDbSettingsValue(Thema thema,
                                        string key,
                                        object defaultValue = null,
                                        bool createIfNotExists = true);

        void SetDbSettingsValue(string key, string value, string thema_id, string gebiet_id);
    }
}
