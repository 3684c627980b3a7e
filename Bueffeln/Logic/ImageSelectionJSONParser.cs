/*
 * Turns a JSON string into an answer image-selection config and returns a default-constructed
 * config instead of throwing when the JSON is malformed or does not fit the type.
 */
using Bueffeln.Dtos.Logic;
using Newtonsoft.Json;

namespace Bueffeln.Logic
{
    public class ImageSelectionJSONParser
    {
        public static AntwortImageSelectionConfig parseAntwortJSON(string json)
        {
            try {
                return JsonConvert.DeserializeObject<AntwortImageSelectionConfig>(json);
            }
            catch (JsonReaderException) {
                return new AntwortImageSelectionConfig();
            }
            catch (JsonSerializationException) {
                return new AntwortImageSelectionConfig();
            }
        }
    }
}
