/*
 * Parses question and answer image-swipe configs from JSON. Each parser first removes every '#'
 * character, then returns a default-constructed config when the JSON is malformed or does not fit
 * the type.
 */
using Bueffeln.Dtos.Logic;
using Newtonsoft.Json;


namespace Bueffeln.Logic
{
    public class ImageSwipeJSONParser
    {
        public static FrageImageSwipeConfig parseFrageJSON(string json)
        {
            // Removes '#' anywhere in the text, including inside string values. A null json throws
            // here, outside the try.
            json = json.Replace("#", "");

            try {
                return JsonConvert.DeserializeObject<FrageImageSwipeConfig>(json);
            }
            catch (JsonReaderException) {
                return new FrageImageSwipeConfig();
            }
            catch (JsonSerializationException) {
                return new FrageImageSwipeConfig();
            }
        }

        public static AntwortImageSwipeConfig parseAntwortJSON(string json)
        {
            // Same stripping as for the question config; a null json throws here as well.
            json = json.Replace("#", "");

            try {
                return JsonConvert.DeserializeObject<AntwortImageSwipeConfig>(json);
            }
            catch (JsonReaderException) {
                return new AntwortImageSwipeConfig();
            }
            catch (JsonSerializationException) {
                return new AntwortImageSwipeConfig();
            }
        }
    }
}
