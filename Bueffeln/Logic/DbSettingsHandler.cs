/*
 * Keeps one cached DbSettings object in a static field, built from database setting entries for
 * the active thema and written back whenever one of its properties changes. Each value is looked
 * up in turn for the thema, then for the thema's Gebiet, then globally, then in the app settings,
 * and finally in GetDefaultValues. Reset clears the cache, and ChangeConfigurationThema calls it
 * after switching thema, so the next GetSettings reads the new thema's values.
 */
using System;
using System.Reflection;
using Bueffeln.Interfaces;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;
using Bueffeln.Dtos.Gui;

namespace Bueffeln.Logic
{
    /// <summary>zentrale Stelle, Handler zur Steuerung der Einstellungen, welche in der DB hinterlegt sind (aktuell nur die page "modus" welche per Thema und Gebiet jeweils eigene Einstellungen besitzen kann)</summary>
    public class DbSettingsHandler : IDbSettingsHandler
    {
        /// <summary>
        /// Shared by all instances; null means the next GetSettings rebuilds it from the database.
        /// </summary>
        private static DbSettings settings;

        public DbSettings GetSettings()
        {
            if (settings is null)
            {
                // allowToAutoSetAktivesThemaId is true, so the thema may be null.
                // GetDbSettingsValue then looks up only global entries.
                Thema thema = BueffelnHelper.GetService<IThemaAccess>().GetThema(allowToAutoSetAktivesThemaId: true);

                DbSettings defaultValues = GetDefaultValues();

                string antwortReihenfolgeBeibehalten = GetDbSettingsValue(thema, nameof(defaultValues.AntwortReihenfolgeBeibehalten), defaultValues.AntwortReihenfolgeBeibehalten, createIfNotExists: true);
                string lernalgorithmus = GetDbSettingsValue(thema, nameof(defaultValues.Lernalgorithmus), defaultValues.Lernalgorithmus, createIfNotExists: true);
                string themaKostenlos = GetDbSettingsValue(thema, nameof(defaultValues.ThemaKostenlos), defaultValues.ThemaKostenlos, createIfNotExists: true);

                // bool.Parse accepts True or False in any casing and throws on any other text.
                // Enum.Parse ignores case, so a stored "schnell" gives Lernalgorithmus.Schnell.
                settings = new DbSettings()
                {
                    AntwortReihenfolgeBeibehalten = bool.Parse(antwortReihenfolgeBeibehalten),
                    Lernalgorithmus = (Lernalgorithmus)Enum.Parse(typeof(Lernalgorithmus), lernalgorithmus, true),
                    ThemaKostenlos = bool.Parse(themaKostenlos)
                };

                // Each newly built instance writes its own changes back. After Reset, a new
                // instance is built and subscribed on the next GetSettings.
                settings.PropertyChanged += Settings_PropertyChanged;
            }

            return settings;
        }

        /// <summary>
        /// The last fallback for each value. Their ToString results, False and Zeitbasis, parse
        /// back successfully in GetSettings.
        /// </summary>
        protected virtual DbSettings GetDefaultValues()
        {
            return new DbSettings()
            {
                AntwortReihenfolgeBeibehalten = false,
                Lernalgorithmus = Lernalgorithmus.Zeitbasis,
                ThemaKostenlos = false
            };
        }

        public void Reset()
        {
            settings = null;
        }

        public string GetDbSettingsValue(Thema thema, string key, object defaultValue = null, bool createIfNotExists = true)
        {
            try
            {
                DbSetting setting = null;
                if (thema is object)
                {
                    // Lookup order is the entry for the thema id, then the entry for its Gebiet
                    // id, then a global entry. For example, with no thema entry but a Gebiet entry
                    // Lernalgorithmus=Zeitbasis, the result is Zeitbasis even if
                    // SchnellesLernenAktiv is set in the app settings.
                    setting = BueffelnHelper.GetService<IDbSettingAccess>().GetDbSetting(key, thema.obj_id);

                    if (setting is object)
                        return setting.Value;

                    setting = BueffelnHelper.GetService<IDbSettingAccess>().GetDbSetting(key, null, thema.Gebiet_id);

                    if (setting is object)
                        return setting.Value;
                }

                setting = BueffelnHelper.GetService<IDbSettingAccess>().GetDbSetting(key);

                if (setting is object)
                    return setting.Value;

                //Fallback for default-Settings
                var appSettings = BueffelnHelper.GetService<ISettingsHandler>().GetSettings();
                // Reached only when no database entry exists. An active SchnellesLernenAktiv
                // forces Schnell, and a true app-level AntwortReihenfolgeBeibehalten yields True;
                // a false app value falls through to defaultValue.
                if (key == nameof(settings.Lernalgorithmus) && appSettings.SchnellesLernenAktiv)
                {
                    return Lernalgorithmus.Schnell.ToString();
                }
                else if (key == nameof(settings.AntwortReihenfolgeBeibehalten) && appSettings.AntwortReihenfolgeBeibehalten)
                {
                    return appSettings.AntwortReihenfolgeBeibehalten.ToString();
                }

                return defaultValue.ToString();
            }
            catch (Exception)
            {
                // Any failure returns the default as text. A null defaultValue makes the ToString
                // above throw, and Convert.ToString turns that null into an empty string here.
                return Convert.ToString(defaultValue);
            }
        }

        public void SetDbSettingsValue(string key, string value, string thema_id, string gebiet_id)
        {
            BueffelnHelper.GetService<IDbSettingAccess>().UpdateOrInsert(key, value, thema_id, gebiet_id);
        }

        private void Settings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var thema = BueffelnHelper.GetService<IThemaAccess>().GetThema(allowToAutoSetAktivesThemaId: true);

            // The changed property is found by name through reflection and saved as text under the
            // current thema id with no Gebiet id. It therefore becomes a thema-specific entry that
            // the first lookup tier finds next time. A thema must be available, since its obj_id
            // is read without a null check.
            PropertyInfo prop = typeof(DbSettings).GetRuntimeProperty(e.PropertyName);
            string key = prop.Name;
            object value = prop.GetValue(sender);

            BueffelnHelper.GetService<IDbSettingAccess>().UpdateOrInsert(key, value.ToString(), thema.obj_id, null);
        }
    }
}
