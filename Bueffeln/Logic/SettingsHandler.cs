using Bueffeln.Dtos.Gui;
using System;
using System.Reflection;
using Xamarin.Forms;

namespace Bueffeln.Logic
{
    /// <summary>
    /// Builds one Settings object from Application.Current.Properties and writes every later
    /// property change back through Settings_PropertyChanged.
    /// </summary>
    public class SettingsHandler : ISettingsHandler
    {
        /// <summary>
        /// Static, and shared by every instance of this handler.
        /// </summary>
        private static object _lock = new object();

        public Settings GetSettings()
        {
            // Settings is held in a static field, so it is read only once per process, or again
            // after ResetSettings sets it to null.
            if (settings == null)
            {
                //holen der Settings für die App aus den Properties 
                settings = new Settings();
                settings.AutomatischesFragenUpdate = GetAppPropertyValue("AutomatischesFragenUpdate", true);
                settings.DatatransferMobile = GetAppPropertyValue("DatatransferMobile", true);
                settings.PlayAppSounds = GetAppPropertyValue("PlayAppSounds", false);
                // Values read through GetInitValue take their default from GetDefaultInitValue,
                // which a subclass can override per platform.
                settings.LernleisteAnzeigen = GetInitValue<bool>(nameof(settings.LernleisteAnzeigen));
                settings.FeedbackEnabled = GetAppPropertyValue("FeedbackEnabled", true);
                settings.FalscheAntwortHervorheben = GetAppPropertyValue("FalscheAntwortHervorheben", false);
                settings.VibrationOnIncorrectAnswer = GetInitValue<bool>(nameof(settings.VibrationOnIncorrectAnswer));
                settings.LastSyncDate = GetAppPropertyValue("LastSyncDate", new DateTime(2000, 01, 01));
                settings.LastSyncDateContainerApp = GetAppPropertyValue("LastSyncDateContainerApp", "");
                settings.LastGemerkteFragenResetDate = GetAppPropertyValue("LastGemerkteFragenResetDate", new DateTime(2000, 01, 01));
                settings.WebSyncUserName = GetAppPropertyValue("WebSyncUserName", "");
                settings.WebSyncLastUserName = GetAppPropertyValue("WebSyncLastUserName", "");
                settings.WebSyncToken = GetAppPropertyValue("WebSyncToken", "");
                settings.AnzahlStarts = GetAppPropertyValue("AnzahlStarts", 0);
                settings.LetzteNewsNr = GetAppPropertyValue("LetzteNewsNr", 0);
                settings.LastAppStart = GetAppPropertyValue("LastAppStart", new DateTime(2000, 01, 01));
                settings.LastUpdateCheck = GetAppPropertyValue("LastUpdateCheck", new DateTime(2000, 01, 01));
                settings.InAppPurchases = GetAppPropertyValue("InAppPurchases", "");
                settings.Vollversionen = GetAppPropertyValue("Vollversionen", "");
                settings.LastAppVersion = GetAppPropertyValue("LastAppVersion", "");
                // Compact question view is on by default only when running on iOS.
                settings.KompakteFragenansichtEnabled = GetAppPropertyValue<bool>(nameof(settings.KompakteFragenansichtEnabled), Device.iOS == Device.RuntimePlatform);
                settings.GemerkteFragenLernenRandomEnabled = GetAppPropertyValue<bool>(nameof(settings.GemerkteFragenLernenRandomEnabled), true);
                settings.ValidGoogleLicenseExists = GetAppPropertyValue("ValidGoogleLicenseExists", false);
                settings.SchnellesLernenAktiv = GetAppPropertyValue(nameof(settings.SchnellesLernenAktiv), false);
                settings.AktivesThemaId = GetAppPropertyValue<string>(nameof(settings.AktivesThemaId), "");

                // There is no explicit default here, so default(int) 0 is used;
                // GetAppPropertyValue then stores 0, because a boxed 0 is not null.
                settings.DataUpdateVersion = GetAppPropertyValue<int>(nameof(settings.DataUpdateVersion));
                settings.AntwortReihenfolgeBeibehalten = GetAppPropertyValue(nameof(settings.AntwortReihenfolgeBeibehalten), false);

                settings.VorlesefunktionEnabled = GetAppPropertyValue(nameof(settings.VorlesefunktionEnabled), false);

                settings.LetzteException = GetAppPropertyValue(nameof(settings.LetzteException), 0);

                settings.FrageVollbild = GetAppPropertyValue(nameof(settings.FrageVollbild), false);
                settings.IsTester = GetAppPropertyValue<bool>(nameof(settings.IsTester), false);

                // The handler is attached only when the object is created, so one Settings
                // instance has exactly one subscriber.
                settings.PropertyChanged += Settings_PropertyChanged;
            }

            return settings;
        }

        /// <summary>
        /// Diese Methode wird aufgerufen, wenn sich eine Werte innerhalb der Settings Properties ändern, somit
        /// wird dann in den Properties sich die Werte geändert.
        /// </summary>
        private void Settings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The event's property name is used both as the reflection lookup and as the storage
            // key. Renaming a Settings property therefore changes its stored key, and values saved
            // under the old name are lost.
            System.Reflection.PropertyInfo property = typeof(Settings).GetRuntimeProperty(e.PropertyName);
            Application.Current.Properties[e.PropertyName] = property.GetValue(sender);
            SaveProperties();
        }

        private T GetInitValue<T>(string propertyName)
        {
            // The cast needs GetDefaultInitValue to return a value of type T. An unlisted name
            // returns null, and casting that null to a value type such as bool throws.
            return GetAppPropertyValue(propertyName, (T)GetDefaultInitValue(propertyName));
        }

        /// <summary>
        /// Standardwerte bei Wechsel zwischen verschiedenen Plattformen können hier angepasst werden
        /// </summary>
        protected virtual object GetDefaultInitValue(string propertyName)
        {
            // Only these two names have defaults; every other name returns null.
            return propertyName switch
            {
                "LernleisteAnzeigen" => true,
                "VibrationOnIncorrectAnswer" => true,
                _ => null,
            };
        }

        /// <summary>
        /// Gibt einen Wert aus Application.Current.Properties anhand eines Schlüssels zurück (generic)
        /// </summary>
        /// <typeparam name="T">Der Datentyp des Rückgabewertes</typeparam>
        /// <param name="key">Der Schlüssel, anhand dessen der Wert gesucht wird</param>
        /// <param name="defaultValue">Der Rückgabewert, wenn der Schlüssel nicht gefunden wird</param>
        /// <returns>Der Wert</returns>
        public T GetAppPropertyValue<T>(string key, T defaultValue = default(T))
        {
            return (T)GetAppPropertyValue(key, defaultValue, createIfNotExists: true);
        }

        /// <summary>
        /// Gibt einen Wert aus Application.Current.Properties anhand eines Schlüssels zurück
        /// </summary>
        /// <param name="key">Der Schlüssel, anhand dessen der Wert gesucht wird</param>
        /// <param name="defaultValue">Der Rückgabewert, wenn der Schlüssel nicht gefunden wird</param>
        /// <returns>Der Wert</returns>
        public object GetAppPropertyValue(string key, object defaultValue = null, bool createIfNotExists = true)
        {
            try
            {
                var properties = Application.Current.Properties;
                // A missing key is written into the properties along with its default, so later
                // reads see the same value. A null default is returned but never stored.
                if (!properties.ContainsKey(key))
                {
                    if (!createIfNotExists || defaultValue == null)
                    {
                        return defaultValue;
                    }

                    properties.Add(key, defaultValue);
                }

                return properties[key];
            }
            catch (Exception)
            {
                // Any failure, such as no current Application, falls back to the default and does
                // not throw.
                return defaultValue;
            }
        }

        /// <summary>
        /// Speichert einen Wert in den App-Properties im Speicher (mit Schlüssel)
        /// </summary>
        /// <param name="key">Der Schlüssel, welcher später zum lesen verwendet werden kann</param>
        /// <param name="value">Der Wert, der gespeichert wird</param>
        public void SetAppPropertyValue(string key, object value)
        {
            var properties = Application.Current.Properties;

            if (!properties.ContainsKey(key))
            {
                properties.Add(key, value);
            }
            else
            {
                properties[key] = value;
            }

            SaveProperties();
        }

        /// <summary>
        /// Setzt alle Einstellungen zurück
        /// </summary>
        public void ResetSettings()
        {
            // Settings is set to null so the next GetSettings call rebuilds it from the defaults.
            // Old subscribers stay on the discarded object.
            Application.Current.Properties.Clear();
            settings = null;
            SaveProperties();
        }

        private static Settings settings;

        private void SaveProperties()
        {
            // The lock covers only the start of the save task, not the save itself. Saves run in
            // the background and are not awaited, so they can overlap and errors are not seen
            // here.
            lock (_lock)
            {
                System.Threading.Tasks.Task.Run(async () =>
                {
                    await Application.Current.SavePropertiesAsync();
                });
            }
        }
    }
}
