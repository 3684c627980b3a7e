/*
 * Reads the Settings DTO and app properties by string key, either typed or untyped, writes
 * properties, and resets settings.
 */
using Bueffeln.Dtos.Gui;

namespace Bueffeln
{
    public interface ISettingsHandler
    {
        Settings GetSettings();

        T GetAppPropertyValue<T>(string key, T defaultValue = default(T));
        /// <summary>
        /// Unlike the generic overload, this one adds a createIfNotExists flag that defaults to
        /// true.
        /// </summary>
        object GetAppPropertyValue(string key, object defaultValue = null, bool createIfNotExists = true);
        void SetAppPropertyValue(string key, object value);

        void ResetSettings();
    }
}
